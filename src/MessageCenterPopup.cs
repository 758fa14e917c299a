/*
 * Lists inbox messages with one tile per message and lets the user claim one message or all of
 * them. Initialize builds the tiles. When the inbox is empty it shows the empty text and locks the
 * claim-all button instead. The scroll panel stays hidden until GoOnState. Claiming one message
 * shows a loader and marks it read, and the callback then rebuilds every tile. Claiming all closes
 * the popup once the service answers.
 */
using System.Collections.Generic;
using ConfigCommons;
using Commons;
using ConfigCommons.Serialization;
using EasyGestureEngine;
using Facebook.MiniJSON;
using HoneyBeeNetworkSDK;
using UnityEngine;
using DorviLor;


public class MessageCenterPopup : ScreenWithBack<MessageCenterState>
{
	public GameObject tipsPH;
	public ScrollablePanel scroll;
	public GameObject scrollBar;
	public GameObject noMessageTxt;
	public Button btnReceiveAll;

	private TilesCreator<MessageCenterTile> _tiles;
	private List<string> _titles = new List<string>();
	private List<string> _infos = new List<string>();

	private ModelLocator loc { get { return ModelLocator.instance; }}

	public override void Initialize()
	{
		// The panel is hidden during setup and shown in GoOnState. Back and claim-all hide it
		// again before Close.
		scroll.gameObject.SetActive(false);
		base.Initialize();

		if(MessagesCenterManager.Instance.HasMessages())
		{
			noMessageTxt.SetActive(false);

			CreateTileMessages();

			// With four or fewer messages the scroll bar is hidden.
			if(MessagesCenterManager.Instance.InboxMessagesCount <= 4)
			{
				scrollBar.SetActive(false);
				scroll.gameObject.SetActive(false);
			}
		}
		else
		{
			noMessageTxt.SetActive(true);
			scrollBar.SetActive(false);
			scroll.gameObject.SetActive(false);
			btnReceiveAll.locked = true;
		}
	}
	
	protected override void GoOnState()
	{
		base.GoOnState();
		scroll.gameObject.SetActive(true);
	}
	
	protected override void Opening()
	{
		base.Opening ();
		loc.navigationManager.LocateInZ(this, ModelLocator.instance.topHUD);
	}
	
	public override void SetInteractivity(bool enabled)
	{
		base.SetInteractivity(enabled);
		scroll.enableScroll = enabled;
	}

	protected override void RegisterButtons()
	{
		base.RegisterButtons();
		RegisterButton(btnReceiveAll, OnReceiveAll);
	}

	private void CreateTileMessages()
	{
		// The previous tiles are disposed first, since this runs again after each message is
		// marked read.
		if(_tiles != null) {_tiles.Dispose();}
		var messages = MessagesCenterManager.Instance.InboxMessages;
		
		_tiles = new TilesCreator<MessageCenterTile>(MessagesCenterManager.Instance.InboxMessagesCount, 1, "MessageCenterTile", "Prefabs/NoticeScreen/MessageCenterTile", tipsPH, Vector2.zero, Vector2.zero);
		
		var index = 0;
		foreach(var gMessage in messages)
		{
			// Tiles are filled in the inbox's enumeration order at column 0, and each gets
			// OnSelectMessage as its claim callback.
			_tiles.GetTile(index++, 0).Fill(gMessage, OnSelectMessage);
		}

		UpdateScrollObjectsPosition();
	}

	private void OnSelectMessage(InboxMessage gMessage)
	{
		Debug.Log ("OnSelectMessage " + gMessage.GetType());
		ModelLocator.instance.navigationManager.OpenLoader("Loading");
		MessagesCenterManager.Instance.MarkMessageAsRead(gMessage, OnCallbackReceiveMessage);
	}

	private void OnReceiveAll()
	{
		Debug.Log("OnReceiveAll");
		ModelLocator.instance.navigationManager.OpenLoader("Loading");
		MessagesCenterManager.Instance.MarkAllMessagesAsRead(OnCallbackReceiveAllMessage);
	}

	private void OnCallbackReceiveMessage()
	{
		ModelLocator.instance.navigationManager.CloseCurrentLoader();
		
		CreateTileMessages();
	}

	private void OnCallbackReceiveAllMessage()
	{
		ModelLocator.instance.navigationManager.CloseCurrentLoader();

		scroll.gameObject.SetActive(false);
		Close();
	}

	/// <summary>
	/// Stacks active tiles downward from y 0 using each tile's bounds. For each tile it moves down
	/// by the space above the tile's pivot, places the pivot there, then moves down by the space
	/// below plus a 5 unit gap. Example: a tile reaching 40 above and 20 below its pivot lands at
	/// -40, and the next tile starts from -65. Inactive tiles take no space. The scroll limits are
	/// recalculated afterwards.
	/// </summary>
	private void UpdateScrollObjectsPosition()
	{
		float currY = 0;
		float decalY = 5;
		for (var i = 0; i < _tiles.rows; ++i)
		{
			var tileGO = _tiles.GetTile (i, 0).gameObject;
			var tilesPos = tileGO.transform.position;
			if(!tileGO.activeSelf){ continue;}
			var boundsT1 = ExtensionMethod.CalculateBounds(tileGO, true, true);
			var height1  = boundsT1.max.y - tilesPos.y;
			var height2 = tilesPos.y - boundsT1.min.y + decalY;
			currY -= height1;
			tilesPos = tileGO.transform.localPosition;
			tilesPos.y = currY;
			tileGO.transform.localPosition = tilesPos;
			currY -= height2;
		}
		
		scroll.CalculateLimits();
	}
	
	protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
	{
		base.FillDynamicTextsParameters(target);
	}
	
	protected override void BackClicked()
	{
		scroll.gameObject.SetActive(false);
		Close();
	}

	protected override MessageCenterState GetNewStateData()
	{
		return new MessageCenterState();
	}
	
	public override void Reset(){}
}
