/*
 * Hosts a region's map screen: it works out the region from its parameters, sets that region's
 * music, instantiates the region's map prefab and forwards navigation, closing, texts, visibility
 * and interactivity to it. After a lost game it may send the player to a fusion suggestion or a
 * gacha reminder. Listeners added in GoOnState are removed in GoOffState and Dispose.
 */
using System.Collections.Generic;
using UnityEngine;
using DorviLor;

public class RegionMapWrapper : Section {
    /// <summary>
    /// Resources folder holding one map prefab per region, named by region id; ExistRegion checks
    /// the same place.
    /// </summary>
    private const string PATH = "Prefabs/SinglePlayer/RegionMap/";
    private Region _data;
    private SinglePlayerGameData _battleData;
    private SectionDefinition _definition;
    private RegionMapScreen _region;
    private GameOverScreen.GameOverData _gameOverData;

    private static Dictionary<string, int> pr;

    private ModelLocator loc {
        get { return ModelLocator.instance; }
    }

    public override void Reset() {
    }

    /// <summary>
    /// The region comes from game-over data, from game data via its location id, or from a Region
    /// itself; any other type fails the cast. Battle data is kept in the first two cases and later
    /// handed to the map screen.
    /// </summary>
    public override void ReadParameters(object parameters) {
        base.ReadParameters(parameters);
        if (parameters is GameOverScreen.GameOverData) {
            _gameOverData = (GameOverScreen.GameOverData)parameters;
            _data = _gameOverData.SinglePlayerGameData.Location.GetRegion();
            _battleData = _gameOverData.SinglePlayerGameData;
        }else if (parameters is SinglePlayerGameData) {
            _battleData = (SinglePlayerGameData)parameters;
            _data = loc.Locations.Get(_battleData.locationId).GetRegion();
        }else{
            _data = (Region)parameters;
        }
	    SetRegionMusic(_data.Id);
    }

    private void SetRegionMusic(string regionId) {
        string path = "Sounds/MapMusic/Littledom_";
        // region1, 2, 5 and 6 use the humanmap track and region3 and 4 the other; an unknown id
        // logs an error and leaves the current music unchanged.
        switch(regionId) {
            case "region1":
            case "region2": path += "humanmap"; break;
            case "region3":
            case "region4": path += "Alnihil"; break;
            case "region5": path += "humanmap"; break;
            case "region6": path += "humanmap"; break;
            default: Debug.LogError("No music available for this region!"); return;
        }
        // The clip becomes the loop of this object's MusicSetting, which the music player is then
        // told to switch to.
        AudioClip music = (AudioClip)Resources.Load(path);
        MusicSetting setting = GetComponent<MusicSetting>();
        setting.loop = music;
        loc.musicPlayer.ChangeMusic(setting);
    }
    
    protected override void GoOnState() {
	base.GoOnState();
	
	// Loads the prefab at PATH plus the region id, e.g. Prefabs/SinglePlayer/RegionMap/region3,
	// passing the battle data that the map screen reads as its state.
	_definition = ModelLocator.instance.CreateSection (gameObject, "RegionMap", PATH + _data.Id, _battleData);
	_region = (RegionMapScreen)_definition.Section;
	// The map screen's navigation requests are re-issued from this wrapper, and its close closes
	// the wrapper too.
	_region.GoToSectionHandlerEvent += GoToSectionWrapper;
	_region.ClosedHandlerEvent += Close;
        loc.topHUD.topBarComponent.Data.CanShowUpgradeAccountButton = false;

        // After a loss each available suggestion is added with weight 1, and one action taken from
        // the ObjProbability is run; the guard skips this when neither was added.
        if(_gameOverData != null && !_gameOverData.won) {
            var result = new ObjProbability<System.Action>();
            var cardToEvolve = GetCardToEvolve(_gameOverData.SinglePlayerGameData.playerCards);
            if (cardToEvolve != null) {
                result.Add(GoToFuseOpportunity, 1);
            }
            if (loc.UserInfo.HasCompletedMainTutorial()) {
                result.Add(GoToGachaReminder, 1);
            }
            // With neither suggestion there is nothing to pick.
            if (cardToEvolve != null || loc.UserInfo.HasCompletedMainTutorial()) {
                var action = result.GetResult();
                action();
            }
        }
    }

    private void GoToGachaReminder() {
        GoToSection("GachaReminder");
    }

    private void GoToFuseOpportunity() {
        FuseOpportunity.ScreenData screenData = new FuseOpportunity.ScreenData();
        // Recomputed from the same cards, so it is the card that made this suggestion available.
        screenData.userCard = GetCardToEvolve(_gameOverData.SinglePlayerGameData.playerCards);
        GoToSection("FusionOpportunity", screenData);
    }

