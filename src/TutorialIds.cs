/*
 * Holds string constants for tutorial group ids and tutorial event names. TutorialScreen advances
 * only when an incoming event string equals the current step's Event, so these values only work if
 * they match the step data exactly. The class also decides whether the fusion tutorial should
 * start.
 */
using IxvoDex.Commons;

public class TutorialIds
{
    /// <summary>
    /// Group ids; ShouldShowFusionTutorial checks TUT_FUSION against the user's completed
    /// tutorials.
    /// </summary>
    public const string TUT_BASIC  = "basic";
    public const string TUT_FUSION = "fusion";

    public const string EVENT_REGION_CLICKED   = "regionClicked";
    public const string EVENT_LOCATION_CLICKED = "locationClicked";
    public const string EVENT_CARDS_SELECTED   = "cardsSelected";
    public const string EVENT_CONTINUE         = "continue";
    public const string EVENT_CONFIRM          = "confirm";
    public const string EVENT_POTION_CLICKED   = "potionClicked";
    public const string EVENT_BUY_POTION       = "buyPotion";
    public const string EVENT_SKIP             = "skip";
    public const string EVENT_ENTER_TO_WORLD_MAP  = "enterToWorldMap";
    public const string EVENT_ENTER_TO_REGION_MAP = "enterToRegionMap";
    public const string EVENT_BUTTON_MAP_CLICKED  = "buttonMapClicked";
    public const string EVENT_CONFIRM_FUSION      = "fusionConfirmed";
    public const string EVENT_FUSE_CLICKED        = "fuseClicked";
    public const string EVENT_SELECT_SACRIFICE    = "sacrificeSelected";
    public const string EVENT_CHARACTER_SELECTED  = "characterSelected";
    public const string EVENT_PORTAL_CLICKED      = "portalClicked";
    public const string EVENT_ENTER_TO_PORTAL     = "enterToPortal";
    public const string EVENT_ENTER_TO_UNITS      = "enterToUnits";
    public const string EVENT_BOOSTER_CLICKED     = "boosterClicked";
    public const string EVENT_BUY_BOOSTER         = "buyBooster";
    public const string EVENT_CHANGE_CHARACTER_CLICKED = "changeCharacterClicked";
    
    public const string EVENT_INGAME_CREATED         = "ingameCreated";
    public const string EVENT_START_WAVE             = "startWave";
    public const string EVENT_START_CHARACTER_ATTACK = "startCharacterAttack";
    public const string EVENT_SPECIAL_ATTACK_CHARGED = "specialAttackCharged";
    public const string EVENT_ACTIVATE_SPECIAL_ATTACK= "activateSpecialAttack";    
    public const string EVENT_END_CHARACTER_ATTACK   = "endCharacterAttack";    
    public const string EVENT_TARGET_SELECTED        = "targetSelected";

    public const string EVENT_SECTION_OPEN   = "openSection";
    public const string EVENT_SECTION_CLOSE  = "closeSection";
    
    public static bool ShouldShowFusionTutorial()
    {
        // The result is checked for null before its Id is read.
        var lastLoc = loc.UserInfo.WonLocations.Last();
        // True only when fusion is not yet done and the most recently won location has id loc1.
        // For example, winning loc1 last while the fusion tutorial is still pending returns true,
        // and winning any other location last returns false.
        return !loc.UserInfo.TutorialIsDone(TUT_FUSION) && lastLoc != null && lastLoc.Id == "loc1";
    }

    private static ModelLocator loc
    {
        get { return ModelLocator.instance; }
    }
}
