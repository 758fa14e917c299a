/*
 * Builds the game's whole screen-navigation graph at startup and then opens the first screen.
 * InitializeNavigation registers two loaders and creates the bottom and top HUD sections at once.
 * It then makes a definition (a name plus a prefab path) for every other screen, and wires them
 * with AddLink so that each source screen maps a link key to a target definition. Every definition
 * must exist before it can be linked, and the first screen is chosen only after the graph is
 * complete. Some definitions are kept in public static fields or on ModelLocator, so they can be
 * reached without a Main instance. Private helpers build the repeated card-collection and
 * card-detail definitions.
 */
using System;
using UnityEngine;
using DorviLor;
public class Main
{
    /// <summary>
    /// Prefab path of the loader registered under the name LoadingTips; the other loader's path is
    /// written inline.
    /// </summary>
    public const string LOADER_TIPS_PATH = "Prefabs/SinglePlayer/Loading/LoaderTips";
    /// <summary>
    /// Read only when the first screen is chosen and the basic tutorial is already done; if it is
    /// set, it replaces the notice-or-landing choice. The closure reads this field when it runs,
    /// not when it is created. So a value assigned after InitializeNavigation returns still counts
    /// if the download screen calls the closure back later.
    /// </summary>
    public Action StartFirstSectionDelegate;
    /// <summary>
    /// These static definitions are assigned inside InitializeNavigation. They stay null until it
    /// runs, and a second call replaces them with new definitions.
    /// </summary>
    public static SectionDefinition WorldMap;
    public static SectionDefinition OpenBooster;
    public static SectionDefinition PostOpenBooster;
    public static SectionDefinition EnergyFullPopUp;
    public static SectionDefinition BuyEnergyPopUp;
    public static SectionDefinition MessageCenterPopUp;
    public static SectionDefinition Settings;
    public static SectionDefinition EventPostBattleScreen;
    public static SectionDefinition GenericPopUp;
    public static SectionDefinition CardsCapPopUp;
    public static SectionDefinition Ingame;
    public static SectionDefinition ForceUpdatePopUp;
    public static SectionDefinition DailyReward;
    public static SectionDefinition FusionAnimation;
    /// <summary>
    /// Shorthand for the ModelLocator singleton, fetched anew on each access. The HUD references
    /// and the connection-error definition are written through it.
    /// </summary>
    protected ModelLocator loc
    {
        get
        {
            return ModelLocator.instance;
        }
    }

