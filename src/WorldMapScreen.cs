/*
 * On opening, the world map screen shows the top and bottom bars, reports the unlocked regions and
 * may swap the locked banner for a coming-soon one. On entering its state it can show an event
 * notice, redirect to the FbInvalidLogin section and hook the tutorial. Region buttons route
 * through GoToRegion, which opens a region map only for an unlocked region and otherwise a locked
 * popup. Buttons five to ten can be switched by a localization text to a coming-soon or locked
 * popup instead.
 */
using System.Collections;
using System.Collections.Generic;
using Bean;
using Commons;
using UnityEngine;

public class WorldMapScreen : ScreenWithBottomBar<WorldMapScreenState> {

	private const string METRIC_BTN_LEADERBOAR = "map.clickBtnLeaderboard";
	private const string METRIC_BTN_FACEBOOK = "map.clickBtnFBConnect";
    public const string METRIC_UNLOCK_REGION = "map.lastRegionUnlocked";


	/// <summary>
	/// With this value 5, CheckComingSoon inspects the unlocked region at index 4 and
	/// RegionComingSoon compares the unlocked count with 4.
	/// </summary>
	private const int _totalRegions = 5;

	public RegionState[] regionsState;
	public DorviLor.Button btnRegion1;
	public DorviLor.Button btnRegion2;
	public DorviLor.Button btnRegion3;
	public DorviLor.Button btnRegion4;
	public DorviLor.Button btnRegion5;
	public DorviLor.Button btnRegion6;
	public DorviLor.Button btnRegion7;
	public DorviLor.Button btnRegion8;
	public DorviLor.Button btnRegion9;
	public DorviLor.Button btnRegion10;
	/// <summary>
	/// Scene objects swapped by CheckComingSoon: it hides the locked banner and shows the
	/// coming-soon one.
	/// </summary>
	public GameObject hardCodeRegionLocked;
	public GameObject hardCodeComingSoon;	
    public GameObject noticeContainer;
	

	public override void Reset() { }

	protected override WorldMapScreenState GetNewStateData() {
		return new WorldMapScreenState();
	}

	protected override void Opening() {
		base.Opening();
        ModelLocator.ShowInterval("worldMap opening");
		loc.ShowTopAndBottomBar(this);
		loc.bottomHUD.InsideWorldMap();
		loc.contentTester.ClearLastLocation();
		
		Reporting.WorldList(loc.UserInfo.UnlockedRegions);

		CheckComingSoon();
        ModelLocator.ShowInterval("worldMap opening end");
	}
	
	/// <summary>
	/// Started as a coroutine from GoOnState, but it finishes in its first step. The notice section
	/// is created only while some game event is active, and the player's choice returns through
	/// EventSelectedCallback.
	/// </summary>
	private IEnumerator ShowNoticeScreen() {
		if (GameEvent.HasActiveEvents()) {
            InGameNoticeScreenData d = new InGameNoticeScreenData();
            d.callback = EventSelectedCallback;
            d.WorldMapScreen = this;
            ModelLocator.instance.CreateSection(noticeContainer, "InGameNoticeScreen", "Prefabs/Events/InGameNoticeScreen/InGameNoticeScreen", d);
		}
		yield break;
	}

    /// <summary>
    /// A finished event opens its leaderboard screen and any other event its landing screen. Each
    /// screen receives the event through the lambda given to OpenSection.
    /// </summary>
    private void EventSelectedCallback(GameEvent gameEvent) {
        if (gameEvent.IsFinished) {
            ModelLocator.instance.navigationManager.OpenSection<Event2LeaderboardScreen>(
                    (_screen) => {
                        _screen.GameEvent = gameEvent;
                    }, false);
        }
        else {
            ModelLocator.instance.navigationManager.OpenSection<Event2LandingScreen>(
                    (eventLandingScreen) => {
                        eventLandingScreen.gameEvent = gameEvent;
                    },true);
        }
    }

