/*
 * Displays one checkpoint: its required event points, reward name and quantity as texts, the
 * reward picture, and a done mark. ReadingParameters copies the data into stateData, which Fill
 * then reads.
 */
using System.Collections.Generic;
using DorviLor;
using UnityEngine;

public class EventCheckpointRewardsTile : ScreenBase<EventCheckpointRewardsTileStateData>
{
    public const string ID = "EventCheckpointRewardsTile";
    public const string PREFAB_PATH = "Prefabs/Events/EventCheckpointRewardsScreen/EventCheckpointRewardsTile";

    public BoxCollider PicRewardContainer;
    public GameObject PicOk;


    public override void Reset() { }

    protected override void ReadingParameters(object parameters)
    {
        base.ReadingParameters(parameters);

        stateData.Update((EventCheckpointRewardsTileStateData)parameters);
    }

    protected override EventCheckpointRewardsTileStateData GetNewStateData()
    {
        return new EventCheckpointRewardsTileStateData();
    }

    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {
        base.FillDynamicTextsParameters(target);

        target["eventPoints"] = stateData.EventCheckpoint.EventPoints;

        target["rewardName"] = stateData.EventCheckpoint.Reward.StringRepresentation;
        target["rewardQty"] = stateData.EventCheckpoint.Reward.Quantity.ToString();
    }

	public void Fill()
	{
		// Fill reads stateData, so it must run after the parameters have been copied in.
		RewardPicture.SetReward(PicRewardContainer, stateData.EventCheckpoint.Reward);
		PicOk.SetActive(stateData.IsCheckpointDone);
	}
}
