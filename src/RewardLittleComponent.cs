/*
 * Shows a reward's quantity and picture with optional texts and border, all scaled by Data.Scale.
 * Outside play mode, ApplyProperties gives ModelLocator a new localization manager holding
 * placeholder texts and assigns a sample HardCash reward of 100. Setting Reward, or a non-null
 * Data.Reward at ApplyProperties, runs Refresh. Refresh needs the fields that
 * SaveObjectsReferences fills.
 */
using UnityEngine;
using RalvoNo;
using DorviLor;
using System;

public sealed class RewardLittleComponent :
	AbstractComponentFromPrefab <RewardLittleComponentData>
{
	private GroupComponent groupComponent;
	private GameObject Texts;
	private GameObject content;
	private LabelComponent qtyLabel;
	private BoxCollider picture;
	private tk2dSprite border;
	private Type _allFontsEnumType;

	public override string PrefabPath {
		get {
			return "Prefabs/Components/RewardLittleComponent";
		}
	}

	public override void ApplyProperties ()
	{
		// In edit mode the shared localization manager is replaced at every call, so texts added
		// to the earlier one are lost.
		if (!Application.isPlaying) {
			ModelLocator.instance.localizationManager = new LocalizationManager ();
			ModelLocator.instance.localizationManager.AddDummyText ("CurrencyPopUp.SoftCurrency", "coins");
			ModelLocator.instance.localizationManager.AddDummyText ("CurrencyPopUp.HardCurrency", "HardCurrencyIOS");
			ModelLocator.instance.localizationManager.AddDummyText ("CurrencyPopUp.HardCurrencyIOS", "HardCurrency");
			Data.Reward = new Reward ("HardCash", null, 100);
		}
		// With no reward nothing is refreshed and the children keep their prefab state.
		if (Data.Reward != null) {
			Refresh ();	
		}
	}

	#region User field
	public Reward Reward {
		get {
			return Data.Reward;
		}
		set {
			Data.Reward = value;

			// Refresh reads the reward's quantity at once, so the value assigned here must not be
			// null.
			Refresh ();
		}
	}
	#endregion

	/// <summary>
	/// The type-specific position and scale changes run after RewardPicture.SetReward. A card
	/// reward also hides the border even when Data.Border is true.
	/// </summary>
	private void Refresh ()
	{
		qtyLabel.Text = Data.Reward.Quantity.ToString ();
		// Keeps the current local z of Texts.
		Texts.transform.localPosition = new Vector3 (Data.TextPosition.x, Data.TextPosition.y, Texts.transform.localPosition.z);
		Texts.SetActive (Data.TextEnable);
		border.gameObject.SetActive (Data.Border);
		// Only x and y follow Data.Scale; z is fixed at 1.
		content.transform.localScale = new Vector3 (Data.Scale, Data.Scale, 1);
		RewardPicture.SetReward (picture, Data.Reward);
		if (Data.Reward.IsHardCash) {
			Vector3 position = picture.transform.localPosition;
			position.x = 1.9f;
			picture.transform.localPosition = position;
		}
		if (Data.Reward.IsCard) {
			Vector3 scalecard = picture.transform.localScale;
			scalecard.x = 0.4f;
			scalecard.y = 0.4f;
			picture.transform.localScale = scalecard;
			border.gameObject.SetActive (false);
		}

		if (Data.Reward.IsPotion) {
			Vector3 scalePot = picture.transform.localScale;
			scalePot.x = 0.4f;
			scalePot.y = 0.4f;
			picture.transform.localScale = scalePot;

			Vector3 posPot = picture.gameObject.transform.localPosition;
			posPot.x = 0.26f;
			posPot.y = 1.06f;
			picture.gameObject.transform.localPosition = posPot;
		}
	}

	public override void SaveObjectsReferences ()
	{
		// This path starts from this object's transform and includes the RewardLittleComponent
		// child, unlike the shorter paths passed to Find.
		Texts = transform.Find ("RewardLittleComponent/Content/Texts").gameObject;
		qtyLabel = Find <LabelComponent> ("Content/Texts/qtyText");
		border = Find <tk2dSprite> ("Content/border");
		content = ComponentGameObject.transform.FindChild ("Content").gameObject;
		picture = ComponentGameObject.transform.FindChild ("Content/picture").GetComponent <BoxCollider> ();
	}

	public override void ShowInEditor ()
	{
	}
}
