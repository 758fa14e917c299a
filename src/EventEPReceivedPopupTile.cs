/*
 * Shows a popup tile for a reached event checkpoint. The state data holds one EventCheckpoint,
 * which ReadingParameters copies in from the caller's state object. Both the dynamic text
 * parameters and Fill then read that checkpoint's Reward and event points, so parameters must be
 * read before either runs.
 */
using UnityEngine;
using System.Collections.Generic;
using DorviLor;

public class EventEPReceivedPopupTile : ScreenBase<EventEPReceivedPopupTileStateData>
{
	public const string ID = "EventEPReceivedPopupTile";
	public const string PREFAB_PATH = "Prefabs/Events/EventEPReceivedPopup/EventEPReceivedPopupTile";

	public BoxCollider PicRewardContainer;

	public override void Reset() 
	{
	}

	protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
	{
		base.FillDynamicTextsParameters(target);
		
		Reward reward = stateData.Checkpoint.Reward;
		
		target["rewardName"] = reward.StringRepresentation;
		target["rewardQuantity"] = reward.Quantity.ToString();
		target["eventPoints"] = stateData.Checkpoint.EventPoints;
	}

	protected override EventEPReceivedPopupTileStateData GetNewStateData()
    {
        return new EventEPReceivedPopupTileStateData(null);
    }

    protected override void ReadingParameters(object parameters)
    {
    	base.ReadingParameters(parameters);
    	
        // The parameters object must itself be an EventEPReceivedPopupTileStateData, or the cast
        // fails. Only its Checkpoint is taken over.
        stateData.Update((EventEPReceivedPopupTileStateData) parameters);
    }

    public void Fill()
    {
    	RewardPicture.SetReward(PicRewardContainer, stateData.Checkpoint.Reward);
    }
}

public class EventEPReceivedPopupTileStateData
{
	public EventCheckpoint Checkpoint;
	
	public EventEPReceivedPopupTileStateData(EventCheckpoint eventCheckpoint)
	{
		Checkpoint = eventCheckpoint;
	}
	
	public void Update(EventEPReceivedPopupTileStateData parameters)
	{
		Checkpoint = parameters.Checkpoint;
	}
}
