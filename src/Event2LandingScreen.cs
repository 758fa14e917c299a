using System.Collections.Generic;
using UnityEngine;
using RalvoNo;

/// <summary>
/// Landing page for an event: countdown, player rank, difficulty buttons, and a deferred popup for
/// rewards carried back from a battle.
/// </summary>
public sealed class Event2LandingScreen : Section
{
    /// <summary>
    /// Texts refresh every 56 frames, so the countdown ticks roughly once a second at about 56-60
    /// fps; at 30 fps it would refresh about every two seconds.
    /// </summary>
    private const int ALMOST_A_SECOND = 56;

    private AssetBundleComponent titleBackAssetBundle;
    private AssetBundleComponent backAssetBundle;

    private LabelComponent timeLeftLabel;
    private ButtonComponent eventInfoButton;
    private ButtonComponent rankingButton;
    public Button easyCollider;
    public Button hardCollider;
    public Button normalCollider;

    private EventProgressBarComponent eventProgressBarComponent;
    private LabelComponent rankingInfoText1;
    private LabelComponent rankingInfoText2;
	
	public GameEvent gameEvent;

	/// <summary>
	/// Filled by the caller before opening; emptied once handed to the rewards popup, so the popup
	/// shows only once per battle.
	/// </summary>
	public readonly List<Reward> BattleRewards = new List<Reward>();
	public readonly List<EventCheckpoint> BattleEventCheckpoints = new List<EventCheckpoint>();
	public int BattleWonCheckpoints = 0;
	
	private int updateLoop;

	protected override void SaveObjectsReferences()
	{
		titleBackAssetBundle = Find<AssetBundleComponent>("Header/titleBackAssetBundle", gameObject);
		backAssetBundle = Find<AssetBundleComponent>("backAssetBundle", gameObject);

		timeLeftLabel = Find<LabelComponent>("Header/timeLeftLabel", gameObject);
		eventInfoButton = Find<ButtonComponent>("Header/eventInfoButton", gameObject);
        rankingButton = Find<ButtonComponent>("Header/rankingButton", gameObject);

        eventProgressBarComponent = Find<EventProgressBarComponent>("Footer/eventProgressBarComponent", gameObject);

        rankingInfoText1 = Find<LabelComponent>("Header/rankingInfoText1", gameObject);
        rankingInfoText2 = Find<LabelComponent>("Header/rankingInfoText2", gameObject);
	}

	protected override void RegisterButtons()
	{
		RegisterButton(eventInfoButton.Button, () => { 
			ModelLocator.instance.navigationManager.OpenSection<Event2InfoScreen>(delegate(Event2InfoScreen event2InfoScreen)
			{
                event2InfoScreen.GameEvent = gameEvent;
			});
		});

        RegisterButton(rankingButton.Button, () =>
        {
            ModelLocator.instance.navigationManager.OpenSection<Event2LeaderboardScreen>(delegate(Event2LeaderboardScreen event2LeaderboardScreen)
            {
                event2LeaderboardScreen.GameEvent = gameEvent;
            }, false);
        });
		
		RegisterButton(easyCollider, () => {
            OpenSection<EnterEventChamberScreen>(delegate(EnterEventChamberScreen screen)
			{
				screen.GameEvent = gameEvent;
				screen.GameEventDifficulty = GameEventDifficulty.NOVICE;
			});
		});
		
		RegisterButton(hardCollider, () => {
            OpenSection<EnterEventChamberScreen>(delegate(EnterEventChamberScreen screen)
			{
				screen.GameEvent = gameEvent;
				screen.GameEventDifficulty = GameEventDifficulty.HARD;
			});
		});
		
		RegisterButton(normalCollider, () => {
            OpenSection<EnterEventChamberScreen>(delegate(EnterEventChamberScreen screen)
			{
				screen.GameEvent = gameEvent;
				screen.GameEventDifficulty = GameEventDifficulty.MEDIUM;
			});
		});

	    eventProgressBarComponent.RegisterButtons(RegisterButton);
	}

    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {
        var userInfo = ModelLocator.instance.UserInfo;
        var eventId = gameEvent.Id;
        var rank = userInfo.GetRank(eventId);
        var targetEp = userInfo.GetEventPointsToNextRankPosition(eventId);

	    target["dungeonName"] = gameEvent.Name;
	    target["time"] = gameEvent.TimeLeftForEndEventString;
	    target["rank"] = rank == null ? "--" : "" + rank;
	    target["eventPoints"] = userInfo.GetEventPoints(eventId);

	    // The "points to next position" lines make no sense without a rank, without a target, or
	    // for rank 1, which has no position above it.
	    bool hideRankingInfo = (targetEp == null || rank == null || rank == 1);
	    rankingInfoText1.gameObject.SetActive(!hideRankingInfo);
	    rankingInfoText2.gameObject.SetActive(!hideRankingInfo);
        if (!hideRankingInfo)
        {
            target["targetEp"] = "" + targetEp;
            // Position to overtake, for example rank 5 gives "4".
            target["targetPosition"] = "" + (rank - 1);
        }
    }

    public void Update()
	{
        base.Update();

        // Checked before incrementing, so the counter runs 0..56 and the refresh fires every 57th
        // call after the first cycle.
        if (updateLoop == ALMOST_A_SECOND) {
            updateLoop = 0;
            ForceUpdateTexts();
        }
        updateLoop++;
	}

    protected override void OnBtnBackClicked()
    {
        ModelLocator.instance.navigationManager.OpenSection<MainLandingScreen>();
    }

	protected override void Opening()
	{
		ModelLocator.instance.ShowTopAndBottomBar(this);
		ModelLocator.instance.bottomHUD.ClearRed();

        var eventId = gameEvent.Id;
        eventProgressBarComponent.EventId = eventId;
        titleBackAssetBundle.SetAssetBundleImage("Events/"+eventId, "EventTopBar_" + eventId, "EventTopBar_" + eventId +"_a");
		backAssetBundle.SetAssetBundleImage("Events/"+eventId, "EventLanding_"+ eventId, "EventLanding_"+ eventId +"_a");

		// The popup is delayed half a second so it opens after this screen has finished opening.
		if (BattleRewards.Count > 0 || BattleEventCheckpoints.Count > 0 || BattleWonCheckpoints > 0)
		{
			MonoBehaviourUtils.ExecuteDelayedAction(ShowPostBattlePopup, 0.5f);
		}
	}

	private void ShowPostBattlePopup()
	{
	    // Data is copied into the popup and then cleared here, so reopening this screen does not
	    // show the same rewards again.
	    OpenSection<Event2BattleRewardsScreen>(delegate(Event2BattleRewardsScreen _screen) {
	        _screen.Rewards.AddRange(BattleRewards);
	        _screen.EventCheckpoints.AddRange(BattleEventCheckpoints);
	        _screen.BattleWonCheckpoints = BattleWonCheckpoints;

	        BattleRewards.Clear();
	        BattleEventCheckpoints.Clear();
	        BattleWonCheckpoints = 0;
	    });
	}

	public override void SetInteractivity(bool enabled)
	{
		// While battle rewards are pending, the screen and both HUD bars stay non-interactive
		// whatever the caller asks. BattleWonCheckpoints alone does not trigger this.
		if (BattleRewards.Count > 0 || BattleEventCheckpoints.Count > 0)
		{
			enabled = false;
		}

		base.SetInteractivity(enabled);
		ModelLocator.instance.topHUD.SetInteractivity(enabled);
		ModelLocator.instance.bottomHUD.SetInteractivity(enabled);
	}
}
