/// <summary>
/// Type prefixes of the article keys "type_id"; consumables are the potions, "0_".
/// </summary>
public static class ItemType
{
	public const int CONSUMABLE = ArticleTypes.POTION;
}
