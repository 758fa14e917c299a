/*
 * Shows the post-battle tile for either an event floor or a location enemy, depending on which
 * object ReadingParameters receives. A null Floor marks the enemy case: Fill then shows the enemy
 * card's character and the card reward. A set Floor shows the floor reward instead and supplies
 * the floor number and event points to the texts.
 */
using UnityEngine;
using System.Collections.Generic;
using DorviLor;

public class EventPostBattleTile : ScreenBase<EventPostBattleTileStateData>
{
	public const string ID = "EventPostBattleTile";
	public const string PREFAB_PATH = "Prefabs/Events/EventPostBattleScreen/EventPostBattleTile";
	
	public GameObject FloorReward;
	public GameObject CardReward;
	public GameObject PicCharacter;
	
	public override void Reset() 
	{
	}
	
	protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
	{
		base.FillDynamicTextsParameters(target);
		
		bool locationEnemy = stateData.Floor == null;

		if (!locationEnemy)
		{
			target["floorNumber"] = stateData.Floor.Number.ToString();
			target["eventPoints"] = stateData.Floor.EventPoints.ToString();
		}
	}

	protected override EventPostBattleTileStateData GetNewStateData()
    {
        return new EventPostBattleTileStateData();
    }

    protected override void ReadingParameters(object parameters)
    {
    	base.ReadingParameters(parameters);

		LocationEnemy locationEnemy = parameters as LocationEnemy;
		
		if (locationEnemy != null)
		{
			stateData.LocationEnemy = locationEnemy;
		}
		else
		{
		   	// Anything that is not a LocationEnemy is cast to EventFloor. An unrelated type leaves
		   	// Floor null and is then handled as the enemy case.
		   	stateData.Floor = parameters as EventFloor;
		}
    }

    public void Fill()
    {
		bool locationEnemy = stateData.Floor == null;

		if (locationEnemy)
		{
			TeamTile.FillCharacterImage(PicCharacter, stateData.LocationEnemy.EnemyCard.Card);
		}
		
		FloorReward.SetActive(!locationEnemy);
		CardReward.SetActive(locationEnemy);
    }
}

public class EventPostBattleTileStateData
{
	public EventFloor Floor;
	public LocationEnemy LocationEnemy;
}