    /// <summary>
    /// Builds every section definition, links them, and ends by showing the first screen, either at
    /// once or by way of the asset-download screen. The navigator passed in receives all loaders
    /// and definitions, and the first-screen closure also captures it, so it must remain usable
    /// until that closure runs.
    /// </summary>
    public void InitializeNavigation(NavigationManager navigator)
    {
        ModelLocator.ShowInterval("inicializando SectionDefinitions");
        // The fourth string argument of many CreateDefinition calls below, Loading or LoadingTips,
        // matches one of these two loader names. Every definition created in this file, loaders
        // included, uses ON_DEMAND_VOLATILE.
        navigator.RegisterLoader("Loading", "Prefabs/SinglePlayer/Loading/Loading", SectionDefinition.CreationType.ON_DEMAND_VOLATILE);
        navigator.RegisterLoader("LoadingTips", LOADER_TIPS_PATH, SectionDefinition.CreationType.ON_DEMAND_VOLATILE);

        // Unlike the other screens, the two HUD bars are created as sections at once; their
        // Section objects are stored on ModelLocator and then hidden. The as cast yields null if
        // the prefab's section is not a ButtonBarScreen, and the SetActive call two lines down
        // would then throw a NullReferenceException.
        SectionDefinition buttonBarDef = navigator.CreateSection("ButtonBar", "Prefabs/SinglePlayer/HUDs/ButtonBar");
        this.loc.bottomHUD = buttonBarDef.Section as ButtonBarScreen;
        this.loc.bottomHUD.SetActive(false);
        // The top bar is built through RalvoNo.SectionUtilities with a null first argument instead
        // of through the navigator. It therefore comes back as the RalvoNo.SectionDefinition type,
        // and no links are ever added to it.
        RalvoNo.SectionDefinition topBarDef = RalvoNo.SectionUtilities.CreateSection(null, "TopBar", "Prefabs/SinglePlayer/HUDs/TopBar");
        this.loc.topHUD = topBarDef.Section as TopBarSection;
        // This is the same object as loc.topHUD, because loc returns ModelLocator.instance.
        ModelLocator.instance.topHUD.SetActive(false);
        // The download screen is opened before anything else when asset bundles are missing. Its
        // Tutorial and WorldMap links, added near the end, decide where it leads.
        SectionDefinition loadingDownloadDef = navigator.CreateDefinition("LoadingDownload", "Prefabs/SinglePlayer/Loading/LoaderDownload", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading");
        // WorldMap becomes the most heavily linked definition; the button bar, region map, shop,
        // event screens and others all send their WorldMap key here, except the screens that route
        // through the loading relay.
        WorldMap = navigator.CreateDefinition("WorldMap", "Prefabs/SinglePlayer/WorldMap/WorldMap", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading");
        SectionDefinition regionMapDef = navigator.CreateDefinition("RegionMap", "Prefabs/SinglePlayer/RegionMap/RegionMapWrapper", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading");
        SectionDefinition rankingDef = navigator.CreateDefinition("Ranking", "Prefabs/Pvp/Ranking/RankingPvp", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading");
        // Some calls end with a bool that is passed straight to CreateDefinition; shopScreenDef
        // passes true, while most popups pass false. Calls without the bool use the other
        // overload.
        SectionDefinition shopScreenDef = navigator.CreateDefinition("ShopScreen", "Prefabs/Market/ShopScreen", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading", true);
        // OpenBooster and the battle-related screens name the LoadingTips loader, while most other
        // screens name Loading.
        OpenBooster = navigator.CreateDefinition("OpenBoosterScreen", "Prefabs/Market/OpenBoosterScreen", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "LoadingTips", false);
        PostOpenBooster = navigator.CreateDefinition("PostOpenBooster", "Prefabs/Market/PostOpenBoosterScreen", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);
        SectionDefinition gachaReminderDef = navigator.CreateDefinition("GachaReminder", "Prefabs/GachaReminder", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);
        SectionDefinition randomOpponentDef = navigator.CreateDefinition("RandomOpponent", "Prefabs/Pvp/SearchOpponents/RandomOpponent", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "LoadingTips");
        SectionDefinition battlesLogDef = navigator.CreateDefinition("BattlesLog", "Prefabs/Pvp/BattlesLog/BattlesLogScreen", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "LoadingTips");
        SectionDefinition battleDetailDef = navigator.CreateDefinition("BattleDetail", "Prefabs/Pvp/BattleLogDetail/BattleDetailScreen", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);
        ForceUpdatePopUp = navigator.CreateDefinition("ForceUpdate", "Prefabs/ForceUpdateScreen", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);
        SectionDefinition profileDef = navigator.CreateDefinition("Profile", "Prefabs/Pvp/Profile", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "LoadingTips");
        SectionDefinition buyPotionIngameDef = navigator.CreateDefinition("BuyPotionIngame", "Prefabs/SinglePlayer/Inventario/PopupBuyPotions", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading", false);
        SectionDefinition dojoDef = navigator.CreateDefinition("Dojo", "Prefabs/SinglePlayer/Dojo/Dojo", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading");
        SectionDefinition dojoSelectDef = navigator.CreateDefinition("DojoSelect", "Prefabs/SinglePlayer/Dojo/DojoSelectCard", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading");
        SectionDefinition modeSelectionDef = navigator.CreateDefinition("ModeSelection", "Prefabs/SinglePlayer/ModeSelection/ModeSelection", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading");
        SectionDefinition defenderTeamDef = navigator.CreateDefinition("DefenderTeam", "Prefabs/Pvp/DefenderTeam", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading");
        SectionDefinition filterDef = navigator.CreateDefinition("Filter", "Prefabs/SinglePlayer/SelectCards/FilterPopUp", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);
        // Three separate definitions come from one helper, all named PopupPicCard with the same
        // prefab; they differ only in the links added later. collectionDef gets most of them.
        // selectCardsDef links UnitsManagement back to collectionDef, and sellCardsDef links
        // Collection back to it and SellCards to itself.
        SectionDefinition collectionDef = this.CreateCollectionDefinition(navigator);
        SectionDefinition selectCardsDef = this.CreateCollectionDefinition(navigator);
        SectionDefinition sellCardsDef = this.CreateCollectionDefinition(navigator);
        SectionDefinition PopUpTeamDef = navigator.CreateDefinition("TeamPopUp", "Prefabs/SinglePlayer/SelectUserCards/Team/PopUpTeam", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading", false);
        BuyEnergyPopUp = navigator.CreateDefinition("PopupBuyEnergy", "Prefabs/Energy/PopupBuyEnergy", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading", false);
        MessageCenterPopUp = navigator.CreateDefinition("MessageCenterPopup", "Prefabs/NoticeScreen/MessageCenterPopup", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading", false);
        EnergyFullPopUp = navigator.CreateDefinition("PopupEnergyFull", "Prefabs/Energy/PopupEnergyFull", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading", false);
        SectionDefinition popUpRateUsDef = navigator.CreateDefinition("PopupRateUs", "Prefabs/GenericPopup/PopupRateUs", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading", false);
        SectionDefinition popUpTipsDef = navigator.CreateDefinition("PopupTips", "Prefabs/SinglePlayer/PopupTips/PopUpTips", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading", false);
        SectionDefinition popupLocationWaveDef = navigator.CreateDefinition("PopupLocationWave", "Prefabs/Energy/PopupLocationWave", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading", true);
        SectionDefinition tutorialDef = navigator.CreateDefinition("Tutorial", "Prefabs/Tutorial/StartTutorialSection", SectionDefinition.CreationType.ON_DEMAND_VOLATILE);
        SectionDefinition selectFirstCard = navigator.CreateDefinition("SelectFirstCard", "Prefabs/Tutorial/SelectFirstCharacterScreen", SectionDefinition.CreationType.ON_DEMAND_VOLATILE);
        SectionDefinition collectionSection;
        SectionDefinition PopUpCardDetailDef;
        // Each CreateCollectionFlow call makes a fresh pair of collection and card-detail
        // definitions that share the one filterDef. The three pairs serve the dojo card selection
        // (collectionSection), the defender team (collectionSection2) and the fusion screen
        // (collectionSection3). Each collection's back and next links return to the screen that
        // opened it.
        this.CreateCollectionFlow(out collectionSection, out PopUpCardDetailDef, filterDef, navigator);
        SectionDefinition collectionSection2;
        SectionDefinition PopUpCardDetailDef2;
        this.CreateCollectionFlow(out collectionSection2, out PopUpCardDetailDef2, filterDef, navigator);
        // Card info links both Collection and UnitsManagement to collectionDef, and can move on to
        // FusionScreen or back to PopupLocationWave.
        SectionDefinition PopUpCardInfoDef = navigator.CreateDefinition("PopUpCardInfo", "Prefabs/SinglePlayer/Collection/PopupCardInfo", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading");
        SectionDefinition FusionScreenDef = navigator.CreateDefinition("FusionScreen", "Prefabs/SinglePlayer/Collection/PopupCollectionSelectCards", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading");
        SectionDefinition collectionSection3;
        SectionDefinition PopUpCardDetailDef3;
        this.CreateCollectionFlow(out collectionSection3, out PopUpCardDetailDef3, filterDef, navigator);
        SectionDefinition RecommendedCardDef = navigator.CreateDefinition("RecommendedCard", "Prefabs/Market/RecommdedCardPopUp", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading", false);
        FusionAnimation = navigator.CreateDefinition("FusionAnimation", "Prefabs/SinglePlayer/CardEvolution/CardEvolution", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "LoadingTips");
        // A fourth card-detail definition, created with closePrev true instead of false; its next
        // link leads to collectionDef.
        SectionDefinition PopUpCardDetailDef4 = this.CreateCardDetailDefinition(navigator, true);
        SectionDefinition PotionsStoreDef = navigator.CreateDefinition("PotionsStore", "Prefabs/SinglePlayer/Inventario/Inventario", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading");
        SectionDefinition PotionInventoryDef = navigator.CreateDefinition("PotionsInventory", "Prefabs/SinglePlayer/Inventario/PopupInventario", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading", false);
        Settings = navigator.CreateDefinition("SettingsScreen", "Prefabs/Settings/SettingsScreen", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading", false);
        SectionDefinition helpDef = navigator.CreateDefinition("Help", "Prefabs/Help/HelpScreen", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading", false);
        SectionDefinition reportProblemDef = navigator.CreateDefinition("ReportProblem", "Prefabs/Help/ReportProblemPopUp", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);
        SectionDefinition pauseGameDef = navigator.CreateDefinition("PauseGame", "Prefabs/SinglePlayer/Pausa/PopupPause", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);
        // The gasha screen passes true as its final bool, like the shop and the location-wave
        // popup.
        SectionDefinition GashaScreenDef = navigator.CreateDefinition("GashaScreen", "Prefabs/Gasha/GashaScreen", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading", true);
        SectionDefinition PopUpKeyDef = navigator.CreateDefinition("PopUpKey", "Prefabs/Gasha/KeyMarket", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);
        SectionDefinition PopUpGashaRewardDef = navigator.CreateDefinition("PopUpGashaReward", "Prefabs/Gasha/PopupWinGasha", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);

        // GenericPopUp is the target of many GenericPopUp links, and it is also stored on
        // ModelLocator as connectionErrorDef further down.
        GenericPopUp = navigator.CreateDefinition("GenericPopUp", "Prefabs/GenericPopup/PopupGenerico", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);
        SectionDefinition ShopBoosterConfirmationDef = navigator.CreateDefinition("ShopBoosterConfirmation", "Prefabs/Market/ShopBoosterConfirmation", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);
        SectionDefinition EvolutionComingSoonDef = navigator.CreateDefinition("EvolutionComingSoon", "Prefabs/GenericPopup/EvolutionComingPopUp", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);
        CardsCapPopUp = navigator.CreateDefinition("CardsCapPopUp", "Prefabs/GenericPopup/CardsCapPopUp", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);
        SectionDefinition BoosterOpportunityDef = navigator.CreateDefinition("BoosterOpportunity", "Prefabs/Market/RecommdedBoosterPopUp", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);
        // This uses the same prefab as BoosterOpportunityDef but is a separate definition, which
        // the potion store's BoosterOpportunity link uses. Both send ShopScreen to shopScreenDef.
        SectionDefinition BoosterOpportunityPotionsDef = navigator.CreateDefinition("BoosterOpportunityPotions", "Prefabs/Market/RecommdedBoosterPopUp", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);


        SectionDefinition FbOpportunityDef = navigator.CreateDefinition("FbOpportunity", "Prefabs/Market/RecommdedFacebookPopUp", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);

        SectionDefinition CurrencyErrorPopUpDef = navigator.CreateDefinition("CurrencyPopUp", "Prefabs/GenericPopup/PopupAcreditacionCurrency", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);
        SectionDefinition RankingErrorPopUpDef = navigator.CreateDefinition("RankingPopUp", "Prefabs/Pvp/Ranking/RankingPopUp", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);

        SectionDefinition FusionOpportunityDef = navigator.CreateDefinition("FusionOpportunity", "Prefabs/Market/RecommdedFusePopUp", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);

        SectionDefinition PotionOpportunityDef = navigator.CreateDefinition("PotionOpportunity", "Prefabs/Market/RecommendedPotionPopUp", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);

        // Two definitions with the same name and prefab that differ only in the final bool. The
        // button bar links to marketScreenDef, which alone also links WorldMap. Most other screens
        // with a MarketScreen key link to marketScreenDefNoShowLoader, whose only links are
        // CurrencyPopUp and GenericPopUp.
        SectionDefinition marketScreenDef = navigator.CreateDefinition("MarketScreen", "Prefabs/Market/PopupMarket", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, true);
        SectionDefinition marketScreenDefNoShowLoader = navigator.CreateDefinition("MarketScreen", "Prefabs/Market/PopupMarket", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);

        SectionDefinition ResurrectPopUpDef = navigator.CreateDefinition("ResurrectPopUp", "Prefabs/SinglePlayer/GameOver/PopupResurrect", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);
        SectionDefinition PotionDetailDef = navigator.CreateDefinition("PotionDetails", "Prefabs/SinglePlayer/Inventario/PotionDetails", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);

        // Ingame is static and is linked from the world map, region map, dojo select, battles log,
        // tutorial, cinematic, potion store and event main screen. Its in-battle popups and result
        // screens are defined just below.
        Ingame = navigator.CreateDefinition("ingame", "Prefabs/IngameSection", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "LoadingTips");
        SectionDefinition IngamePopUp = navigator.CreateDefinition("ingamePopUp", "Prefabs/SinglePlayer/PopUps/PopUpDialogIngame", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading", false);
        SectionDefinition StartWaveDef = navigator.CreateDefinition("StartWave", "Prefabs/Ingame/StartWaveScreen", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);
        SectionDefinition readyMessageDef = navigator.CreateDefinition("MessageReady", "Prefabs/Ingame/ReadyMessage", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);
        SectionDefinition cautionMessageDef = navigator.CreateDefinition("MessageCaution", "Prefabs/Ingame/CautionMessage", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);
        SectionDefinition CharacterInfoDef = navigator.CreateDefinition("CharacterInfoPopUp", "Prefabs/Ingame/CharacterInfoPopUp", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);
        SectionDefinition RankingPopUpRewardDef = navigator.CreateDefinition("RankingPopUpReward", "Prefabs/Pvp/Ranking/RankingWonPopUp", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading", false);
        SectionDefinition HealConfirmDef = navigator.CreateDefinition("HealConfirm", "Prefabs/GenericPopup/PopupHealConfirm", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading", false);

        SectionDefinition FeedbackWon = navigator.CreateDefinition("FeedbackWon", "Prefabs/SinglePlayer/GameOver/FeedbackWon", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);
        SectionDefinition FeedbackFailed = navigator.CreateDefinition("FeedbackFailed", "Prefabs/SinglePlayer/GameOver/FeedbackFailed", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);
        SectionDefinition PopupWinLose = navigator.CreateDefinition("PopupWinLose", "Prefabs/SinglePlayer/GameOver/PopupWinLose", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);
        SectionDefinition DojoWinPopup = navigator.CreateDefinition("DojoWin", "Prefabs/SinglePlayer/GameOver/PopupWinDojo", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);
        // The dojo loss popup reuses the FeedbackFailed prefab under another name. That gives it
        // its own definition, whose goToNext link returns to dojoDef instead of following
        // FeedbackFailed's route.
        SectionDefinition DojoLosePopup = navigator.CreateDefinition("FeedbackFailedPvpWait", "Prefabs/SinglePlayer/GameOver/FeedbackFailed", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);

        SectionDefinition CinematicDef = navigator.CreateDefinition("Cinematic", "Prefabs/CinematicSection", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "LoadingTips");
        // loadingDef and fakeLoadingDef share one name and prefab but act as two separate relays:
        // loadingDef's goToNext leads to WorldMap and fakeLoadingDef's leads to regionMapDef.
        // Ingame, PopupWinLose and Cinematic send their WorldMap key to loadingDef. PopupWinLose
        // and Cinematic send RegionMap, and FeedbackFailed sends goToNext, to fakeLoadingDef, so
        // those exits pass through this screen first.
        SectionDefinition loadingDef = navigator.CreateDefinition("Loading", "Prefabs/SinglePlayer/Loading/FakeLoading", SectionDefinition.CreationType.ON_DEMAND_VOLATILE);
        SectionDefinition fakeLoadingDef = navigator.CreateDefinition("Loading", "Prefabs/SinglePlayer/Loading/FakeLoading", SectionDefinition.CreationType.ON_DEMAND_VOLATILE);
        SectionDefinition noticeScreen = navigator.CreateDefinition("NoticeScreen", "Prefabs/NoticeScreen/NoticeScreen", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading");

        //Events
        SectionDefinition eventLandingScreen = navigator.CreateDefinition("EventLandingScreen", "Prefabs/Events/EventLandingScreen/EventLandingScreen",
            SectionDefinition.CreationType.ON_DEMAND_VOLATILE);
        // The event landing and main screens use the overload without a loader name, while the
        // checkpoint, leaderboard and info screens pass Loading. The post-battle screen is kept
        // static.
        SectionDefinition eventMainScreen = navigator.CreateDefinition("EventMainScreen", "Prefabs/Events/EventMainScreen/EventMainScreen",
            SectionDefinition.CreationType.ON_DEMAND_VOLATILE);
        SectionDefinition eventCheckpointRewardsScreen = navigator.CreateDefinition("EventCheckpointRewardsScreen", 
            "Prefabs/Events/EventCheckpointRewardsScreen/EventCheckpointRewardsScreen",
            SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading");
        SectionDefinition eventLeaderboardScreen = navigator.CreateDefinition("EventLeaderboardScreen", 
            "Prefabs/Events/EventLeaderboardScreen/EventLeaderboardScreen",
            SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading");
        SectionDefinition eventInfoScreen = navigator.CreateDefinition("EventInfoScreen", 
            "Prefabs/Events/EventInfoScreen/EventInfoScreen",
            SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading");
        EventPostBattleScreen = navigator.CreateDefinition("EventPostBattleScreen", 
            "Prefabs/Events/EventPostBattleScreen/EventPostBattleScreen",
            SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);
        SectionDefinition eventEPReceivedPopupDef = navigator.CreateDefinition("EventEPReceivedPopup", 
            "Prefabs/Events/EventEPReceivedPopup/EventEPReceivedPopup", 
            SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);

        SectionDefinition eventCardCaptureDef = navigator.CreateDefinition("EventCardCaptureScreen", 
            "Prefabs/Events/EventCardCaptureScreen/EventCardCaptureScreen",
            SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);
        SectionDefinition imperiousRecallBuyDef = navigator.CreateDefinition("ImperiousRecallBuyScreen",
            "Prefabs/Events/EventCardCaptureScreen/ImperiousRecallBuyScreen",
            SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);
        SectionDefinition captureAnimationDef = navigator.CreateDefinition("CaptureAnimationScreen",
            "Prefabs/Events/EventCardCaptureScreen/Capture_Recall",
            SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);

        // DEBUG
        SectionDefinition debugScreen = navigator.CreateDefinition("Debug", "Prefabs/Debug/DebugScreen", SectionDefinition.CreationType.ON_DEMAND_VOLATILE);
        // Neither debug definition receives any link in this method.
        SectionDefinition challengeDebugScreen = navigator.CreateDefinition("ChallengeDebug", "Prefabs/Debug/ChallengeDebugScreen", SectionDefinition.CreationType.ON_DEMAND_VOLATILE);

        SectionDefinition FbInvalidUserDef = navigator.CreateDefinition("FbInvalidLogin", "Prefabs/GenericPopup/PopupNewUserGenerico", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, false);

        // DailyReward is static and reachable here from WorldMap.
        DailyReward = navigator.CreateDefinition("DailyReward", "Prefabs/DailyReward/DailyRewardPopUp", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading", false);

        // Linking starts only here, after every definition exists. Link keys belong to their
        // source, so the same key can lead to different targets from different screens. For
        // example, PopupPicCard goes to collectionDef from WorldMap, to collectionSection from
        // dojoSelectDef and to collectionSection3 from FusionScreenDef.
        WorldMap.AddLink("PopupPicCard", collectionDef);
        WorldMap.AddLink("FbInvalidLogin", FbInvalidUserDef);
        WorldMap.AddLink("DailyReward", DailyReward);
        WorldMap.AddLink("ForceUpdate", ForceUpdatePopUp);
        WorldMap.AddLink("PopupLocationWave", popupLocationWaveDef);
        WorldMap.AddLink("ingame", Ingame);
        WorldMap.AddLink("EventLandingScreen", eventLandingScreen);
        WorldMap.AddLink("EventLeaderboardScreen", eventLeaderboardScreen);

        // The button bar's links reach the main areas: world map, collection, shop, mode
        // selection, gasha and market. More are added further down: GenericPopUp, ingame,
        // OpenBoosterScreen and PotionsStore.
        buttonBarDef.AddLink("WorldMap", WorldMap);
        buttonBarDef.AddLink("Collection", collectionDef);
        buttonBarDef.AddLink("ShopScreen", shopScreenDef);
        buttonBarDef.AddLink("ModeSelection", modeSelectionDef);
        buttonBarDef.AddLink("GashaScreen", GashaScreenDef);
        buttonBarDef.AddLink("MarketScreen", marketScreenDef);

        // From the gasha screen, MarketScreen resolves to the second market definition, not to the
        // one the button bar uses.
        GashaScreenDef.AddLink("MarketScreen", marketScreenDefNoShowLoader);

        profileDef.AddLink("Ranking", rankingDef);
        profileDef.AddLink("BattlesLog", battlesLogDef);
        profileDef.AddLink("RandomOpponent", randomOpponentDef);

        gachaReminderDef.AddLink("ShopScreen", shopScreenDef);

        // A self-link: from WorldMap, the WorldMap key resolves to the same definition.
        WorldMap.AddLink("WorldMap", WorldMap);
        WorldMap.AddLink("BoosterOpportunity", BoosterOpportunityDef);

        WorldMap.AddLink("RecommendedCard", RecommendedCardDef);

        WorldMap.AddLink("BattlesLog", battlesLogDef);
        WorldMap.AddLink("RandomOpponent", randomOpponentDef);
        RecommendedCardDef.AddLink("GenericPopUp", GenericPopUp);
        RecommendedCardDef.AddLink("MarketScreen", marketScreenDefNoShowLoader);

        BoosterOpportunityDef.AddLink("ShopScreen", shopScreenDef);

        // The ranking screen's back key goes straight to WorldMap, and its Profile key leads to
        // profileDef, which links Ranking back here.
        rankingDef.AddLink("back", WorldMap);
        rankingDef.AddLink("RankingPopUp", RankingErrorPopUpDef);
        rankingDef.AddLink("Profile", profileDef);

        WorldMap.AddLink("RankingPopUpReward", RankingPopUpRewardDef);

        WorldMap.AddLink("FusionOpportunity", FusionOpportunityDef);
        FusionOpportunityDef.AddLink("FusionScreen", FusionScreenDef);

        shopScreenDef.AddLink("MarketScreen", marketScreenDefNoShowLoader);
        // The shop and OpenBooster link to each other both ways. OpenBooster also links to itself,
        // and its next key leads to PostOpenBooster.
        shopScreenDef.AddLink("OpenBoosterScreen", OpenBooster);
        OpenBooster.AddLink("ShopScreen", shopScreenDef);
        OpenBooster.AddLink("next", PostOpenBooster);
        OpenBooster.AddLink("OpenBoosterScreen", OpenBooster);
        OpenBooster.AddLink("PopupPicCard", collectionDef);
        OpenBooster.AddLink("RegionMap", regionMapDef);

        // Settings reaches Help, which reaches ReportProblem, and both Settings and ReportProblem
        // can open the generic popup.
        Settings.AddLink("Help", helpDef);
        Settings.AddLink("PopupTips", popUpTipsDef);
        Settings.AddLink("GenericPopUp", GenericPopUp);

        helpDef.AddLink("ReportProblem", reportProblemDef);
        reportProblemDef.AddLink("GenericPopUp", GenericPopUp);

        FusionScreenDef.AddLink("PopupLocationWave", popupLocationWaveDef);
        FusionScreenDef.AddLink("MarketScreen", marketScreenDefNoShowLoader);

        buttonBarDef.AddLink("GenericPopUp", GenericPopUp);
        regionMapDef.AddLink("GenericPopUp", GenericPopUp);
        regionMapDef.AddLink("FbOpportunity", FbOpportunityDef);
        regionMapDef.AddLink("GachaReminder", gachaReminderDef);
        regionMapDef.AddLink("PopupRateUs", popUpRateUsDef);

        // When the player fails, the resurrect popup leads to FeedbackFailed, so a refused
        // resurrection continues along the failed-result route.
        ResurrectPopUpDef.AddLink("FeedbackFailed", FeedbackFailed);
        ResurrectPopUpDef.AddLink("GenericPopUp", GenericPopUp);
        ResurrectPopUpDef.AddLink("MarketScreen", marketScreenDefNoShowLoader);
        WorldMap.AddLink("Ranking", rankingDef);
        WorldMap.AddLink("RegionMap", regionMapDef);
        WorldMap.AddLink("GenericPopUp", GenericPopUp);
        WorldMap.AddLink("Dojo", dojoDef);
        WorldMap.AddLink("DefenderTeam", defenderTeamDef);

        // Defender team selection: its Collection key opens collectionSection2, whose back and
        // next both return to defenderTeamDef. The defender team's own back key goes to
        // battlesLogDef.
        defenderTeamDef.AddLink("Collection", collectionSection2);
        collectionSection2.AddLink("back", defenderTeamDef);
        collectionSection2.AddLink("next", defenderTeamDef);
        collectionSection2.AddLink("PopupLocationWave", popupLocationWaveDef);

        // Dojo route: modeSelection leads to dojo, then to DojoSelect, whose PopupPicCard key
        // opens collectionSection. Both of that collection's back and next keys return to
        // dojoSelectDef, and dojo's back key goes to modeSelectionDef.
        dojoDef.AddLink("back", modeSelectionDef);
        dojoDef.AddLink("DojoSelect", dojoSelectDef);
        dojoSelectDef.AddLink("PopupPicCard", collectionSection);
        dojoSelectDef.AddLink("back", dojoDef);
        dojoSelectDef.AddLink("ingame", Ingame);
        collectionSection.AddLink("back", dojoSelectDef);
        collectionSection.AddLink("next", dojoSelectDef);
        collectionSection.AddLink("PopupLocationWave", popupLocationWaveDef);

        // These three, like collectionSection and collectionSection2, link PopupLocationWave;
        // collectionSection3 gets only back and next.
        collectionDef.AddLink("PopupLocationWave", popupLocationWaveDef);
        selectCardsDef.AddLink("PopupLocationWave", popupLocationWaveDef);
        sellCardsDef.AddLink("PopupLocationWave", popupLocationWaveDef);

        // The battles log is the hub for the versus screens: random opponent, defender team,
        // battle detail, ranking and battle itself. Several of them link back to it as their back
        // target.
        modeSelectionDef.AddLink("Dojo", dojoDef);
        modeSelectionDef.AddLink("BattlesLog", battlesLogDef);
        battlesLogDef.AddLink("back", modeSelectionDef);
        battlesLogDef.AddLink("RandomOpponent", randomOpponentDef);
        battlesLogDef.AddLink("DefenderTeam", defenderTeamDef);
        battlesLogDef.AddLink("PopupPicCard", collectionDef);
        battlesLogDef.AddLink("BattleDetail", battleDetailDef);
        battlesLogDef.AddLink("ingame", Ingame);
        battlesLogDef.AddLink("Ranking", rankingDef);
        battlesLogDef.AddLink("BoosterOpportunity", BoosterOpportunityDef);
        battlesLogDef.AddLink("FusionOpportunity", FusionOpportunityDef);
        defenderTeamDef.AddLink("back", battlesLogDef);
        battleDetailDef.AddLink("Profile", profileDef);
        randomOpponentDef.AddLink("back", battlesLogDef);
        randomOpponentDef.AddLink("PopupPicCard", collectionDef);
        randomOpponentDef.AddLink("Profile", profileDef);

        // Region map links cover battle, cinematic, team popup, collection, world map and the
        // purchase-opportunity popups.
        regionMapDef.AddLink("ingame", Ingame);
        regionMapDef.AddLink("Cinematic", CinematicDef);
        regionMapDef.AddLink("TeamPopUp", PopUpTeamDef);
        regionMapDef.AddLink("PopupPicCard", collectionDef);
        regionMapDef.AddLink("WorldMap", WorldMap);

        regionMapDef.AddLink("BoosterOpportunity", BoosterOpportunityDef);
        regionMapDef.AddLink("FusionOpportunity", FusionOpportunityDef);

        regionMapDef.AddLink("CardsCapPopUp", CardsCapPopUp);

        // collectionDef's links reach the versus screens, the shop, card info, fusion, selling,
        // card selection and tips.
        collectionDef.AddLink("BattlesLog", battlesLogDef);
        collectionDef.AddLink("RandomOpponent", randomOpponentDef);
        collectionDef.AddLink("ShopScreen", shopScreenDef);
        collectionDef.AddLink("PopUpCardInfo", PopUpCardInfoDef);
        collectionDef.AddLink("FusionScreen", FusionScreenDef);
        collectionDef.AddLink("EvolutionComingSoon", EvolutionComingSoonDef);

        collectionDef.AddLink("SellCards", sellCardsDef);
        collectionDef.AddLink("WorldMap", WorldMap);
        collectionDef.AddLink("SelectCards", selectCardsDef);
        collectionDef.AddLink("PopupTips", popUpTipsDef);
        sellCardsDef.AddLink("Collection", collectionDef);
        sellCardsDef.AddLink("GenericPopUp", GenericPopUp);
        sellCardsDef.AddLink("SellCards", sellCardsDef);

        selectCardsDef.AddLink("UnitsManagement", collectionDef);

        // The team popup's next key starts a battle directly through Ingame.
        PopUpTeamDef.AddLink("next", Ingame);
        PopUpTeamDef.AddLink("Cinematic", CinematicDef);
        PopUpTeamDef.AddLink("PopupPicCard", collectionDef);
        PopUpTeamDef.AddLink("ShopScreen", shopScreenDef);

        shopScreenDef.AddLink("WorldMap", WorldMap);
        shopScreenDef.AddLink("PopupPicCard", collectionDef);
        shopScreenDef.AddLink("RegionMap", regionMapDef);
        shopScreenDef.AddLink("GenericPopUp", GenericPopUp);
        shopScreenDef.AddLink("CardsCapPopUp", CardsCapPopUp);
        shopScreenDef.AddLink("ShopBoosterConfirmation", ShopBoosterConfirmationDef);

        marketScreenDef.AddLink("CurrencyPopUp", CurrencyErrorPopUpDef);
        marketScreenDef.AddLink("GenericPopUp", GenericPopUp);
        marketScreenDef.AddLink("WorldMap", WorldMap);
        marketScreenDefNoShowLoader.AddLink("CurrencyPopUp", CurrencyErrorPopUpDef);
        marketScreenDefNoShowLoader.AddLink("GenericPopUp", GenericPopUp);

        GashaScreenDef.AddLink("PopUpKey", PopUpKeyDef);
        GashaScreenDef.AddLink("PopUpGashaReward", PopUpGashaRewardDef);
        PopUpGashaRewardDef.AddLink("WorldMap", WorldMap);

        // Card info can move on to the fusion screen or return to the collection under either key
        // name.
        PopUpCardInfoDef.AddLink("FusionScreen", FusionScreenDef);
        PopUpCardInfoDef.AddLink("Collection", collectionDef);
        PopUpCardInfoDef.AddLink("UnitsManagement", collectionDef);
        PopUpCardInfoDef.AddLink("EvolutionComingSoon", EvolutionComingSoonDef);

        // Fusion route: FusionScreen's PopupPicCard key opens collectionSection3, whose back and
        // next keys return to FusionScreenDef. FusionScreen's next key opens FusionAnimation,
        // which goes back to collectionDef under either Collection or UnitsManagement.
        FusionScreenDef.AddLink("UnitsManagement", collectionDef);
        FusionScreenDef.AddLink("Collection", collectionDef);
        FusionScreenDef.AddLink("PopupPicCard", collectionSection3);
        FusionScreenDef.AddLink("next", FusionAnimation);
        FusionScreenDef.AddLink("GenericPopUp", GenericPopUp);
        FusionScreenDef.AddLink("ShopScreen", shopScreenDef);

        FusionAnimation.AddLink("Collection", collectionDef);
        FusionAnimation.AddLink("UnitsManagement", collectionDef);
        FusionAnimation.AddLink("PopupLocationWave", popupLocationWaveDef);

        collectionSection3.AddLink("back", FusionScreenDef);
        collectionSection3.AddLink("next", FusionScreenDef);

        // The only link for the closePrev-true card detail leads to collectionDef.
        PopUpCardDetailDef4.AddLink("next", collectionDef);

        // From the potion store, both next and ingame lead to Ingame. Its BoosterOpportunity key
        // uses the potion-specific definition rather than BoosterOpportunityDef.
        PotionsStoreDef.AddLink("back", WorldMap);
        PotionsStoreDef.AddLink("next", Ingame);
        PotionsStoreDef.AddLink("Cinematic", CinematicDef);
        PotionsStoreDef.AddLink("PotionDetails", PotionDetailDef);
        PotionsStoreDef.AddLink("ingame", Ingame);
        PotionsStoreDef.AddLink("PotionOpportunity", PotionOpportunityDef);
        PotionsStoreDef.AddLink("BoosterOpportunity", BoosterOpportunityPotionsDef);
        PotionInventoryDef.AddLink("PotionDetails", PotionDetailDef);
        PotionInventoryDef.AddLink("BuyPotionIngame", buyPotionIngameDef);
        BoosterOpportunityPotionsDef.AddLink("ShopScreen", shopScreenDef);
        buyPotionIngameDef.AddLink("MarketScreen", marketScreenDefNoShowLoader);
        PotionDetailDef.AddLink("GenericPopUp", GenericPopUp);
        PotionDetailDef.AddLink("MarketScreen", marketScreenDefNoShowLoader);
        PopUpKeyDef.AddLink("WorldMap", WorldMap);

        // Ingame is the hub for in-battle overlays and results. Its WorldMap key goes to
        // loadingDef rather than to WorldMap, so leaving a battle for the world map passes through
        // the loading relay.
        Ingame.AddLink("FeedbackWon", FeedbackWon);
        Ingame.AddLink("StartWave", StartWaveDef);
        Ingame.AddLink("MessageReady", readyMessageDef);
        Ingame.AddLink("MessageCaution", cautionMessageDef);
        Ingame.AddLink("PotionsInventory", PotionInventoryDef);
        Ingame.AddLink("PauseGame", pauseGameDef);
        Ingame.AddLink("CharacterInfoPopUp", CharacterInfoDef);
        Ingame.AddLink("FeedbackFailed", FeedbackFailed);
        Ingame.AddLink("ResurrectPopUp", ResurrectPopUpDef);
        Ingame.AddLink("ingamePopUp", IngamePopUp);
        Ingame.AddLink("PopupWinLose", PopupWinLose);
        Ingame.AddLink("WorldMap", loadingDef);
        Ingame.AddLink("DojoWin", DojoWinPopup);
        Ingame.AddLink("DojoLose", DojoLosePopup);
        Ingame.AddLink("Dojo", dojoDef);
        Ingame.AddLink("BattlesLog", battlesLogDef);
        Ingame.AddLink("BuyPotionIngame", buyPotionIngameDef);
        Ingame.AddLink("EventMainScreen", eventMainScreen);
        Ingame.AddLink("EventCardCaptureScreen", eventCardCaptureDef);
        Ingame.AddLink("CaptureAnimationScreen", captureAnimationDef);
        // Result routes: FeedbackWon's goToNext opens PopupWinLose, and FeedbackFailed's opens
        // fakeLoadingDef and then regionMapDef. Both dojo result popups return to dojoDef, under
        // next for the win and goToNext for the loss.
        DojoWinPopup.AddLink("next", dojoDef);
        DojoLosePopup.AddLink("goToNext", dojoDef);
        FeedbackWon.AddLink("goToNext", PopupWinLose);
        FeedbackFailed.AddLink("goToNext", fakeLoadingDef);
        FeedbackFailed.AddLink("EventMainScreen", eventMainScreen);
        PopupWinLose.AddLink("WorldMap", loadingDef);
        PopupWinLose.AddLink("RegionMap", fakeLoadingDef);
        PopupWinLose.AddLink("Cinematic", CinematicDef);
        PopupWinLose.AddLink("BattlesLog", battlesLogDef);
        PopupWinLose.AddLink("Tutorial", tutorialDef);
        PopupWinLose.AddLink("EventMainScreen", eventMainScreen);
        // These two links give the relays their destinations; without them, loadingDef and
        // fakeLoadingDef would have no goToNext target.
        loadingDef.AddLink("goToNext", WorldMap);
        fakeLoadingDef.AddLink("goToNext", regionMapDef);
        HealConfirmDef.AddLink("MarketScreen", marketScreenDefNoShowLoader);
        CinematicDef.AddLink("ingame", Ingame);
        CinematicDef.AddLink("RegionMap", fakeLoadingDef);
        CinematicDef.AddLink("WorldMap", loadingDef);
        CinematicDef.AddLink("Tutorial", tutorialDef);
        buttonBarDef.AddLink("ingame", Ingame);
        buttonBarDef.AddLink("OpenBoosterScreen", OpenBooster);
        pauseGameDef.AddLink("GenericPopUp", GenericPopUp);
        pauseGameDef.AddLink("PopupTips", popUpTipsDef);
        GenericPopUp.AddLink("Dojo", dojoDef);
        // Stored on ModelLocator for code outside this method. This is assigned after GenericPopUp
        // gains its Dojo link.
        loc.connectionErrorDef = GenericPopUp;

        // Energy popups: buying energy reaches the market, and both the region map and the
        // location-wave popup can open the buy-energy popup.
        BuyEnergyPopUp.AddLink("MarketScreen", marketScreenDefNoShowLoader);
        regionMapDef.AddLink("PopupLocationWave", popupLocationWaveDef);
        regionMapDef.AddLink("PopupBuyEnergy", BuyEnergyPopUp);
        // The location-wave popup links out to battle, cinematic, region map, world map, card
        // selection, card info and the event leaderboard.
        popupLocationWaveDef.AddLink("PopupBuyEnergy", BuyEnergyPopUp);
        popupLocationWaveDef.AddLink("RegionMap", regionMapDef);
        popupLocationWaveDef.AddLink("Cinematic", CinematicDef);
        popupLocationWaveDef.AddLink("ingame", Ingame);
        popupLocationWaveDef.AddLink("SelectCards", selectCardsDef);
        popupLocationWaveDef.AddLink("PopUpCardInfo", PopUpCardInfoDef);
        popupLocationWaveDef.AddLink("EventLeaderboardScreen", eventLeaderboardScreen);
        popupLocationWaveDef.AddLink("WorldMap", WorldMap);
        PopUpCardInfoDef.AddLink("PopupLocationWave", popupLocationWaveDef);
        eventLeaderboardScreen.AddLink("PopupLocationWave", popupLocationWaveDef);
        eventLeaderboardScreen.AddLink("EventLeaderboardScreen", eventLeaderboardScreen);
        eventLeaderboardScreen.AddLink("WorldMap", WorldMap);
        buttonBarDef.AddLink("PotionsStore", PotionsStoreDef);
        // First-launch tutorial route: loadingDownloadDef's Tutorial key opens selectFirstCard,
        // whose Tutorial key opens tutorialDef, which can continue to Cinematic, ingame or
        // WorldMap.
        selectFirstCard.AddLink("Tutorial", tutorialDef);
        tutorialDef.AddLink("Cinematic", CinematicDef);
        tutorialDef.AddLink("ingame", Ingame);
        tutorialDef.AddLink("WorldMap", WorldMap);
        loadingDownloadDef.AddLink("Tutorial", selectFirstCard);
        loadingDownloadDef.AddLink("WorldMap", WorldMap);

        // Event Screen Links.
        eventLandingScreen.AddLink("WorldMap", WorldMap);
        // The five event screens (landing, main, checkpoint rewards, leaderboard and info) each
        // link to the other four under their names, so any of them can switch to any other.
        // Landing, main and leaderboard also link WorldMap; checkpoint and info do not.
        eventLandingScreen.AddLink("EventMainScreen", eventMainScreen);
        eventLandingScreen.AddLink("EventCheckpointRewardsScreen", eventCheckpointRewardsScreen);
        eventLandingScreen.AddLink("EventLeaderboardScreen", eventLeaderboardScreen);
        eventLandingScreen.AddLink("EventInfoScreen", eventInfoScreen);

        eventMainScreen.AddLink("EventLandingScreen", eventLandingScreen);
        eventMainScreen.AddLink("EventCheckpointRewardsScreen", eventCheckpointRewardsScreen);
        eventMainScreen.AddLink("EventLeaderboardScreen", eventLeaderboardScreen);
        eventMainScreen.AddLink("EventInfoScreen", eventInfoScreen);
        // Only the main event screen links to battle and to the post-battle, energy and card-cap
        // popups.
        eventMainScreen.AddLink("ingame", Ingame);
        eventMainScreen.AddLink("EventPostBattleScreen", EventPostBattleScreen);
        eventMainScreen.AddLink("PopupEnergyFull", EnergyFullPopUp);
        eventMainScreen.AddLink("PopupBuyEnergy", BuyEnergyPopUp);
        eventMainScreen.AddLink("GenericPopUp", GenericPopUp);
        eventMainScreen.AddLink("WorldMap", WorldMap);
        eventMainScreen.AddLink("CardsCapPopUp", CardsCapPopUp);

        eventCheckpointRewardsScreen.AddLink("EventLandingScreen", eventLandingScreen);
        eventCheckpointRewardsScreen.AddLink("EventMainScreen", eventMainScreen);
        eventCheckpointRewardsScreen.AddLink("EventLeaderboardScreen", eventLeaderboardScreen);
        eventCheckpointRewardsScreen.AddLink("EventInfoScreen", eventInfoScreen);

        eventLeaderboardScreen.AddLink("EventLandingScreen", eventLandingScreen);
        eventLeaderboardScreen.AddLink("EventMainScreen", eventMainScreen);
        eventLeaderboardScreen.AddLink("EventCheckpointRewardsScreen", eventCheckpointRewardsScreen);
        eventLeaderboardScreen.AddLink("EventInfoScreen", eventInfoScreen);

        eventInfoScreen.AddLink("EventLandingScreen", eventLandingScreen);
        eventInfoScreen.AddLink("EventMainScreen", eventMainScreen);
        eventInfoScreen.AddLink("EventCheckpointRewardsScreen", eventCheckpointRewardsScreen);
        eventInfoScreen.AddLink("EventLeaderboardScreen", eventLeaderboardScreen);

        // Card-capture route, entered from Ingame: EventCardCaptureScreen leads to
        // ImperiousRecallBuyScreen, which leads to the market.
        EventPostBattleScreen.AddLink("EventEPReceivedPopup", eventEPReceivedPopupDef);
        eventCardCaptureDef.AddLink("ImperiousRecallBuyScreen", imperiousRecallBuyDef);
        imperiousRecallBuyDef.AddLink("MarketScreen", marketScreenDefNoShowLoader);

        // When no notification is pending, the empty branch leaves startup unchanged. Otherwise
        // the last notification's type is reported and then marked as handled.
        if (!Commons.PushNotificationHandler.hasNotification())
        {
        }
        else
        {
            Reporting.PushNotification(Commons.PushNotificationHandler.getLastNotificationType());
            Commons.PushNotificationHandler.notificationHasBeenTreated();
        }
        // Chooses the first screen. It is built as a closure so that it can either run at once or
        // be handed to the download screen to call later.
        Action FirstScreen = (Action)(() =>
        {
            // A user who has not finished the basic tutorial always starts it on selectFirstCard,
            // whether or not the delegate is set and whatever the notice setting is.
            if (!loc.UserInfo.TutorialIsDone("basic"))
            {
                loc.tutorialManager.Start("basic");
                navigator.OpenSection(selectFirstCard);
            }
            else if (this.StartFirstSectionDelegate != null)
            {
                // The delegate takes precedence over the notice check, so the notice screen and
                // MainLandingScreen are skipped whenever it is set.
                this.StartFirstSectionDelegate();
            }
            else
            {
                // The text is lower-cased before the comparison, so True or TRUE also show the
                // notice screen. Any other text opens MainLandingScreen through the generic
                // OpenSection overload, which takes a type instead of a definition.
                string showNotice = loc.localizationManager.GetText("NoticeScreen.Show").ToLower();
                if(showNotice == "true")
                {
                    navigator.OpenSection(noticeScreen);
                }
                else
                {
                    navigator.OpenSection<MainLandingScreen>();
                }
            }           
       
        });
        // If any asset bundle is still missing, the download screen receives FirstScreen in its
        // ScreenData instead of the closure running here. Choosing the first screen is then left
        // to whenever that screen runs the callback.
        if (!AssetPiece.AreAllAssetsBundlesAlreadyDownloaded())
        {
            navigator.OpenSection(loadingDownloadDef, new LoadingDownloading.ScreenData(FirstScreen));
        }
        else
        {
            // With every bundle present, the first screen is chosen at once, as the last step of
            // InitializeNavigation.
            FirstScreen();
        }
    }
    /// <summary>
    /// Creates a new collection definition and a card detail with closePrev false, then links them
    /// both ways: the collection opens PopUpCardDetail and the detail returns under PopupPicCard.
    /// The filter definition passed in is shared; it gains no links itself. Callers add the
    /// collection's back and next links.
    /// </summary>
    private void CreateCollectionFlow(out SectionDefinition collection, out SectionDefinition detail, SectionDefinition filter, NavigationManager navigator)
    {
        collection = this.CreateCollectionDefinition(navigator);
        detail = CreateCardDetailDefinition(navigator, false);

        collection.AddLink("PopUpCardDetail", detail);
        collection.AddLink("Filter", filter);
        detail.AddLink("PopupPicCard", collection);
    }

    /// <summary>
    /// Returns a new PopupPicCard definition on each call, so callers get independent definitions
    /// with separate link tables even though the name and prefab are the same.
    /// </summary>
    private SectionDefinition CreateCollectionDefinition(NavigationManager navigator)
    {
        return navigator.CreateDefinition("PopupPicCard", "Prefabs/SinglePlayer/SelectUserCards/PopupPicCard",
        SectionDefinition.CreationType.ON_DEMAND_VOLATILE,
        "Loading");
    }

    /// <summary>
    /// Returns a new PopUpCardDetail definition on each call, passing closePrev through as
    /// CreateDefinition's final argument; the collection flows pass false and the standalone detail
    /// passes true.
    /// </summary>
    private SectionDefinition CreateCardDetailDefinition(NavigationManager navigator, bool closePrev)
    {
        return navigator.CreateDefinition("PopUpCardDetail", "Prefabs/SinglePlayer/CarDetail/PopUpCarDetail",
        SectionDefinition.CreationType.ON_DEMAND_VOLATILE,
        "Loading",
        closePrev);
    }
}
