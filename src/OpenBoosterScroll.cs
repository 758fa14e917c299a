/// <summary>
/// Card detail page scroll with no members of its own.
/// </summary>
public class OpenBoosterScroll : PageScrollable<CardDetailTile, UserCard>
{
}
