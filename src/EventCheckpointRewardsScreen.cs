/*
 * Lists an event's checkpoints with their rewards, one tile per checkpoint, and marks the ones the
 * player has reached. The GameEvent arrives through ReadingParameters into stateData. Opening
 * turns interaction on and builds the tiles, and Back turns it off before closing. Interaction
 * also decides whether the scroll panel is shown at all.
 */
using System.Collections.Generic;
using DorviLor;
using UnityEngine;

public class EventCheckpointRewardsScreen : ScreenWithBack<EventCheckpointRewardsScreenData>
{
    public GameObject PhlCheckpointRewards;
    public Vector3 VecCheckpointRewardsSpacing;
    public ScrollablePanel Scroll;


    public override void Initialize()
    {
        base.Initialize();

        // Input and the scroll stay off from initialization until Opening or GoOnState turns them
        // on.
        SetInteractivity(false);
    }

    public override void Reset() { }

    public override void SetInteractivity(bool enabled)
    {
        base.SetInteractivity(enabled);

        Scroll.enableScroll = enabled;
        Scroll.gameObject.SetActive(enabled);
    }

    protected override void BackClicked()
    {
        SetInteractivity(false);
        Close();
    }

    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {
        base.FillDynamicTextsParameters(target);

        var userInfo = ModelLocator.instance.UserInfo;

        target["dungeonName"] = stateData.GameEvent.Name;
        target["eventPoints"] = userInfo.GetEventPoints(stateData.GameEvent.Id).ToString();
        target["eventPointsForNextCheckpoint"] = userInfo.GetPointsForNextCheckpoint(stateData.GameEvent);
    }

    protected override EventCheckpointRewardsScreenData GetNewStateData()
    {
        return new EventCheckpointRewardsScreenData();
    }

    protected override void GoOnState()
    {
        base.GoOnState();

        SetInteractivity(true);
    }

    protected override void Opening()
    {
        base.Opening();

        SetInteractivity(true);
        CreateCheckpoints();
    }

    protected override void ReadingParameters(object parameters)
    {
        base.ReadingParameters(parameters);

        // parameters must be an EventCheckpointRewardsScreenData. A null value or another type
        // throws here.
        stateData.GameEvent = ((EventCheckpointRewardsScreenData)parameters).GameEvent;
    }

    private void CreateCheckpoints()
    {
        var lastGainedCheckpoint = ModelLocator.instance.UserInfo.GetLastGainedEventCheckpoint(stateData.GameEvent);
        var eventCheckpoints = stateData.GameEvent.EventCheckpoints;

        var tilesCreator = new TilesCreator<EventCheckpointRewardsTile>(eventCheckpoints.Count,
            1,
            EventCheckpointRewardsTile.ID, EventCheckpointRewardsTile.PREFAB_PATH,
            PhlCheckpointRewards,
            VecCheckpointRewardsSpacing,
            true,
            false,
            (row, column) =>
            {
                var eventCheckpoint = eventCheckpoints[row];

                return new EventCheckpointRewardsTileStateData
                {
                    GameEvent = stateData.GameEvent,
                    EventCheckpoint = eventCheckpoint,
                    IsCheckpointDone = lastGainedCheckpoint != null && lastGainedCheckpoint.EventPoints >= eventCheckpoint.EventPoints,
                };
            });

        for (var i = 0; i < eventCheckpoints.Count; i++)
        {
            var tile = tilesCreator.GetTile(i, 0);
			tile.Fill();
        }

        // Scroll limits are computed only after every tile exists and has been filled.
        Scroll.CalculateLimits();
    }
}
