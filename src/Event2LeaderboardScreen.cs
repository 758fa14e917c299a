/*
 * Shows an event's leaderboard with two tabs: top players, and rewards per rank range.
 * LoadAsyncAssets fetches the leaderboard into _result, which ShowRanking reads. Opening caches
 * UserInfo, which every rank lookup here needs, and GoOnState then opens the top players tab. Each
 * tab click locks its own button, toggles the player's rank row, and replaces the single live
 * scroll panel, disposing the previous one first. The caller must set GameEvent.
 */
using System;
using System.Collections.Generic;
using RalvoNo;
using IxvoDex.Commons;
using IxvoDex.Model;
using UnityEngine;

public class Event2LeaderboardScreen : Section
{
    public BoxCollider TilesColliderLeaderboard;
    public BoxCollider TilesColliderRewards;
    public ScrollBar ScrollBarLeaderboard;
    public ScrollBar ScrollBarRewards;
    private ButtonComponent _btnRewards;
    private ButtonComponent _btnTopPlayers;
    private LabelComponent _labelUserName;
    private LabelComponent _labelUserNextPosition;
    private LabelComponent _labelUserPoints;
    private LabelComponent _labelUserPosition;
    private LitLeaderboardResult _result;
    private ScrollablePanel _scroll;
    public GameEvent GameEvent;
    private UserInfo _userInfo;
    private GameObject _rankTile;

    private bool IsPlayerInRanking
    {
        get
        {
            var rank = _userInfo.GetRank(GameEvent.Id);
            return rank.HasValue && rank.Value > 0;
        }
    }

    public override void LoadAsyncAssets(Action onEnded)
    {
        // onEnded is invoked only from the service callback, after _result is set, so anything
        // waiting on it can read the top list.
        ModelLocator.instance.LitLeaderboardService.GetLeaderboard(GameEvent.Id,
            delegate(LitLeaderboardResult result)
            {
                _result = result;
                onEnded.Invoke();
            }
            );
    }

    protected override void RegisterButtons()
    {
        RegisterButton(_btnTopPlayers, OnBtnTopPlayersClick);
        RegisterButton(_btnRewards, OnBtnRewardsClick);
    }
    protected override void RegisterUiComponents()
    {
        // Passed as a lambda that reads the field, so it yields whichever panel _scroll holds at
        // the time it is called.
        RegisterUiInteractiveComponent(() => _scroll);
    }

    protected override void SaveObjectsReferences()
    {
        _btnTopPlayers = Find<ButtonComponent>("Content/BtnTopPlayers", gameObject);
        _btnRewards = Find<ButtonComponent>("Content/BtnRewards", gameObject);
        _labelUserPosition = Find<LabelComponent>("Content/LabelUserPosition", gameObject);
        _labelUserName = Find<LabelComponent>("Content/LabelUserName", gameObject);
        _labelUserNextPosition = Find<LabelComponent>("Content/LabelUserNextPosition", gameObject);
        _labelUserPoints = Find<LabelComponent>("Content/LabelUserPoints", gameObject);
        // Unlike the lookups above, GameObject.Find searches the whole scene by path rather than
        // under this section's gameObject.
        _rankTile = GameObject.Find("Content/RankTile");
    }

    private void OnBtnTopPlayersClick()
    {
        SetPressedButton(_btnTopPlayers);
        SetRankTileActive(true);
        FillUserPosition();
        ShowRanking();
    }

    private void OnBtnRewardsClick()
    {
        SetPressedButton(_btnRewards);
        SetRankTileActive(false);
        ShowRewards();
    }

    private void SetPressedButton(ButtonComponent pressedButton)
    {
        foreach (var buttonBase in RegisteredButtons)
        {
            // Only the pressed tab's button ends up locked, and every other registered button is
            // unlocked.
            buttonBase.locked = buttonBase == pressedButton.Button;
        }
    }

    private void SetRankTileActive(bool isActive)
    {
        _rankTile.SetActive(isActive);
        _labelUserName.gameObject.SetActive(isActive);
        _labelUserPosition.gameObject.SetActive(isActive);
        // The next-position hint appears only when the rank is known and above 1, since first
        // place has no position to climb to.
        _labelUserNextPosition.gameObject.SetActive(isActive && _userInfo.GetRank(GameEvent.Id) != null && _userInfo.GetRank(GameEvent.Id) > 1);
        _labelUserPoints.gameObject.SetActive(isActive);
    }

    protected override void Opening()
    {
        _userInfo = ModelLocator.instance.UserInfo;

        // _userInfo is set first because FillUserPosition and the tab handlers read it.
        SetPressedButton(_btnTopPlayers);
        FillUserPosition();
    }

