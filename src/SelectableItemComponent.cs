/*
 * Shows one potion slot that is either empty or filled with a name, picture, quantity badge and an
 * in-stock or out-of-stock look. SetItemInScroll and SetItemInSlot copy a UserPotion into Data,
 * mark the slot filled and redraw through ApplyProperties. Stock changes redraw the same way.
 * Clicks are wired by passing the collider and info button to a registration delegate supplied by
 * the caller. SaveObjectsReferences must run before any of these.
 */
using UnityEngine;
using System;
using RalvoNo;
using DorviLor;
using CielaSpike;

public class SelectableItemComponent :
	AbstractComponentFromPrefab <SelectableItemComponentData>
{
	/// <summary>
	/// Buffer size for this component's own TextureManager, which loads the potion picture.
	/// </summary>
	private const int PREVIEW_BUFFER = 2;
	private LabelComponent _labelQuantity;
	private LabelComponent _labelText;

	private ButtonBase _itemCollider;
	private ButtonBase _btnInfo;
	private GameObject _itemPic;
	private tk2dSprite _slotBack;
	private UserPotion _userPotion;

	private tk2dSprite _quantityPic;

	private GameObject _filledSlot;
	private GameObject _emptySlot;
	/// <summary>
	/// Set by both item setters and cleared by EmptySlot; it decides which child ApplyProperties
	/// shows.
	/// </summary>
	private bool _filled = false;
	/// <summary>
	/// Built when the component is constructed, so ModelLocator.instance.bundlesManager must
	/// already exist at that point.
	/// </summary>
	private TextureManager _textureManager = new TextureManager (PREVIEW_BUFFER, ModelLocator.instance.bundlesManager.storage, false);

	public override string PrefabPath {
		get {
			return "Prefabs/Components/SelectableItemComponent";
		}
	}

	public UserPotion UserPotion {
		get {
			return _userPotion;
		}
	}

	public void SetItemInScroll (UserPotion userPotion)
	{
		_userPotion = userPotion;
		Data.ItemId = userPotion.Potion.Id;
		Data.Name = userPotion.Potion.Name;
		Data.Quantity = userPotion.Quantity;

		_filled = true;

		ApplyProperties ();
	}

	/// <summary>
	/// Same as SetItemInScroll but also hides the info button, which SetItemInScroll does not turn
	/// back on.
	/// </summary>
	public void SetItemInSlot (UserPotion userPotion)
	{
		_userPotion = userPotion;
		Data.ItemId = userPotion.Potion.Id;
		Data.Name = userPotion.Potion.Name;
		Data.Quantity = userPotion.Quantity;
		_filled = true;
		_btnInfo.gameObject.SetActive (false);

		ApplyProperties ();
	}

	public override void ApplyProperties ()
	{
		if (_filled) {
			_filledSlot.gameObject.SetActive (true);
			_emptySlot.gameObject.SetActive (false);
			// The picture comes from the potion catalogue by ItemId, not from the stored
			// UserPotion.
			var actualPotion = ModelLocator.instance.Potions.Get (Data.ItemId);

			ModelLocator.instance.ChangePicture (_textureManager, _itemPic, actualPotion.Image, "Potions");

			_labelText.Text = Data.Name;

			// The quantity badge appears only above 1; at 1 or 0 it is hidden.
			if (Data.Quantity > 1) {
				_labelQuantity.gameObject.SetActive (true);
				_quantityPic.gameObject.SetActive (true);
				_labelQuantity.Text = Data.Quantity.ToString ();
			} else {
				_labelQuantity.gameObject.SetActive (false);
				_quantityPic.gameObject.SetActive (false);
			}

			// IsOutOffStock is true only when Quantity is exactly 0.
			if (IsOutOffStock) {
				SetOutOfStock ();
			} else {
				SetWithStock ();
			}
		} else {
			EmptySlot ();
		}
	}

	/// <summary>
	/// Data and _userPotion keep their old values, so UserPotion still returns the last potion
	/// after the slot is emptied.
	/// </summary>
	public void EmptySlot ()
	{
		_filledSlot.gameObject.SetActive (false);
		_emptySlot.gameObject.SetActive (true);
		_filled = false;
	}

	public override void ShowInEditor ()
	{
	}

	public override void SaveObjectsReferences ()
	{
		_labelQuantity = Find <LabelComponent> ("FilledSlot/Quantity/LabelQuantity");
		_labelText = Find <LabelComponent> ("FilledSlot/LabelText");
		_itemPic = transform.Find ("SelectableItemComponent/FilledSlot/ItemPic").gameObject;
		_itemCollider = Find <ButtonBase> ("FilledSlot/ItemCollider");
		_btnInfo = Find <ButtonBase> ("FilledSlot/BtnInfo");
		_slotBack = Find <tk2dSprite> ("FilledSlot/SlotBack");
		_quantityPic = Find <tk2dSprite> ("FilledSlot/Quantity/QuantityPic");
		_emptySlot = transform.Find ("SelectableItemComponent/EmptySlot").gameObject;
		_filledSlot = transform.Find ("SelectableItemComponent/FilledSlot").gameObject;

	}

	/// <summary>
	/// Greys the picture with saturation 0 and swaps the slot back to Items_OFF; SetWithStock
	/// reverses both with saturation 1 and Items_ON.
	/// </summary>
	public void SetOutOfStock ()
	{
		MeshRenderer cardMeshRenderer = _itemPic.GetComponent <MeshRenderer> ();
		HSVColor newColor = new HSVColor ();
		newColor.saturation = 0;
		HSVColor.SetColor (cardMeshRenderer.material, newColor);
		_slotBack.SetSprite ("Items_OFF");
	}

	public void SetWithStock ()
	{
		MeshRenderer cardMeshRenderer = _itemPic.GetComponent <MeshRenderer> ();
		HSVColor newColor = new HSVColor ();
		newColor.saturation = 1;
		HSVColor.SetColor (cardMeshRenderer.material, newColor);
		_slotBack.SetSprite ("Items_ON");
	}

	public void IncreaseStock ()
	{
		Data.Quantity++;

		ApplyProperties ();
	}

	/// <summary>
	/// There is no lower bound here; going from 1 to 0 turns the slot out-of-stock on the redraw
	/// that follows.
	/// </summary>
	public void DecreaseStock ()
	{
		Data.Quantity--;

		ApplyProperties ();
	}

	private void OnItemClick ()
	{
	}

	public bool IsOutOffStock {
		get {
			return Data.Quantity == 0;
		}
	}

	public bool IsEmpty {
		get {
			return !_filled;
		}
	}

	private void OnBtnInfoClick ()
	{
	}

	/// <summary>
	/// OnItemClick has an empty body, so any response to a click comes from what the caller's
	/// delegate attaches.
	/// </summary>
	public void RegisterButtonSelected (Action <ButtonBase,Action> registerButtonDelegate)
	{
		registerButtonDelegate (_itemCollider, OnItemClick);
	}

	public void RegisterButtonInfo (Action <ButtonBase,Action> registerButtonDelegate)
	{
		registerButtonDelegate (_btnInfo, OnBtnInfoClick);
	}

	public ButtonBase GetButtonInfo ()
	{
		return _btnInfo;
	}

	public ButtonBase GetButtonSelection ()
	{
		return _itemCollider;
	}
}
