/*
 * Shows one region's location map, moves an avatar along its path and launches a location's game
 * flow on click. Initialize reads newly won and unlocked locations from the content tester, and
 * Opening uses them to set each location graphic's state and where the avatar starts. When
 * anything changed, interactivity stays off while timed waits spawn the avatar and send it to the
 * newest unlocked location, optionally followed by the fusion tutorial. Clicking a location walks
 * the avatar there; clicking the one it already stands at checks energy and card limits, then
 * opens the wave popup whose callback starts a cinematic or the game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DorviLor;

public class RegionMapScreen : ScreenWithBottomBar<RegionMapScreenState> {

    public RegionMapPath path;
    public PathAvatar avatar;
    protected DorviLor.Button[] buttons;
    /// <summary>
    /// Key used to look up this region's locations, the user's region record and the
    /// unlocked-location fallback in GoNewLoc.
    /// </summary>
    public string regionId = "region1";
    public GameObject firstTimePopUp;
    public GameObject firstTimeAnimationObj;
    
    private const string METRIC_CLICK_NEW_LOCATION = "regionMap.clickLastLocationUnlocked";
    private const string METRIC_CLICK_OLD_LOCATION = "regionMap.clickLocationAlreadyUnlocked";
    
    /// <summary>
    /// Filled in Initialize and emptied after a lost game; their entries decide which graphics get
    /// winning or unlocking states.
    /// </summary>
    private List<string> _newUnlockedLocations;
    private List<string> _newWonLocations;
    /// <summary>
    /// Static, so it outlives this screen: unlocked locations are added on each Initialize with
    /// pending animations and removed when first started, letting StartLocation tell whether a
    /// click is on a newly unlocked location.
    /// </summary>
    private static List<string> _newLocations = new List<string>();

    public List<Location> allLocations;
    protected bool animationsPending = false;
    /// <summary>
    /// Read from the user's record for regionId; Opening shows the first-time popup only while it
    /// is false.
    /// </summary>
    public bool wasOpenedBefore {
	get {
	    return loc.UserInfo.GetRegionById(regionId).WasOpenedBefore;
	}
    }

    public override void Reset() {}

    protected override void ReadingParameters(object parameters)
    {
        base.ReadingParameters(parameters);
        // The as cast leaves battleData null when the parameters are not SinglePlayerGameData, and
        // SetAvatarInPosition then falls back to the location lists.
        stateData.battleData = parameters as SinglePlayerGameData;
    }

    protected override RegionMapScreenState GetNewStateData ()
    {
        return new RegionMapScreenState ();
    }

    public void RefreshTexts() {
        ForceUpdateTexts();
    }

    /// <summary>
    /// Seconds Opening waits before moveAvatarToNew; with the further 1.25 s wait there, GoNewLoc
    /// runs about 4.75 s after the map opens.
    /// </summary>
    protected float AnimatingAvatarSpawnTime = 3.5f;

    public override void Initialize() {
        allLocations = loc.Regions.Get(regionId).GetLocations();
        path.Contruct();
        base.Initialize();

        _newWonLocations = loc.contentTester.GetNewWonLocations();
        _newUnlockedLocations = loc.contentTester.GetNewUnlockedLocations();
        loc.contentTester.Clear();

        // After a loss nothing counts as newly won or unlocked, so no animations play and the
        // avatar starts idle.
        if (loc.contentTester.lastResult == GameResultType.LOSE) {
            _newWonLocations.Clear();
            _newUnlockedLocations.Clear();
        }

        // True when at least one location was won or unlocked; it drives graphics, avatar
        // placement and interactivity for the whole opening.
        animationsPending = _newWonLocations.Count != 0 || _newUnlockedLocations.Count != 0;
        // Only unlocked locations are remembered as new; locations that were merely won are not.
        if (animationsPending && _newUnlockedLocations.Count > 0) _newLocations.AddRange(_newUnlockedLocations);
    }
    

    protected override void BackClicked()
    {
        bottomHUD.GoWorldMapFromOutside();
    }

    protected override void RegisterButtons() {
	base.RegisterButtons();

	// Every Button under the path is scanned, but only those that also carry a PathLocation get a
	// handler, each bound through its own LocationButton so the handler knows its location.
	buttons = path.GetComponentsInChildren<DorviLor.Button>();
	
	foreach (DorviLor.Button button in buttons) {
	    PathLocation location = button.GetComponent<PathLocation>();
	    if (location != null) {
		var theButton = new LocationButton(location, this);
		RegisterButton(button, theButton.DoClick);
	    }
	}

    bottomHUD.btnMap.locked = true;
    }

    /// <summary>
    /// Binds one PathLocation to this screen, so a parameterless DoClick can be registered per
    /// button and forward to DoClickLocation.
    /// </summary>
    private class LocationButton {
	private PathLocation location;
	private RegionMapScreen regionmap;

	public LocationButton(PathLocation location, RegionMapScreen regionmap) {
	    this.location = location;
	    this.regionmap = regionmap;
	}

	public void DoClick() {
	    regionmap.DoClickLocation(location);
	}
    }

    /// <summary>
    /// Static, so the rate-us popup is scheduled at most once across all region map instances.
    /// </summary>
    private static bool RateUsShowed = false;

    protected override void Opening() {
	base.Opening();
	
    // A first visit shows the popup and tells the service, which calls
    // RegionOpenedJustNowCallback; later visits send the tutorial event instead.
    if (!wasOpenedBefore) {
        firstTimePopUp.SetActive(true);
        loc.FirstTimeRegionOpenedService.RegionOpenedJustNow(regionId, RegionOpenedJustNowCallback);
    } else {
	    loc.tutorialManager.ListenEvent("enterToRegionMap");
	}
	
	bottomHUD.ClearRed();
	// Both steps read animationsPending and the location lists already computed in Initialize.
	SetUpLocationGraphics();
	SetAvatarInPosition();

	// With pending animations the avatar's particles are cleared, it is marked animating, its
	// sprite is hidden and moveAvatarToNew is scheduled; otherwise it just idles where it was
	// placed.
	if (animationsPending) {
	    Debug.Log ("something changed");
	    avatar.ClearParticles();
	    avatar.animating = true;
        Waiter.Instance.Wait(AnimatingAvatarSpawnTime, gameObject, moveAvatarToNew);
	    avatar.sprite.renderer.enabled = false;
	} else {
	    avatar.GoIdle();
	}

    loc.topHUD.SetActive(true);
    loc.topHUD.topBarComponent.ApplyProperties();
    }

    private void RegionOpenedJustNowCallback() {
        if (firstTimeAnimationObj != null) {
	        firstTimeAnimationObj.animation.Play("PopUpFirstTimeOut");
        }
        
        // Rate-us needs more than two unlocked regions (three or more), a finished main tutorial,
        // no pending fusion tutorial and no earlier showing; it then opens after 3 seconds.
        if (loc.UserInfo.UnlockedRegionsWithoutEvents.Count > 2 &&
            loc.UserInfo.HasCompletedMainTutorial() &&
            !TutorialIds.ShouldShowFusionTutorial() &&
            !RateUsShowed) {
            RateUsShowed = true;
            loc.timersManager.Wait(TimeSpan.FromSeconds(3), ShowRateUsPopup);
        }
    }

    private void ShowRateUsPopup() {
        GoToSection("PopupRateUs");
    }

    protected override void GoOnState() {
	    base.GoOnState();
        // Buttons stay disabled while animations are pending; GoNewLoc or StartFusionTutorial
        // turns them back on.
        SetInteractivity(!animationsPending);
        loc.tutorialManager.UpdateScreenZ(topHUD);
    }
    
    /// <summary>
    /// Plays the avatar's in animation, then waits 1.25 seconds before sending it to the new
    /// location.
    /// </summary>
    protected void moveAvatarToNew() {
	avatar.DoIn();
    Waiter.Instance.Wait(1.25f, gameObject, GoNewLoc);
    }
    
    private void GoNewLoc() {
        // When the fusion tutorial is due, interactivity stays off until the avatar's travel ends
        // and StartFusionTutorial enables it.
        bool shouldStartFusionTutorial = TutorialIds.ShouldShowFusionTutorial();
        SetInteractivity(!shouldStartFusionTutorial);
        // Targets the last entry of the newly unlocked list, or, when only wins happened, the last
        // of the region's unlocked locations; e.g. a new list [loc3, loc4] sends the avatar to
        // loc4.
        List<string> list = _newUnlockedLocations.Count > 0 ? _newUnlockedLocations : loc.contentTester.GetUnlockedLocationsIn(regionId);
        if (list != null && list.Count > 0) {
            // Here DoClickLocation moves the avatar rather than starting the location, unless it
            // already stands at that location with no animation running.
            DoClickLocation(path.GetPathLocationById(list[list.Count - 1]));
            if (shouldStartFusionTutorial) {
                avatar.onTravelEnded = StartFusionTutorial;
            }
        }
    }
    
    private void StartFusionTutorial() {
        SetInteractivity(true);
        loc.tutorialManager.Start("fusion");
        loc.tutorialManager.UpdateScreenZ(topHUD);
    }
    
    protected void SetUpLocationGraphics() {
	// The true argument includes inactive children; every graphic is activated in the second loop,
	// after its state is set.
	LocationStateGraphic[] graphics = transform.GetComponentsInChildren<LocationStateGraphic> (true);
	
	foreach (LocationStateGraphic graphic in graphics) {
	    // Pending states take precedence, won over unlocked when a location is in both lists; only
	    // graphics still NOTSET are derived from the model.
	    if(animationsPending) {
		if(_newWonLocations.Contains(graphic.locationId))
		    graphic.state = LocationGraphicState.WINNING;
		else if(_newUnlockedLocations.Contains(graphic.locationId))
		    graphic.state = LocationGraphicState.UNLOCKING;
	    }

	    if (graphic.state == LocationGraphicState.NOTSET) {
		Location locationInModel = null;
		// Locations missing from the model are shown locked.
		if (loc.Locations.TryGet(graphic.locationId, out locationInModel)) {
		    if (locationInModel.isWon) {
			graphic.state = LocationGraphicState.WON;
		    } else if (locationInModel.isUnlocked) {
			graphic.state = LocationGraphicState.UNLOCKED;
		    } else {
			graphic.state = LocationGraphicState.LOCKED;
		    }
		} else {
		    graphic.state = LocationGraphicState.LOCKED;
		}
	    }
	}
	
	foreach (LocationStateGraphic graphic in graphics) {
	    graphic.gameObject.SetActive(true);
	}

    }
    
    protected void SetAvatarInPosition() {
	// Priority: the battle data's location when present, else the last location in allLocations
	// order that is unlocked (or won, with animations pending); the content tester's last id only
	// remains when nothing matches. Example: [A won, B unlocked, C locked] with nothing pending
	// puts the avatar at B; with animations pending it starts at A and GoNewLoc moves it on.
	string location = loc.contentTester.GetLastLocationId();

	if (stateData.battleData != null) {
	    location = stateData.battleData.locationId;
	}else{
        if (!animationsPending) {
            for (int i = 0; i < allLocations.Count; i++) {
                if (allLocations[i].isUnlocked)
                    location = allLocations[i].Id;
            }
        } else {
                for (int i = 0; i < allLocations.Count; i++) {
                    if (allLocations[i].isWon)
                    location = allLocations[i].Id;
            }
        }
    }
        
	// An empty or null id falls back to the path's current location.
	if ((location == string.Empty) || (location == null)) {
	    avatar.SetPosition(path.GetCurrentLocationPosition(), path.getCurrentLocation());
	} else {
        avatar.SetPosition(path.GetLocationPosition(location), path.GetPathLocationById(location));
	}
    }
    
    public void DoClickLocation(PathLocation location) {
	    if (location == null) 
	        return;
	
        Location locationData = loc.Locations.Get(location.LocID);
	    Debug.Log(locationData.ToString());
	    // Locked locations only show the popup; the avatar does not move.
	    if(!location.CanGoThere) {
	        ShowLockedPopup();
	        return;
	    }

	    // A click launches the location only when the avatar is idle with this location as its
	    // objective; otherwise it just sends the avatar there. With too little energy the
	    // buy-energy popup opens with the location's required amount.
	    if(!avatar.animating && avatar.objective == location) {
            if (!loc.UserInfo.CanConsumeEnergy(locationData.EnergyToConsume)) {
                PopUpBuyEnergyScreenData popUpBuyEnergyScreenData = new PopUpBuyEnergyScreenData();
                popUpBuyEnergyScreenData.isLocation = true;
                popUpBuyEnergyScreenData.requiredEnergy = locationData.EnergyToConsume;
                GoToSection("PopupBuyEnergy", popUpBuyEnergyScreenData);
            } else {
                StartLocation(location.LocID);
            }
	    }else{
		avatar.GoTo(location);
	    }
    }

    private void StartLocation(string locationId) {
        loc.tutorialManager.ListenEvent("locationClicked");
        // This check returns before the metric, so an over-limit click neither reports nor clears
        // the location's new mark.
        if (loc.UserInfo.IsOutCardsLimit) {
            GoToSection("CardsCapPopUp");
            return;
        }
        // The first start of a location listed in _newLocations reports the new-location metric
        // and removes it, so later starts report the old-location metric.
        var isNewLocation = _newLocations.Contains(locationId);
        loc.MetricEvent(isNewLocation ? METRIC_CLICK_NEW_LOCATION : METRIC_CLICK_OLD_LOCATION,
            "locId", locationId);
        if (isNewLocation) _newLocations.Remove(locationId);
        SinglePlayerGameData data = new SinglePlayerGameData (locationId, null, null);

        PopUpLocationWaveScreenData popUpLocationData = new PopUpLocationWaveScreenData ();
        popUpLocationData.wavesData = data;
        // The wave popup is given this game data and StartGame as its callback.
        popUpLocationData.callback = StartGame;
        
        GoToSection("PopupLocationWave", popUpLocationData);
    }
    
    private void StartGame(SinglePlayerGameData singlePlayerGameData) {
        Location locationData = loc.Locations.Get(singlePlayerGameData.locationId);
        Reporting.StageStart(locationData);
        		
	    // The pre-battle cinematic plays only for a location the user has not won and only if it
	    // has pre cinematics; otherwise the game starts directly.
	    singlePlayerGameData.shouldPlayCinematic = !loc.UserInfo.WonLocations.Contains (locationData);
        singlePlayerGameData.cinematicData = locationData.GetCinematicsForTime(CinematicTime.PRE);
        singlePlayerGameData.cinematicTime = CinematicTime.PRE;
	    if (singlePlayerGameData.shouldPlayCinematic && singlePlayerGameData.cinematicData != null) {
            GoToSection("Cinematic", singlePlayerGameData);
	    } else {
            GoToSection("ingame", singlePlayerGameData);
	    }
    }
    
    private void ShowLockedPopup() {
        GoToSection ("GenericPopUp", new PopupLockScreen.GenericPopUpData("LocationLocked", PopupLockScreen.PopUpType.ONE_BUTTON_IMAGE));
    }

}