    protected override void GoOnState()
    {
        OnBtnTopPlayersClick();
    }

    private void ShowRanking()
    {
        if (_scroll != null)
        {
            // Only one scroll panel exists at a time, so the old one is disposed before this tab
            // builds a new one.
            _scroll.Dispose();
        }
        ScrollBarLeaderboard.gameObject.SetActive(true);
        ScrollBarRewards.gameObject.SetActive(false);

        var tileData = TileData.TileDataBuilder.New()
            .WithMinimumHeight(45)
            .Build();

        _scroll = ScrollBuilder.New(this)
            .WithOrientation(ScrollOrientation.Vertical)
            .WithCameraMask(TilesColliderLeaderboard)
            .WithScrollBar(ScrollBarLeaderboard)
            .BuildScrollableTiles<Event2LeaderboardTile, LeaderboardUser>(_result.Top,
                                                                          (tile, user) => tile.Fill(user),
                                                                          tileData);
    }

    private void ShowRewards()
    {
        if (_scroll != null)
        {
            _scroll.Dispose();
        }
        
        ScrollBarRewards.gameObject.SetActive(true);
        ScrollBarLeaderboard.gameObject.SetActive(false);
        var finishedEventRewards = GameEvent.FinishedEventRewards;
        var tileData = TileData.TileDataBuilder.New()
            .WithMinimumHeight(65)
            .Build();
        
        var rewardTileData = TileData.TileDataBuilder.New()
            .WithPositionOffsetY(16)
            .Build();

        var tilesContainer = TilesContainer<Event2LeaderboardRewardsTile>.TilesContainerBuilder.New()
            .WithItemsPerRow(1)
            .Build();

        // Rewards are grouped by consecutive equal rank ranges. For ranges 1-1, 1-1, 2-5, the loop
        // adds a title for 1 followed by a rewards tile with two rewards, then a title "2-5"
        // followed by one reward. The extra pass at index == Count flushes the last group.
        var lastFinishedEventReward = finishedEventRewards.First();
        var lastFinishedEventRewards = new List<FinishedEventRewards>();

        for (var index =0; index <= finishedEventRewards.Count; ++index)
        {
            var finishedEventRewardFromLastIteration = index == finishedEventRewards.Count;
            var finishedEventReward = finishedEventRewardFromLastIteration ? lastFinishedEventReward : finishedEventRewards[index];
            if (finishedEventRewardFromLastIteration || 
                finishedEventReward.MaxInclusiveRank != lastFinishedEventReward.MaxInclusiveRank ||
                finishedEventReward.MinInclusiveRank != lastFinishedEventReward.MinInclusiveRank)
            {
                 // Both delegates capture the variables lastFinishedEventReward and
                 // lastFinishedEventRewards, not copies of them. The tiles therefore see their
                 // contents as they stand when AddNewTile calls the delegates.
                 tilesContainer.AddNewTile(tile => ((Event2LeaderboardRewardsTile) tile).FillTitleForRankRange(lastFinishedEventReward),
                                          tileData);

                tilesContainer.AddNewTile(tile => tile.FillRewards(lastFinishedEventRewards),
                                          rewardTileData);
                lastFinishedEventRewards.Clear();
                lastFinishedEventReward = finishedEventReward;
            }
            lastFinishedEventRewards.Add(finishedEventReward);
        }

        _scroll = ScrollBuilder.New(this)
            .WithOrientation(ScrollOrientation.Vertical)
            .WithCameraMask(TilesColliderRewards)
            .WithScrollBar(ScrollBarRewards)
            .BuildScrollablePanel(tilesContainer);
    }
    
    private void FillUserPosition()
    {
        // A missing rank shows "--", and rank 12 shows "12.".
        if (!_userInfo.GetRank(GameEvent.Id).HasValue)
        {
            _labelUserPosition.Text = "--";
        }
        else
        {
            _labelUserPosition.Text = _userInfo.GetRank(GameEvent.Id) + ".";
        }
        _labelUserName.Text = _userInfo.ShowableName;
    }

    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {
        // With no rank, null minus 1 stays null, and its ToString gives an empty string.
        target["NextPosition"] = (_userInfo.GetRank(GameEvent.Id) - 1).ToString();
        target["PointsNextPosition"] = _userInfo.GetEventPointsToNextRankPosition(GameEvent.Id).ToString();
        _labelUserNextPosition.gameObject.SetActive(_userInfo.GetRank(GameEvent.Id) != null && _userInfo.GetRank(GameEvent.Id) > 1);
        target["Points"] = _userInfo.GetEventPoints(GameEvent.Id).ToString();
    }
}
