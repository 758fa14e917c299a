/// <summary>
/// Type prefixes of the article keys "type_id" (UserInfo.GetArticlesWithType): potions are "0_".
/// </summary>
public static class ArticleTypes
{
	public const int POTION = 0;
	public const int HEALTH = POTION;
}
