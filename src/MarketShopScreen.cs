/*
 * The same shop metric label constants as MarketScreen plus a Recall label, with the same private
 * prefix.
 */
using Native;

public class MarketShopScreen
{

	private const string METRIC_PREFIX = "shop.";
	
	public const string METRIC_HUD = "HUD";
	public const string METRIC_GASHA = "Gasha";
    public const string METRIC_SHOP = "Shop";
    public const string METRIC_POTIONS = "Pociones";
	public const string METRIC_EVOLUTION = "Evolution";
	public const string METRIC_HEAL_CARD = "Heal Card";
	public const string METRIC_RESURRECT = "Resurrect";
    public const string METRIC_RECALL = "Recall";
    public const string METRIC_CARD_OPPORTUNITY = "Card Opportunity";

}