    /// <summary>
    /// Picks the lowest-level card not at its level limit, skipping nulls; on equal levels the
    /// earlier card stays because the comparison is strict. Example: [null, level 5 at limit, level
    /// 3, level 2, level 2] returns the first level 2 card; null when none qualify.
    /// </summary>
    private UserCard GetCardToEvolve(UserCard[] cards) {
        UserCard result = null;
        foreach(UserCard card in cards) {
            if(card == null)
                continue;

            if(card.ReachLevelLimit)
                continue;

            if (result != null) {
                if (card.Level < result.Level)
                    result = card;
            } else {
                result = card;
            }
        }
        return result;
    }
    
    private void ConnectToFacebook() {
	OpenLoader();
	loc.FacebookPlugin.Login(string.Empty, string.Empty, FacebookPluginResult, false);
    }
    
    private void FacebookPluginResult(string fbId, string fbAuthToken, System.Exception problems) {
	Debug.Log("id: " + fbId);
	// On error the loader closes and an error popup opens; otherwise the returned id and token go
	// on to the friends API login.
	if (problems != null) {
	    Debug.Log("Error al cancelar fb: " + problems);
		CloseLoader();
	    GoToSection ("GenericPopUp", new PopupLockScreen.GenericPopUpData("FacebookError", PopupLockScreen.PopUpType.ONE_BUTTON));
	} else {
	    ModelLocator.instance.FriendsAPI.FacebookLogin(fbId, fbAuthToken, ModelLocator.instance.InitAPI, OnFacebookLoginSuccess, ModelLocator.instance.InvalidateCaches);
	}
	
    }

    private void OnFacebookLoginSuccess(bool existsPreviousUser) {
        Reporting.FacebookConnect(ModelLocator.instance.UserInfo.FacebookId);
        CloseLoader();
        if (existsPreviousUser) {
            GoToSection ("GenericPopUp", new PopupLockScreen.GenericPopUpData("FBUserExist", PopupLockScreen.PopUpType.ONE_BUTTON, PopUpExistingUserCallback));
        } else {
            OpenLoader();
        }
    }
    
    private void PopUpExistingUserCallback() {
	    OpenLoader();
    }
    
    private void GetFriendsOk(List<Bean.ActiveUser> userFriends, List<Bean.ActiveUser> userNotInstalled, Net.SharedObject resultObj) {
	CloseLoader();
    }
    
    private void OpenLoader() {
        ModelLocator.instance.navigationManager.OpenLoader("Loading");
    }
    
    private void CloseLoader() {
        ModelLocator.instance.navigationManager.CloseCurrentLoader();
    }
    
    private void PopUpConnectToFb()
    {
	FbOpportunityData data = new FbOpportunityData("estimulos.openFbConnectRegionMap", "estimulos.clickFbConnectRegionMap");
	data.connectAction = ConnectToFacebook;
	GoToSection("FbOpportunity", data);
    }

    protected override void TextsUpdated ()
    {
	    base.TextsUpdated ();
	    if (_region != null) {
	        _region.RefreshTexts ();
	    }
    }

    /// <summary>
    /// Forwarded to the map screen once it exists; before GoOnState only the base is changed.
    /// </summary>
    public override void SetInteractivity(bool enabled) {
	    base.SetInteractivity(enabled);
	    if (_region != null) {
	        _region.SetInteractivity (enabled);
	    }
    }

    public override void SetVisibility(bool visible) {
	    base.SetVisibility(visible);
	    if (_region != null) {
	        _region.SetVisibility (visible);
	    }
    }

    protected override void GoOffState() {
	// Listeners come off before the map screen is closed.
	RemoveListeners();
	_region.Close ();
	base.GoOffState ();
    }

    public override void Dispose() {
	// Removing a handler that is no longer attached does nothing in C#, so repeating this after
	// GoOffState is harmless.
	RemoveListeners();
	_definition.TryDestroyPrefab();
	_definition = null;
	_region = null;
	base.Dispose ();
    }
    
    private void RemoveListeners() {
	_region.GoToSectionHandlerEvent -= GoToSectionWrapper;
	_region.ClosedHandlerEvent -= Close;
    }

    private void GoToSectionWrapper(SectionEventArgs e) {
	GoToSection(e.LinkName, e.Parameters);
    }
    
    public static bool ExistRegion (string regionId)
    {
	    // True when a map prefab exists for the id under PATH.
	    return Resources.Load (PATH + regionId) != null;
    }
}
