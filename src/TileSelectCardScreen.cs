/*
 * Shows one card slot that is either empty, offering a select button, or filled with a card's
 * frame, picture and texts. Fill and Clear switch between these states and keep the card in
 * stateData. The close button clears the slot and hands the removed card to clearCardClicked.
 * Select and view taps are passed to the owner through the callbacks.
 */
using UnityEngine;
using DorviLor;
using System.Collections.Generic;

public class TileSelectCardScreen : ScreenBase<TileSelectCardScreenState>
{
	public GameObject frameCommon;
	public GameObject frameUncommon;
	public GameObject frameRare;

	public Button btnClose;
	public Button btnSelect;
	public Button btnViewSelected;

	public GameObject infoDisplayer;
	public GameObject characterDisplayer;
	public TextureManager textureManager;


	public System.Action<UserCard> clearCardClicked;
	private System.Action _onSelectCardClicked;
	public System.Action<TileSelectCardScreen> onViewCardClicked;

	/// <summary>
	/// The setter replaces null with a no-op, so SelectClicked can invoke it without a null check;
	/// Initialize relies on this by assigning null.
	/// </summary>
	public System.Action onSelectCardClicked
	{
		get
		{
			return _onSelectCardClicked;
		}
		set
		{
			_onSelectCardClicked = (value != null) ? value : new System.Action( DoNothing );
		}
	}

	private void DoNothing()
	{

	}

	public override void Initialize()
	{
		base.Initialize();
		onSelectCardClicked = null;
	}

	public override void Reset()
	{
		btnSelect.Show();
		infoDisplayer.SetActive(false);
	}

	protected override void RegisterButtons()
	{
		base.RegisterButtons();
		RegisterButton( btnClose, CloseClicked );
		RegisterButton( btnSelect, SelectClicked );
		RegisterButton( btnViewSelected, ViewClicked );
	}

	protected override TileSelectCardScreenState GetNewStateData ()
	{
		return new TileSelectCardScreenState();
	}

	protected override void Opening ()
	{
		base.Opening();
		SetButtonsLock(false);
	}


	private void SelectClicked()
	{
		// The select button is locked before the callback runs; Opening calls
		// SetButtonsLock(false) on every open.
		btnSelect.locked = true;
		onSelectCardClicked.Invoke();
	}

	private void ViewClicked()
	{
		if (onViewCardClicked != null)
		{
			onViewCardClicked.Invoke(this);
		}
	}
	private void CloseClicked()
	{
		// The card is read before Clear sets it to null, so the callback still receives the
		// removed card, or null if the slot was already empty.
		UserCard currentCard = stateData.card;
		Clear ();
		if (clearCardClicked != null)
		{
			clearCardClicked.Invoke(currentCard);
		}
	}

	public void Clear()
	{
		btnSelect.Show();
		infoDisplayer.SetActive(false);
		stateData.card = null;
	}

	public void Fill(UserCard card)
	{
		btnSelect.Hide();
		infoDisplayer.SetActive(true);
		stateData.card = card;
		UpdateRarity (card.Card.Rarity);
		ModelLocator.instance.ChangePicture(textureManager, characterDisplayer, CardDetailTile.GetCharacterImageName(card), "UI/Details");

		ForceUpdateTexts();
	}


	private void UpdateRarity (Rarity type)
	{
		// Exactly one frame stays active for the three rarities tested here; any other value hides
		// all three.
		frameCommon.SetActive(type == Rarity.COMMON);
		frameUncommon.SetActive(type == Rarity.UNCOMMON);
		frameRare.SetActive(type == Rarity.RARE);
	}

	protected override void FillDynamicTextsParameters( Dictionary<string, object> target )
	{
		base.FillDynamicTextsParameters(target);
		// For an empty slot only the base parameters are filled, so the card keys are left unset.
		if (stateData.card == null)
		{
			return;
		}
		target[ "name" ] = stateData.card.Card.Name;
		target[ "title" ] = stateData.card.Card.Title;
		target[ "level" ] = stateData.card.Level;
	}
}

public class TileSelectCardScreenState
{
	public UserCard card;
}
