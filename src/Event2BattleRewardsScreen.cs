/*
 * Lists the rewards of a won battle in one vertical scrolling column. ShowRewards runs when the
 * screen enters its on state. It adds one tile per checkpoint reward with the checkpoint message,
 * one per level-clear reward with the clear message, and one event-point tile when
 * BattleWonCheckpoints is positive. It then wraps the tiles in a scroll panel masked by
 * TilesCollider.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RalvoNo;
using Random = System.Random;

public sealed class Event2BattleRewardsScreen : RalvoNo.Section
{
    private ScrollablePanel _scroll;

    public BoxCollider TilesCollider;

    public ScrollBar ScrollBar;

    /// <summary>
    /// Event points to show; zero or less adds no points tile.
    /// </summary>
    public int BattleWonCheckpoints;

    public List<Reward> Rewards = new List<Reward> ();

    public List<EventCheckpoint> EventCheckpoints = new List<EventCheckpoint> ();

    protected override void SaveObjectsReferences()
    {
    }

    protected override void RegisterButtons()
    {
        
    }

    protected override void Opening()
    {

    }

    protected override void GoOnState()
    {
        ShowRewards();
    }

    private void ShowRewards()
    {
        // One item per row gives a single column of tiles.
        var container = TilesContainer<Event2BattleRewardTile>.TilesContainerBuilder.New()
                                                        .WithItemsPerRow(1)                                         
                                                        .Build();

        // Every tile shares this layout data, with a minimum height of 95.
        var data = TileData.TileDataBuilder.New().WithMinimumHeight(95).Build();

        var text = ModelLocator.instance.localizationManager.GetText("Event2BattleRewardsScreen", "MessageCheckpoint");

        foreach (EventCheckpoint eventCheckpoint in EventCheckpoints)
        {

            container.AddNewTile((Event2BattleRewardTile tile) =>
            {
                tile.Fill(eventCheckpoint.Reward, text);
            }, data);
        }        

        text = ModelLocator.instance.localizationManager.GetText("Event2BattleRewardsScreen", "MessageClearLevel");

        foreach (Reward rew in Rewards)
        {
             container.AddNewTile((Event2BattleRewardTile tile) =>
             {
                 tile.Fill(rew, text);
             }, data);                
        }

        // The points tile is given the text held at this point, which is the level-clear message.
        if(BattleWonCheckpoints > 0)
        {
            container.AddNewTile((Event2BattleRewardTile tile) =>
            {
                tile.Fill(BattleWonCheckpoints, text);
            }, data);      
        }      

        _scroll = ScrollBuilder.New(this)
                                    .WithOrientation(ScrollOrientation.Vertical)
                                    .WithCameraMask(TilesCollider)
                                    .WithScrollBar(ScrollBar)
                                    .BuildScrollablePanel(container);
    }
    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {
    }
}
