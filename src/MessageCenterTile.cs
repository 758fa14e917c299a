/*
 * Displays one inbox message with its title, text, reward quantity and a reward icon, and reports
 * a claim back to the popup. Fill stores the message and callback in state, builds the icon and
 * refreshes the texts. Card rewards get a card tile section, and other rewards get a RewardTile
 * from the prefab; both are placed under iconLayer.
 */
using System;
using System.Collections.Generic;
using ConfigCommons;
using Commons;
using ConfigCommons.Serialization;
using HoneyBeeNetworkSDK;
using DorviLor;
using UnityEngine;

public class MessageCenterTile : ScreenBase<MessageCenterTileState>
{
	public const string SCREEN_ID = "MessageCenterTile";
	public const string PREFAB_PATH = "Prefabs/NoticeScreen/MessageCenterTile";

	public Button btnReceive;

	public GameObject iconLayer;
	public GameObject prefabIconMessageGeneric;

	public override void Reset(){}

	protected override void RegisterButtons()
	{
		base.RegisterButtons();
		RegisterButton(btnReceive, Receive);
	}

	private void Receive()
	{
		// Passes the stored message to the callback; before Fill has run, nothing happens.
		if(stateData.callback != null) stateData.callback(stateData.gMessage);
	}

	public void Fill(InboxMessage gMessage, Action<InboxMessage> callback)
	{
		stateData.gMessage = gMessage;
		stateData.callback = callback;
		CreateIconMessage(stateData.gMessage.Reward);
		ForceUpdateTexts();
	}
	
	private void CreateIconMessage(Reward reward)
	{
		if (reward.IsCard)
		{
			CreateCard(reward.Card);
		}
		else
		{
			RewardTile rTile = InstanceReward();
			rTile.FillData(reward);
			// The icon's own quantity labels are hidden, and the quantity goes into the rewardQty
			// text instead.
			rTile.quantity.gameObject.SetActive(false);
			rTile.quantityStroke.gameObject.SetActive(false);
		}
	}
	
	
	private RewardTile InstanceReward()
	{
		GameObject r = (GameObject) Instantiate(prefabIconMessageGeneric);
		r.transform.parent = iconLayer.transform;
		r.transform.localPosition = new Vector3(0f, 0f, -10f);
		r.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
		return r.GetComponent<RewardTile>();
	}
	
	private void CreateCard(Card card)
	{
		// The card is created as a section under iconLayer on that layer, made non-interactive and
		// shrunk to 0.6 scale. ReposTile then reparents it and sets local z to -10.
		var sectionDef  = ModelLocator.instance.CreateSection(iconLayer, "TilePicCard", "Prefabs/SinglePlayer/SelectUserCards/TilePicCard", iconLayer.layer);
		
		var instance    = (TilePicCardScreen)sectionDef.Section;
		instance.SetInteractivity(false);
		instance.FillLeaderboard(card);
		instance.gameObject.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
		ReposTile(instance.gameObject, iconLayer);
	}
	
	private void ReposTile(GameObject tile, GameObject container)
	{
		tile.transform.parent        = container.transform;
		tile.transform.localPosition = new Vector3(0f, 0f, -10f);
		tile.transform.localScale    = new Vector3(0.6f, 0.6f, 1f);
	}

	protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
	{
		base.FillDynamicTextsParameters(target);
		// Without a message only the base parameters are filled, so these keys stay unset until
		// Fill has stored a message.
		if(stateData == null || stateData.gMessage == null) return;
		target["title"]   = stateData.gMessage.PrintableTitle;
		target["message"] = stateData.gMessage.PrintableMessage;
		target["rewardQty"] = stateData.gMessage.Reward.Quantity.ToString();
	}
	
	protected override MessageCenterTileState GetNewStateData()
	{
		return new MessageCenterTileState();
	}
}
