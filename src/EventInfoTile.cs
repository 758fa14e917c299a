/*
 * Fills one info tile in one of four modes: a title, a main text, a unit card or a ranked reward
 * band. Each mode first calls InactiveAllObjects, so only that mode's objects end up visible. The
 * title, character and reward headings are arrays of text meshes that all receive the same string.
 * Every text is committed so its tk2d mesh rebuilds. The reward info text comes from localization,
 * with the rank bounds passed as parameters.
 */
using UnityEngine;
using System.Collections.Generic;
using DorviLor;

public class EventInfoTile : DorviLor.Section
{
	public const string ID = "EventInfoTile";
	public const string PREFAB_PATH = "Prefabs/Events/EventInfoScreen/EventInfoTile";

	public tk2dTextMesh[] TxtTitleText;
	public tk2dTextMesh TxtMainText;

	public GameObject ImgCharacter;
	public tk2dTextMesh[] TxtCharacterTitleText;
	public tk2dTextMesh TxtCharacterInfo;

	public GameObject ImgReward;
	public tk2dTextMesh[] TxtRewardTitle;
	public tk2dTextMesh TxtRewardInfo;

	public GameObject CharacterContainer;
	public GameObject TitleContainer;
	public BoxCollider PicRewardContainer;
	
	public override void Reset() 
	{
	}
	
	public void FillTitleText(string text)
	{
		InactiveAllObjects();
		
		TitleContainer.SetActive(true);
		foreach(tk2dTextMesh txtTitle in TxtTitleText) 
		{
			txtTitle.text = text;
			txtTitle.Commit();
			
			txtTitle.gameObject.SetActive(true);
		}
	}
	
	public void FillMainText(string text)
	{
		TxtMainText.text = text;
		TxtMainText.Commit();
		
		InactiveAllObjects();
		
		TxtMainText.gameObject.SetActive(true);
	}
	
	public void FillUnit(Card card)
	{
		InactiveAllObjects();
		
		CharacterContainer.SetActive(true);
		TxtCharacterInfo.text = card.Lore;
		TxtCharacterInfo.Commit();
		
		foreach(tk2dTextMesh txtCharacter in TxtCharacterTitleText) 
		{
			txtCharacter.text = card.Title;
			txtCharacter.Commit();
	
			txtCharacter.gameObject.SetActive(true);
		}
		
		TxtCharacterInfo.gameObject.SetActive(true);
		
		// TeamTile puts the card's character artwork into ImgCharacter before it is shown.
		TeamTile.FillCharacterImage(ImgCharacter, card);
		ImgCharacter.SetActive(true);
	}
	
	public void FillFinishedEventRewards(FinishedEventRewards finishedEventRewards)
	{
		InactiveAllObjects();
		
		Reward reward = finishedEventRewards.Reward;
		// Example: a reward with StringRepresentation "gems" and Quantity 50 gives "GEMS X 50".
		string rewardText = reward.StringRepresentation.ToUpper() + " X " + reward.Quantity;
		
		ImgReward.gameObject.SetActive(true);
		foreach(tk2dTextMesh txtReward in TxtRewardTitle)
		{
			txtReward.text = rewardText;
			txtReward.Commit();
			
			txtReward.gameObject.SetActive(true);
		}
		
		Dictionary<string, object> rewardTextParams = new Dictionary<string, object>(1);
		// The bounds are inclusive. A band from rank 1 to 10 passes "1" and "10" to the localized
		// txtRewardInfo template.
		rewardTextParams.Add("minInclusiveRank", finishedEventRewards.MinInclusiveRank.ToString());
		rewardTextParams.Add("maxInclusiveRank", finishedEventRewards.MaxInclusiveRank.ToString());
		TxtRewardInfo.text = ModelLocator.instance.localizationManager.GetText(ID, "txtRewardInfo", rewardTextParams);
		TxtRewardInfo.Commit();
		
		TxtRewardInfo.gameObject.SetActive(true);
		
		PicRewardContainer.gameObject.SetActive(true);
		RewardPicture.SetReward(PicRewardContainer, reward);
	}
	
	/// <summary>
	/// Hides every object that any of the four Fill modes can show. Each Fill method calls this
	/// first, so objects from a previous mode never stay visible alongside the new one.
	/// </summary>
	private void InactiveAllObjects()
	{
		foreach(tk2dTextMesh txtCharacter in TxtCharacterTitleText) 
		{
			txtCharacter.gameObject.SetActive(false);
		}
		
		foreach(tk2dTextMesh txtTitle in TxtTitleText) 
		{
			txtTitle.gameObject.SetActive(false);
		}
		
		TxtMainText.gameObject.SetActive(false);
		
		TxtCharacterInfo.gameObject.SetActive(false);
		ImgCharacter.SetActive(false);
		
		ImgReward.gameObject.SetActive(false);
		foreach(tk2dTextMesh txtReward in TxtRewardTitle)
		{
			txtReward.gameObject.SetActive(false);
		}
		
		TxtRewardInfo.gameObject.SetActive(false);
		
		CharacterContainer.SetActive(false);
		TitleContainer.SetActive(false);
		
		PicRewardContainer.gameObject.SetActive(false);
	}
}
