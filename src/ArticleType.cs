/// <summary>
/// Kinds of article; POTION is the only member.
/// </summary>
public enum ArticleType
{
	POTION
}
