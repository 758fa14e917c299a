/*
 * Scroll-list tile for one potion. Fill stores the potion entry, loads its image and shows one
 * badge set (new, recommended, free, or normal with stock markers), and the select button reports
 * the entry through onSelectClicked. Clear and ShowNoPotion hide the content and lock the button,
 * while IsUsed greys the picture and stops select clicks. The potion's name and amount feed the
 * tile texts.
 */
using UnityEngine;
using DorviLor;
using System;
using System.Collections.Generic;

public class PotionTile : TileBase<PotionTileState>, ISelectableItem
{
	public const string IMAGE_PATH = "Potions";

    public GameObject newPotion;
    public GameObject noStockPotion;
    public GameObject stockPotion;
    public GameObject freePotion;
    public GameObject recommendedPotion;
    public GameObject noStockAmount;
    public GameObject stockAmount;
    public GameObject container;

	public DorviLor.Button btnSelect;

	public Action<PotionDisplayerInfo> onDetailsClicked;
	public Action<PotionDisplayerInfo> onSelectClicked;
    HSVColor colorUsed;

	public PotionDisplayerInfo potionInfo { get { return stateData.potion; }}

	public override void Reset()
	{
		
	}

	protected override void RegisterButtons()
	{
		base.RegisterButtons ();
		RegisterButton(btnSelect, SelectClicked);
	}

	private void SelectClicked()
	{
		if(onSelectClicked != null)
		{
			onSelectClicked(stateData.potion);
		}
	}
	protected override PotionTileState GetNewStateData ()
	{
		return new PotionTileState();
	}

	/// <summary>
	/// Sets saturation to zero on the material of the container's first child's MeshRenderer and
	/// deregisters the select button, so later clicks no longer reach SelectClicked.
	/// </summary>
	public void IsUsed()
	{
        colorUsed = new HSVColor();
        colorUsed.saturation = 0f;

        HSVColor.SetColor(container.transform.GetChild(0).GetComponent<MeshRenderer>().material, colorUsed);
        _buttonsManager.DeregisterButton(btnSelect);
	}

    public void Fill(PotionDisplayerInfo data, bool recommended, bool isFree)
	{
		// Clear and the image reload happen only when a different entry object is passed;
		// refilling with the same entry just reapplies badges and texts.
		if (stateData.potion != data)
		{
			Clear();

			stateData.potion = data;
			ChangePic(data.data.Image, IMAGE_PATH);
		}
		// Undoes the lock set by Clear or ShowNoPotion.
		btnSelect.locked = false;

        // Badge priority: a new potion the user has none of comes first, then recommended, then
        // free, then normal. For example, IsNew with amount 2 and recommended true shows the
        // recommended badge.
        if (stateData.potion.data.IsNew && stateData.potion.amount == 0)
        {
            ShowNew();
        }
        else if (recommended)
        {
            ShowRecommended();
        }
        else if (isFree)
        {
            ShowFree();
        }
        else
        {
            ShowNormal();
        }

		ForceUpdateTexts();
	}

	public override void Clear()
	{
        SetObjectVisibility(container, false);
        btnSelect.locked = true;
	}

    private void ShowNew()
    {
        newPotion.SetActive(true);
        stockPotion.SetActive(false);
        noStockPotion.SetActive(false);
        recommendedPotion.SetActive(false);
        stockAmount.SetActive(false);
        noStockAmount.SetActive(false);
        SetObjectVisibility(container, true);
    }
    private void ShowFree()
    {
        freePotion.SetActive(true);
        newPotion.SetActive(false);
        stockPotion.SetActive(false);
        noStockPotion.SetActive(false);
        recommendedPotion.SetActive(false);
        stockAmount.SetActive(false);
        noStockAmount.SetActive(false);
        SetObjectVisibility(container, true);
    }
    private void ShowRecommended()
    {
        // The stock markers depend only on amount being above zero, so an amount of 0 shows the
        // no-stock marker.
        bool hasEnough = (stateData.potion.amount > 0);

        newPotion.SetActive(false);
        stockPotion.SetActive(false);
        noStockPotion.SetActive(false);
        recommendedPotion.SetActive(true);
        stockAmount.SetActive(hasEnough);
        noStockAmount.SetActive(!hasEnough);
        SetObjectVisibility(container, true);
    }

    private void ShowNormal()
    {
        bool hasEnough = (stateData.potion.amount > 0);

        newPotion.SetActive(false);
        stockPotion.SetActive(hasEnough);
        noStockPotion.SetActive(!hasEnough);
        recommendedPotion.SetActive(false);
        stockAmount.SetActive(hasEnough);
        noStockAmount.SetActive(!hasEnough);
        SetObjectVisibility(container, true);
    }

    /// <summary>
    /// Locks selection and hides the container, while activating the new and no-stock markers
    /// inside it.
    /// </summary>
    public void ShowNoPotion()
    {
        btnSelect.locked = true;
        newPotion.SetActive(true);
        noStockPotion.SetActive(true);
        stockPotion.SetActive(false);
        recommendedPotion.SetActive(false);
        stockAmount.SetActive(false);
        noStockAmount.SetActive(false);
        SetObjectVisibility(container, false);
    }

    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {
        base.FillDynamicTextsParameters(target);

        // With no potion stored, potName and amount are left unset.
        if (stateData.potion == null)
            return;

        target["potName"] = stateData.potion.data.Name;
        target["amount"] = stateData.potion.amount;
    }

    public void Show()
    {

    }

    #region ISelectableItem implementation

    public bool isAlive
    {
        get 
        {
            return true;
        }
    }

    public BoxCollider boxCollider
    {
		// The as-cast yields null when the select button's collider is not a BoxCollider.
		get { return btnSelect.collider as BoxCollider; }
    }

    #endregion
}

public class PotionTileState
{
    public PotionDisplayerInfo potion;
}
