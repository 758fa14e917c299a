/*
 * Shows a single-player match result and steps through its rewards before choosing where to go
 * next. ReadingParameters copies GameOverData into the state. Opening picks the win or lose panel,
 * fills the XP displayer and builds the reward and card tiles. GoOnState starts the XP animation,
 * and when it ends the screen walks the rewardsDisplayers pages with a fade out and a fade in
 * each. After the last page it waits finalDelay and closes, and GoOffState opens a hidden passage,
 * event landing, cinematic, tutorial or map. One timer drives every wait.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using Native;
using DorviLor;
using Commons;

public class GameOverScreen : ScreenFadeable<GameOverScreenState>
{
    private ModelLocator loc { get { return ModelLocator.instance; } }

    public AudioClip victoryMusic;

    public tk2dBaseSprite youLose;
    public tk2dBaseSprite youWon;

    public GameObject titleContainer;

    public GameObject winScreen;
    public GameObject loseScreen;

    public GameOverXPDisplayer xpDisplayer;

    public GameObject rewardTilePrefab;
    public GameObject rewardPos;
    /// <summary>
    /// ReposTiles adds this gap between neighbouring reward tiles, on top of the first tile's
    /// width; cardTileOffsetX does the same for card tiles.
    /// </summary>
    public int rewardTileOffsetX = 20;

    public GameObject cardsPH;
    public int cardTileOffsetX = 20;

    public float rewardsDelay = 3f;
    public float finalDelay = 1f;

    /// <summary>
    /// Reward pages shown one at a time in array order; Opening leaves index 0 visible and scales
    /// the rest to zero until they fade in.
    /// </summary>
    public ScreenTransitionManager[] rewardsDisplayers;

    public Button btnContinue;
    public Button btnNextReward;

    /// <summary>
    /// The number of pages actually walked: the array length, or one less when there are no card
    /// rewards, in which case the last page in the array is never shown.
    /// </summary>
    private int _rewardDisplayerMax;
    private int _currentRewardDisplayerIndex;

    private List<GameObject> _rewards = new List<GameObject>();
    private List<SectionDefinition> _cardsDef = new List<SectionDefinition>();
    /// <summary>
    /// The single timer behind every Wait on this screen; DestroyTimer sets it to null, and after
    /// that Wait does nothing.
    /// </summary>
    private SimpleTimer _timer;

    /// <summary>
    /// Gates the next button: false while a page fades out, and true again once the following page
    /// has faded in.
    /// </summary>
    private bool _canGoNextReward;

    private GameOverData _god;

    public override void Reset()
    {
    }

    protected override void ReadingParameters(object parameters)
    {
        base.ReadingParameters(parameters);
        GameOverData data = parameters as GameOverData;
        _god = data;
        stateData.rewards = data.rewards;
        stateData.won = data.won;
        stateData.showQuit = data.showQuit;
        stateData.SinglePlayerGameData = data.SinglePlayerGameData;
    }

    public override void Initialize()
    {
        base.Initialize();
        _timer = loc.appTimerManager.CreateTimer();
    }

    public override void Dispose()
    {
        xpDisplayer.DestroyTimer();
        DestroyTimer();
        foreach (SectionDefinition def in _cardsDef)
            def.TryDestroyPrefab();
        base.Dispose();
    }

    private void DestroyTimer()
    {
        if (_timer != null)
        {
            _timer.Dispose();
            _timer = null;
        }
    }

    protected override void Opening()
    {
        base.Opening();

        winScreen.SetActive(stateData.won);
        loseScreen.SetActive(!stateData.won);

        if (stateData.won)
        {
            loc.musicPlayer.Stop();
            loc.audioManager.Play(victoryMusic);
        }

        // The sprite name is built from the current language in upper case, for example
        // TxtFailed_EN when the language is en.
        youLose.SetSprite("TxtFailed_" + loc.localizationManager.currentLang.ToUpper());

        // FillInitial creates the displayer's progress bar and timer, so it has to run here,
        // before GoOnState calls DoXPAnimation.
        xpDisplayer.FillInitial(stateData.rewards, loc.appTimerManager);
        CheckRewards(stateData.rewards);

        // Each opening restarts from the first page; the loop starts at 1 so that only page 0
        // stays visible.
        _currentRewardDisplayerIndex = 0;
        for (int i = 1; i < rewardsDisplayers.Length; i++)
        {
            rewardsDisplayers[i].gameObject.transform.localScale = Vector3.zero;
        }
    }

    protected override void GoOnState()
    {
        base.GoOnState();

        _canGoNextReward = true;

        // When the XP count and its level animation finish, TryShowNextRewardDisplayer takes over
        // the page sequence.
        xpDisplayer.DoXPAnimation(TryShowNextRewardDisplayer);
    }

    private void TryShowNextRewardDisplayer()
    {
        // With three pages and card rewards, max is 3: pages 0 and 1 advance and page 2 waits to
        // exit. Without cards max is 2, so the exit wait starts from page 1.
        if (_currentRewardDisplayerIndex + 1 < _rewardDisplayerMax)
        {
            _canGoNextReward = false;
            rewardsDisplayers[_currentRewardDisplayerIndex].PlayFadeOut(ShowNextRewardDisplayer);
        }
        else
            WaitToExit();
    }

    private void ShowNextRewardDisplayer()
    {
        // The pre-increment moves the shared index before the check, and the check is against the
        // full array length, not _rewardDisplayerMax.
        if (++_currentRewardDisplayerIndex < rewardsDisplayers.Length)
            rewardsDisplayers[_currentRewardDisplayerIndex].PlayFadeIn(OnNextDisplayerEntered);
    }

    private void OnNextDisplayerEntered()
    {
        _canGoNextReward = true;

        // A page moves on by itself after rewardsDelay seconds, through the same GoNextReward that
        // a button press uses.
        Wait(GoNextReward, TimeSpan.FromSeconds(rewardsDelay));
    }

    private void WaitToExit()
    {
        // Locks the next button for the final delay; RegisterButtons set its onTapLocked handler
        // to Skip.
        btnNextReward.locked = true;
        Wait(Skip, TimeSpan.FromSeconds(finalDelay));
    }

    private void Wait(Action onEnded, TimeSpan duration)
    {
        if (_timer == null)
            return;
        _timer.onEnded = onEnded;
        _timer.Start(duration);
    }

    /// <summary>
    /// Makes one tile per non-zero reward in the fixed order hard cash, potion, soft cash. A zero
    /// amount or a null potion id adds no tile, and a potion always has amount 1.
    /// </summary>
    private void CheckRewards(GameOverRewards rewards)
    {
        if (rewards.rewardHard != 0)
        {
            Debug.Log("Reward Hard: " + rewards.rewardHard);
            RewardTile rHard = InstanceReward();
            Reward hard = new Reward("HardCash", null, rewards.rewardHard);
            rHard.FillData(hard);
            _rewards.Add(rHard.gameObject);
        }

        if (rewards.rewardPotionId != null)
        {
            Debug.Log("Reward PotionId: " + rewards.rewardPotionId);
            RewardTile rPotion = InstanceReward();
            Reward p = new Reward("Potion", rewards.rewardPotionId, 1);
            rPotion.FillData(p);
            _rewards.Add(rPotion.gameObject);
        }

        if (rewards.rewardSoft != 0)
        {
            Debug.Log("Reward Soft: " + rewards.rewardSoft);
            RewardTile rSoft = InstanceReward();
            Reward soft = new Reward("SoftCash", null, rewards.rewardSoft);
            rSoft.FillData(soft);
            _rewards.Add(rSoft.gameObject);
        }

        _rewardDisplayerMax = rewardsDisplayers.Length;

        if (rewards.rewardCardsMap.Count > 0)
            CreateCards(rewards.rewardCardsMap);
        else
            _rewardDisplayerMax--;

        // Only the currency and potion tiles are laid out here; CreateCards lays out the card
        // tiles in their own container.
        ReposTiles(_rewards, rewardTileOffsetX, rewardPos);
    }

    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {
        base.FillDynamicTextsParameters(target);
        target["fsta"] = stateData.SinglePlayerGameData.Location.Name;
        target["xp"] = xpDisplayer.xpRemaining;
        target["level"] = xpDisplayer.currentLevel;
        target["levelUpRewards"] = xpDisplayer.rewardsText;
        target["xpNeeded"] = stateData.rewards.xpToNext;
    }

    /// <summary>
    /// Refreshes the texts every frame so the xp and level values follow the running XP animation.
    /// </summary>
    void Update()
    {
        ForceUpdateTexts();
    }

    private void CreateCards(Dictionary<string, int> cards)
    {
        List<GameObject> objList = new List<GameObject>();

        foreach (KeyValuePair<string, int> card in cards)
        {
            // Each card becomes its own section under cardsPH and is kept in _cardsDef so that
            // Dispose can destroy its prefab.
            SectionDefinition cardDef = loc.CreateSection(cardsPH, "TilePicCard", "Prefabs/SinglePlayer/SelectUserCards/TilePicCard", cardsPH.layer);
            TilePicCardScreen screen = cardDef.Section as TilePicCardScreen;
            screen.SetInteractivity(false);
            screen.FillReward(loc.Cards.Get(card.Key), card.Value);

            _cardsDef.Add(cardDef);
            objList.Add(screen.gameObject);
        }
        ReposTiles(objList, cardTileOffsetX, cardsPH);
    }

    /// <summary>
    /// Tile 0 stays in place and tile i moves right by i times (first tile width plus offset); the
    /// container then shifts left by half the extra width. Example with width 100, offset 20 and
    /// three stacked tiles: the shifts are 0, 120 and 240, the total width is 340, and the
    /// container moves left by 120. With zero or one tile nothing moves.
    /// </summary>
    private void ReposTiles(List<GameObject> objList, int tileOffsetX, GameObject container)
    {
        if (objList.Count <= 1)
            return;

        Bounds bounds = objList[0].CalculateBounds(false, true);
        float distanceToReposition = bounds.size.x;
        Vector3 sPosition;

        for (int i = 1; i < objList.Count; i++)
        {
            sPosition = objList[i].transform.localPosition;
            sPosition.x += (distanceToReposition + tileOffsetX) * i;
            objList[i].transform.localPosition = sPosition;

            bounds.Encapsulate(objList[i].CalculateBounds(false, true));
        }

        sPosition = container.transform.localPosition;
        sPosition.x -= (bounds.size.x - distanceToReposition) / 2;
        container.transform.localPosition = sPosition;
    }

    private RewardTile InstanceReward()
    {
        // Parented to rewardPos and placed at its position, so every tile starts on the same spot
        // until ReposTiles spreads them out.
        GameObject go = (GameObject)Instantiate(rewardTilePrefab);
        go.transform.parent = rewardPos.transform;
        go.transform.position = rewardPos.transform.position;
        RewardTile rew = go.GetComponent<RewardTile>();
        return rew;
    }

    protected override void RegisterButtons()
    {
        base.RegisterButtons();
        RegisterButton(btnContinue, Skip);
        RegisterButton(btnNextReward, GoNextReward);
        // Skip is also the handler for taps on this button while it is locked.
        btnNextReward.onTapLocked = Skip;
    }

    private void GoNextReward()
    {
        if (!_canGoNextReward)
            return;
        // Nulls the XP displayer's timer, so any later Wait call in the displayer does nothing.
        xpDisplayer.DestroyTimer();
        TryShowNextRewardDisplayer();
    }

    private void Skip()
    {
        // Both timers are released before Close, so no later Wait on this screen or in the
        // displayer starts anything.
        DestroyTimer();
        xpDisplayer.DestroyTimer();
        Close();
    }

    protected override void GoOffState()
    {
		SelectDestination();
        base.GoOffState();
    }

    private void SelectDestination()
    {
        // The order of choice is a hidden passage id first, then a game event, then the post-match
        // cinematic, the tutorial, and last the maps.
        string locationId = stateData.SinglePlayerGameData.HiddenPassageLocationId;
        if (locationId != null)
        {
            SinglePlayerGameData gameData = stateData.SinglePlayerGameData;
            ModelLocator.instance.navigationManager.OpenSection<HiddenPassageScreen>(delegate (HiddenPassageScreen _screen)
            {
                _screen.CurrentSinglePlayerGameData = gameData;
            }, false);
        }
        else if(stateData.SinglePlayerGameData.gameEvent != null)
        {
            stateData.SinglePlayerGameData.GoToEventLandingScreen(stateData.won ? GameResultType.WIN : GameResultType.LOSE);
        }
        else
        {
            // The post-match cinematic is stored on the shared game data object, and that same
            // object reaches the cinematic section through _god.
            stateData.SinglePlayerGameData.cinematicData = stateData.SinglePlayerGameData.Location.GetCinematicsForTime(CinematicTime.POS);
            stateData.SinglePlayerGameData.cinematicTime = CinematicTime.POS;

            if (stateData.SinglePlayerGameData.shouldPlayCinematic && stateData.SinglePlayerGameData.cinematicData != null)
                GoToSection("Cinematic", _god);
            else if (stateData.SinglePlayerGameData.isTutorialBattle)
                GoToSection("Tutorial");
            else
                BackToMap();
        }
    }

    protected override GameOverScreenState GetNewStateData()
    {
        return new GameOverScreenState();
    }

    protected void BackToMap()
    {
		bool goToRegion = false;
		// Goes to the world map only after a win in which this location is newly won and one of
		// the newly unlocked locations lies in another region. The first such region is stored on
		// contentTester; in every other case the region map opens.
		List<string> newLocationsWon = loc.contentTester.GetNewWonLocations();
		GameResultType lastResult = loc.contentTester.lastResult;
		var location = stateData.SinglePlayerGameData.Location;
		Region oldRegion = location.GetRegion();
		string oldRegionId = oldRegion.Id;
		
		if (newLocationsWon.Count > 0
			&& lastResult == GameResultType.WIN
			&& newLocationsWon.Contains(stateData.SinglePlayerGameData.locationId))					
		{
			List<string> unlockedLocations = loc.contentTester.GetNewUnlockedLocations();

			foreach (string locat in unlockedLocations)
			{
				if (loc.Locations.Get(locat).GetRegion().Id != oldRegionId)
				{
					goToRegion = true;
					loc.contentTester.unlockedRegionId = loc.Locations.Get(locat).GetRegion().Id;
					break;
				}
			}
		}
        if (goToRegion)
            GoToSection("WorldMap", stateData.SinglePlayerGameData);
        else
            BackToRegionmap();
    }

    protected void BackToRegionmap()
    {
        GoToSection("RegionMap", _god);
    }

    public class GameOverData
    {
        public GameOverRewards rewards;
        public bool won;
        public bool showQuit;
        public Action OnCloseScreen;
        public SinglePlayerGameData SinglePlayerGameData;
    }

}

public class GameOverScreenState
{
    public GameOverRewards rewards;
    public bool won;
    public bool showQuit;
    public SinglePlayerGameData SinglePlayerGameData;
}