	private void StartGame(SinglePlayerGameData battleData) {
		GoToSection("ingame", battleData);
	}

	protected override void FillDynamicTextsParameters(Dictionary<string, object> target) {
		base.FillDynamicTextsParameters(target);
		// Exposes the new battle-log count to localized texts as the battlesLog parameter.
		target["battlesLog"] = loc.UserInfo.NewBattleLogsCount;
	}

	private void CheckComingSoon() {
		// Example: with 6 unlocked regions, the one at index 4 (fifth in list order) decides, and
		// the banners swap only if it was finished. With fewer than 5, the banners keep their
		// scene state.
		if (loc.UserInfo.UnlockedRegions.Count >= _totalRegions) {
			Region worldRegion = loc.UserInfo.UnlockedRegions[_totalRegions - 1];
			if (worldRegion.WasFinish()) {
				hardCodeRegionLocked.SetActive(false);
				hardCodeComingSoon.SetActive(true);
			}
		}
	}
	
	private void FakePush() {
		OpenChallengeFromPush("IKYSWNIIIDNNAHMUIOGR", null);
	}

	private void OpenChallengeFromPush(string param, List<string> listParam) {
		OpenLoader();
		
		// The id is stored in the state before the request; the loader opened above is closed in
		// ChallengesLoaded.
		stateData.challengeFromPushId = param;

		loc.ChallengeAPI.GetChallenges(ChallengesLoaded);
	}

	private void ChallengesLoaded(List<MiniChallengeMessage> challenges) {
		CloseLoader();
	}
	
	public void GoNewRegion(){
        // The pending id is cleared before the existence check, so it is consumed even when no
        // region map exists for it.
        string regionId = loc.contentTester.unlockedRegionId;
        loc.contentTester.unlockedRegionId = null;
        if (RegionMapWrapper.ExistRegion(regionId)) {
            GoToSection("RegionMap", loc.Regions.Get(regionId));
        }
    }

	#region buttons

	/// <summary>
	/// Regions one to four always go straight to GoToRegion. Regions five to ten pass through
	/// RegisterPossibleBlockedRegion, which may bind RegionComingSoon instead.
	/// </summary>
	protected override void RegisterButtons() {
		base.RegisterButtons();
		RegisterButton(btnRegion1, GoReg1);
		RegisterButton(btnRegion2, GoReg2);
		RegisterButton(btnRegion3, GoReg3);
		RegisterButton(btnRegion4, GoReg4);
		RegisterPossibleBlockedRegion(btnRegion5, GoReg5, 5);
		RegisterPossibleBlockedRegion(btnRegion6, GoReg6, 6);
		RegisterPossibleBlockedRegion(btnRegion7, GoReg7, 7);
		RegisterPossibleBlockedRegion(btnRegion8, GoReg8, 8);
		RegisterPossibleBlockedRegion(btnRegion9, GoReg9, 9);
		RegisterPossibleBlockedRegion(btnRegion10, GoReg10, 10);
	}

	private void RegisterPossibleBlockedRegion(DorviLor.Button button, System.Action goAction, int id) {
		// Example: id 7 reads key WorldMap.r7locked. A text such as " TRUE " counts as blocked
		// after trimming and lower-casing, while a missing text or any other value keeps the
		// normal handler.
		string regionBlockedKey = "WorldMap.r" + id + "locked"; 
		string isBlockedStr = loc.localizationManager.GetText(regionBlockedKey);
		bool isBlocked = isBlockedStr != null && isBlockedStr.Trim().ToLower().Equals("true");
		// The handler is chosen once, at registration; changing the text later does not rebind the
		// button.
		if (isBlocked) {
			RegisterButton(button, RegionComingSoon);
		} else {
			RegisterButton(button, goAction);
		}
	}

	private void GoRanking() {
		loc.MetricEvent(METRIC_BTN_LEADERBOAR);
		GoToSection("Ranking");
	}
	
