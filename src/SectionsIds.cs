/// <summary>
/// String constants for section identifiers, grouped by area. Each is a C# const, so its value is
/// copied into calling code at compile time, and changing a value requires recompiling every
/// caller. Constant names and their values often differ, so search by the string value when
/// matching data. Comparing these strings with == or using them as dictionary keys is
/// case-sensitive.
/// </summary>
public class SectionsIds 
{
    //top bar
    public const string TOP_BAR = "TopBar";

    //navigation buttons
    public const string NEXT_SECTION = "next";
    /// <summary>
    /// These values are lowercase "next" and "back", while the constant is named PREV_SECTION.
    /// </summary>
    public const string PREV_SECTION = "back";


    /*    !!!!!    SECTIONS ASSOCIATED WITH SCREENS    !!!!!    */

    //auxiliary
    public const string LOADING = "Loading";
    /// <summary>
    /// Both loading variants start with the "Loading" value of LOADING, so only an exact comparison
    /// tells the three apart.
    /// </summary>
    public const string LOADING_TIPS = "LoadingTips";
    public const string LOADINGDOWNLOAD = "LoadingDownload";

	//Evento
	public const string EVENT_LANDING = "EventLandingScreen";
	public const string EVENT_MAIN = "EventMainScreen";
	public const string EVENT_CHECKPOINT_REWARDS = "EventCheckpointRewardsScreen";
	public const string EVENT_LEADERBOARD = "EventLeaderboardScreen";
	public const string EVENT_INFO = "EventInfoScreen";
	public const string EVENT_POST_BATTLE = "EventPostBattleScreen";
	public const string EVENT_EP_RECEIVED_POPUP = "EventEPReceivedPopup";
	/// <summary>
	/// The value ends in "Screen" although the constant name ends in POPUP.
	/// </summary>
	public const string EVENT_CARD_CAPTURE_POPUP = "EventCardCaptureScreen";
	/// <summary>
	/// These two values do not start with "Event" like the rest of this group.
	/// </summary>
	public const string EVENT_RECALL_BUY_SCREEN = "ImperiousRecallBuyScreen";
	public const string EVENT_CAPTURE_ANIMATION = "CaptureAnimationScreen";

    //main
    public const string MAIN_LANDING = "MainLandingScreen";
    /// <summary>
    /// INGAME and WORLD are lowercase, unlike most values; "ingame" also differs from INGAMEPOPUP's
    /// "ingamePopUp" only by its suffix.
    /// </summary>
    public const string INGAME = "ingame";
    public const string WORLD = "world";
    public const string START_WAVE = "StartWave";
    public const string MESSAGE_READY = "MessageReady";
    public const string MESSAGE_CAUTION = "MessageCaution";
    public const string SPECIAL_MOVE_DESCRIPTION = "SpecialMoveDescription";
    public const string CHARACTER_INFO_POP_UP = "CharacterInfoPopUp";
    public const string INGAMEPOPUP = "ingamePopUp";
    public const string BUY_POTION_INGAME = "BuyPotionIngame";
    public const string WORLD_MAP = "WorldMap";
    public const string REGION_MAP = "RegionMap";

    //menu
    public const string GASHA = "GashaScreen";
    /// <summary>
    /// The value is singular "PopUpKey" while the name is plural.
    /// </summary>
    public const string POPUP_KEYS = "PopUpKey";
    public const string POPUP_GASHAREWARD = "PopUpGashaReward";
    public const string DAILY_REWARD = "DailyReward";
    public const string FACEBOOK = "FacebookScreen";

    public const string RANKING = "Ranking";
    public const string RANKING_POP_UP = "RankingPopUp";
    public const string GACHA_REMINDER = "GachaReminder";
    public const string RANDOM_OPPONENT = "RandomOpponent";

    public const string BATTLES_LOG = "BattlesLog";
    public const string BATTLE_DETAIL = "BattleDetail";
    public const string RECENT_OPPS = "RecentOpps";


    public const string BATTLE_PVP = "BattlePvp";
    public const string START_NEW_PVP = "StartNewPvp";
    /// <summary>
    /// VERSUS holds "RandomOpp", a different string from RANDOM_OPPONENT's "RandomOpponent".
    /// </summary>
    public const string VERSUS = "RandomOpp";
    public const string WAITING_OPPONENT = "WaitingOpp";
    public const string WINLOSEPVP = "WinLosePvp";
    public const string FEEDBACK_FAILED_PVPWAIT = "FeedbackFailedPvpWait";
    public const string FEEDBACK_FAILED_PVPWINLOSE = "FeedbackFailedPvpWinLose";

