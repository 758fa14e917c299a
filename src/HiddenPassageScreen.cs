/*
 * Shows a hidden passage reached from an event stage and lets the player enter it. Opening looks
 * up the passage location through CurrentSinglePlayerGameData, which must be set before the screen
 * opens. It then picks the back sprite and the event's front image and animation names from the
 * passage type. Explore compares the player's energy with the location's cost. If energy is short
 * it opens the buy-energy popup; otherwise it starts a new game session chained to the current
 * one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using RalvoNo;

public sealed class HiddenPassageScreen : Section
{
	private AssetBundleComponent frontAssetBundle;
    private ButtonComponent exploreButton;
    private PopupComponent popUpComponent;
    private tk2dSprite backImage;


    public SinglePlayerGameData CurrentSinglePlayerGameData;

    /// <summary>
    /// Children are found by path under Content, so the prefab must keep these object names.
    /// </summary>
    protected override void SaveObjectsReferences()
    {
    	frontAssetBundle = AbstractComponent.Find<AssetBundleComponent>("Content/frontAssetBundle", gameObject);
    	exploreButton = AbstractComponent.Find<ButtonComponent>("Content/exploreButton", gameObject);
    	popUpComponent = AbstractComponent.Find<PopupComponent>("Content/popUpComponent", gameObject);
		backImage = AbstractComponent.Find<tk2dSprite>("Content/backImage", gameObject);
    }

    protected override void RegisterButtons() 
    {
    	RegisterButton(exploreButton.Button, ExploreClicked);
    }

    protected override void RegisterUiComponents() 
    {
    }

    protected override void Opening() 
    {
    	Location location = ModelLocator.instance.Locations.Get(CurrentSinglePlayerGameData.HiddenPassageLocationId);
    	HiddenPassageType type = location.HiddenPassageType;

    	string eventId = CurrentSinglePlayerGameData.gameEvent.Id;

		string frontAssetBundleImageID;
		string frontAssetBundleAnimationID;
		
		// The HARD_CASH type uses a fixed back sprite and a fixed name prefix. Other types use
		// their Name for both. Example: Name "x" with event id "e1" gives image "x_e1" and
		// animation "x_e1_a".
		if (type.Name.Equals(HiddenPassageType.HARD_CASH.Name))
		{
			backImage.SetSprite("hiddenPHardCash_Crowns");
			frontAssetBundleImageID = "hiddenPHardCash_a_" + eventId;
			frontAssetBundleAnimationID = "hiddenPHardCash_a_" + eventId + "_a";
		}
		else
		{
			backImage.SetSprite(type.Name);
			frontAssetBundleImageID = type.Name + "_" + eventId;
			frontAssetBundleAnimationID = type.Name + "_" + eventId + "_a";
		}
		
		
    	// Both images load from the event's own bundle path, "Events/" plus the event id.
    	frontAssetBundle.SetAssetBundleImage("Events/" + eventId, frontAssetBundleImageID, frontAssetBundleAnimationID);
    	popUpComponent.Title = ModelLocator.instance.localizationManager.GetText("HiddenPassageScreen.title");
    }

	protected override void OnBtnBackClicked() 
	{
        // Backing out still returns to the event landing screen with a WIN result.
        CurrentSinglePlayerGameData.GoToEventLandingScreen(GameResultType.WIN);
	}

	private void ExploreClicked()
	{
		// CHECK ENERGY 
    	Location location = ModelLocator.instance.Locations.Get(CurrentSinglePlayerGameData.HiddenPassageLocationId);
		if(!ModelLocator.instance.UserInfo.CanConsumeEnergy(location.EnergyToConsume))
		{
			// OPEN POP UP BUY ENERGY
			PopUpBuyEnergyScreenData data = new PopUpBuyEnergyScreenData();
			data.isLocation = true;
			data.requiredEnergy = location.EnergyToConsume;
			data.isHudOpened = false;
			ModelLocator.instance.navigationManager.OpenSection(Main.BuyEnergyPopUp, data);
		}
		else
		{
			// The new session reuses the current event and difficulty but targets the passage
			// location rather than the current stage.
			SinglePlayerGameData newSinglePlayerGameData = new SinglePlayerGameData(CurrentSinglePlayerGameData.HiddenPassageLocationId, CurrentSinglePlayerGameData.gameEvent, CurrentSinglePlayerGameData.gameEventDifficulty);
			newSinglePlayerGameData.PreviousSinglePlayerGameData = CurrentSinglePlayerGameData;
			Reporting.EventStageStart(newSinglePlayerGameData.Location, CurrentSinglePlayerGameData.gameEventDifficulty.ToString(), CurrentSinglePlayerGameData.locationId);
			ModelLocator.instance.navigationManager.OpenSection(Main.Ingame, newSinglePlayerGameData);
		}
	}
	
	protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
	{
		Location location = ModelLocator.instance.Locations.Get(CurrentSinglePlayerGameData.HiddenPassageLocationId);
		// The cost shown in the texts comes from the same location lookup that ExploreClicked
		// checks energy against.
		target["exploreCost"] = location.EnergyToConsume.ToString();
    }
}