	private void GoToRandomOpponent() {
		GoToSection("RandomOpponent");
	}
	
	private void GoToBattlesLog() {
		GoToSection("BattlesLog");
	}
	#endregion

	protected override void GoOnState() {
		base.GoOnState();
		// The notice coroutine starts before the login and tutorial checks. Clearing onTapLocked
		// drops any locked-tap handler on the map button.
		StartCoroutine(ShowNoticeScreen());
        bottomHUD.btnMap.onTapLocked = null;
		if (loc.isCleanedFBUser) {
			GoToSection("FbInvalidLogin");
			// The flag is reset after navigating, so this redirect happens only once per cleaned
			// login.
			loc.isCleanedFBUser = false;
		}
		if (ModelLocator.instance.tutorialManager.isDoingTutorial) {
			ShowTutorial();
		}
	}
	
	private void GoToRegion(int index) {
		// The lookup id is "region" plus the button number, e.g. button 3 gives region3. A missing
		// region or one not in the unlocked list shows the locked popup.
		Region reg = loc.Regions.Get("region" + index);
		if (IsActiveRegion(reg)) {
			Reporting.RegionClicked(reg);
			loc.tutorialManager.ListenEvent("regionClicked");
			GoToSection("RegionMap", reg);
		} else {
			OpenBlockedRegion();
		}
	}

	private bool IsActiveRegion(Region reg) {
		return (reg != null && loc.UserInfo.UnlockedRegions.Contains(reg));
	}

	private void GoReg1() { GoToRegion(1); }
	private void GoReg2() { GoToRegion(2); }
	private void GoReg3() { GoToRegion(3); }
	private void GoReg4() { GoToRegion(4); }
	private void GoReg5() { GoToRegion(5); }
	private void GoReg6() { GoToRegion(6); }
	private void GoReg7() { GoToRegion(7); }
	private void GoReg8() { GoToRegion(8); }
	private void GoReg9() { GoToRegion(9); }
	private void GoReg10() { GoToRegion(10); }
	private void RegionComingSoon() {
		// Example: with 3 unlocked regions (fewer than 4) the locked popup opens; with 4 or more,
		// the coming-soon popup opens.
		if (loc.UserInfo.UnlockedRegions.Count < _totalRegions - 1) {
			OpenBlockedRegion();
		} else {
				OpenComingSoonRegion();
		}
	}

	protected override void BackClicked() {
			// ClearRed runs on the bottom HUD before the main landing screen opens.
			loc.bottomHUD.ClearRed();
			ModelLocator.instance.navigationManager.OpenSection<MainLandingScreen>();
	}

	private void OpenLoader() {
		loc.navigationManager.OpenLoader("Loading");
	}

	private void CloseLoader() {
		loc.navigationManager.CloseCurrentLoader();
	}
	
	/// <summary>
	/// The coming-soon and locked popups share the one-button GenericPopUp section and differ only
	/// in the text key.
	/// </summary>
	private void OpenComingSoonRegion() {
		var data = new PopupLockScreen.GenericPopUpData("RegionComing", PopupLockScreen.PopUpType.ONE_BUTTON);
		GoToSection("GenericPopUp", data);
	}
	
	private void OpenBlockedRegion() {
		var data = new PopupLockScreen.GenericPopUpData("RegionLocked", PopupLockScreen.PopUpType.ONE_BUTTON);
		GoToSection("GenericPopUp", data);
		Debug.Log("UnlockedRegions=" + loc.UserInfo.UnlockedRegions.Count);
	}
	
	/// <summary>
	/// Adjusts the tutorial's screen depth against the top HUD, then raises the enterToWorldMap
	/// tutorial event.
	/// </summary>
	private void ShowTutorial() {
		var model = ModelLocator.instance;
		
		model.tutorialManager.UpdateScreenZ(model.topHUD);
		model.tutorialManager.ListenEvent("enterToWorldMap");
	}
}