    //units
    public const string FILTER = "Filter";
    public const string UNITS_MANAGEMENT = "UnitsManagement";
    public const string COLLECTION = "Collection";
    public const string SELL_CARDS = "SellCards";
    public const string CARDS_CAP_POP_UP = "CardsCapPopUp";
    public const string POP_UP_CARD_INFO = "PopUpCardInfo";
    public const string FUSION_SCREEN = "FusionScreen";
    public const string FUSION_ANIMATION = "FusionAnimation";
    public const string SELECT_CARTS = "SelectCards";
    /// <summary>
    /// SELECT_USER_CARTS holds "PopupPicCard", while SELECT_CARTS holds "SelectCards".
    /// </summary>
    public const string SELECT_USER_CARTS = "PopupPicCard";
    public const string POP_UP_CARD_DETAIL = "PopUpCardDetail";
    public const string TEAM_POP_UP = "TeamPopUp";
    public const string PROFILE = "Profile";

    //dlc
    public const string FORCE_UPDATE = "ForceUpdate";

    //market
    public const string MARKET = "MarketScreen";

    //shop
    public const string SHOP = "ShopScreen";
    /// <summary>
    /// The energy shop values start with "Popup" rather than "Shop".
    /// </summary>
    public const string SHOP_ENERGY = "PopupBuyEnergy";
    public const string SHOP_ENERGY_FULL = "PopupEnergyFull";
    public const string POPUP_TIPS = "PopupTips";
    public const string POPUP_LOCATION_WAVE = "PopupLocationWave";
    public const string POTIONS_STORE = "PotionsStore";
    public const string POTIONS_INVENTORY = "PotionsInventory";
    public const string POTION_DETAILS = "PotionDetails";

    //settings
    public const string SETTINGS = "SettingsScreen";
    public const string HELP = "Help";
    public const string REPORT_PROBLEM = "ReportProblem";

    //booster
    public const string POST_OPEN_BOOSTER = "PostOpenBooster";

    public const string EVOLUTION_COMING_SOON = "EvolutionComingSoon";

    //opportunities
    public const string RECOMMENDED_BOOSTER = "BoosterOpportunity";
    /// <summary>
    /// The recommendation values end in "Opportunity" or start with "Fb", except RECOMMENDED_CARD,
    /// which holds "RecommendedCard".
    /// </summary>
    public const string RECOMMENDED_BOOSTER_POTIONS = "BoosterOpportunityPotions";
    public const string RECOMMENDED_FACEBOOK = "FbOpportunity";
    public const string RECOMMENDED_FUSION = "FusionOpportunity";
    public const string RECOMMENDED_POTION = "PotionOpportunity";
    public const string RECOMMENDED_CARD = "RecommendedCard";


    //popups
    public const string PAUSE_GAME = "PauseGame";

    public const string DOJO = "Dojo";
    public const string DOJO_SELECTCARD = "DojoSelect";
    public const string DOJO_WIN = "DojoWin";
    public const string DOJO_LOSE = "DojoLose";

    public const string MODE_SELECTION = "ModeSelection";

    public const string DEFENDER_TEAM = "DefenderTeam";

    /// <summary>
    /// The word order here is "RankingPopUpReward", unlike RANKING_POP_UP's "RankingPopUp".
    /// </summary>
    public const string RANKING_REWARD_POPUP = "RankingPopUpReward";
    public const string HEALCONFIRM = "HealConfirm";
    public const string GENERIC_POPUP = "GenericPopUp";

    public const string OPEN_BOOSTER = "OpenBoosterScreen";

    public const string RESURRECT_POPUP = "ResurrectPopUp";

    /// <summary>
    /// GAME_OVER_POP_UP holds "PopupWinLose", which is distinct from WINLOSEPVP's "WinLosePvp".
    /// </summary>
    public const string GAME_OVER_POP_UP = "PopupWinLose";
    public const string FEEDBACK_FAILED = "FeedbackFailed";
    public const string FEEDBACK_WON = "FeedbackWon";

    public const string CURRENCY_POPUP = "CurrencyPopUp";

    public const string CINEMATIC = "Cinematic";

    /// <summary>
    /// The value "FbInvalidLogin" shares no words with the constant name.
    /// </summary>
    public const string FBCLEANEDPOPUP = "FbInvalidLogin"; 

    public const string TUTORIAL = "Tutorial"; 
    public const string SELECT_FIRST_CARD = "SelectFirstCard"; 
    public const string MARKET_TILE = "MarketTile";

    public const string NOTICE_SCREEN = "NoticeScreen";

    public const string POPUP_RATE_US = "PopupRateUs";

    //Popup para el alerta de comprar booster con soul...
    public const string SHOP_BOOSTER_CONFIRMATION_POPUP = "ShopBoosterConfirmation";
    public const string IN_GAME_NOTICE_SCREEN = "InGameNoticeScreen";
    /// <summary>
    /// Values mix "PopUp" and "Popup" capitalization, as with "GenericPopUp" and
    /// "MessageCenterPopup".
    /// </summary>
    public const string MESSAGE_CENTER_POPUP = "MessageCenterPopup";
}
