/*
 * Shows a card as a selectable unit: character picture, element frame, level, and one sort stat
 * shown as rarity stars or a text label. SetUserCard copies the card's values into Data, sets the
 * info button's visibility and redraws through ApplyProperties, which hides the check mark each
 * time. Four selection methods switch the picture and frame between grey and colour, and only
 * SetSelected shows the check mark. _selected records the last choice for IsSelected.
 * SaveObjectsReferences must run first.
 */
using UnityEngine;
using System;
using RalvoNo;
using DorviLor;
using CielaSpike;

public class SelectableUnitComponent :
	AbstractComponentFromPrefab <SelectableUnitComponentData>
{
	private const int PREVIEW_BUFFER = 2;
	/// <summary>
	/// Resource folder passed to ChangePicture for character pictures.
	/// </summary>
	public const string PIC_PATH = "UI/Pics";

	private LabelComponent _labelLevel;
	private RarityStarComponent _rarityStars;
	private LabelComponent _labelSortStat;
	private GameObject _characterPic;
	private UserCard _userCard;
	private tk2dSprite _elementFrame;
	private tk2dSprite _checkPic;
	private bool _selected;
	private ButtonBase _cardCollider;
	private ButtonBase _btnInfo;
	private Type _allSortCriteriasEnumType;
	/// <summary>
	/// Built when the component is constructed, so ModelLocator.instance.bundlesManager must
	/// already exist at that point.
	/// </summary>
	private TextureManager _textureManager = new TextureManager (PREVIEW_BUFFER, ModelLocator.instance.bundlesManager.storage, false);

	public override string PrefabPath {
		get {
			return "Prefabs/Components/SelectableUnitComponent";
		}
	}

	public UserCard UserCard {
		get {
			return _userCard;
		}
	}

	public void SetUserCard (UserCard userCard, string sortCriteria, bool hasBtnInfo = false)
	{
		_userCard = userCard;
		Data.CardId = userCard.Card.Id;
		Data.Element = userCard.Card.Element;
		Data.Class = userCard.Card.CardClass;
		Data.Level = userCard.Level;
		Data.SortCriteriaName = sortCriteria;
		// Rarity is stored as a star count, which becomes the number of stars RarityStarComponent
		// draws.
		Data.Rarity = userCard.Card.Rarity.GetStarsCount ();
		Data.Attack = userCard.Attack;
		Data.HP = userCard.HitPoints;
		// The info button is shown only when hasBtnInfo is true, and it defaults to false.
		_btnInfo.gameObject.SetActive (hasBtnInfo);

		ApplyProperties ();
	}

	public override void ApplyProperties ()
	{
		// Every redraw hides the check mark, even if _selected is still true.
		_checkPic.gameObject.SetActive (false);
		var card = ModelLocator.instance.Cards.Get (Data.CardId);
		SetCharacterPic (card);
		// The element is lower-cased for the frame sprite, so "FIRE" gives "Character_fire".
		SetFrame (Data.Element.ToLower ());
		_labelLevel.Text = Data.Level.ToString ();
		SetSortStat (Data.SortCriteriaName);
	}

	private void SetFrame (string elementName)
	{
		_elementFrame.SetSprite ("Character_" + elementName);
	}

	private void SetCharacterPic (Card card)
	{
		ModelLocator.instance.ChangePicture (_textureManager, _characterPic, GetPicName (card), PIC_PATH);
	}

	/// <summary>
	/// Picture names use the card's AssetsId rather than its Id, so an AssetsId of "12" gives
	/// "Character_pic_12".
	/// </summary>
	public static string GetPicName (Card card)
	{
		return GetPicName (card.AssetsId);
	}

	public static string GetPicName (string cardId)
	{
		return "Character_pic_" + cardId;
	}

	public override void ShowInEditor ()
	{
	}

	public override void SaveObjectsReferences ()
	{
		_labelLevel = Find <LabelComponent> ("LabelLevel");
		_rarityStars = Find <RarityStarComponent> ("SortStat/RarityStars");
		_labelSortStat = Find <LabelComponent> ("SortStat/LabelSortStat");
		_elementFrame = Find <tk2dSprite> ("ElementFrame");
		_characterPic = transform.Find ("SelectableUnitComponent/CharacterPic").gameObject;
		_checkPic = Find <tk2dSprite> ("CheckPic");
		_cardCollider = Find <ButtonBase> ("CardCollider");
		_btnInfo = Find <ButtonBase> ("BtnInfo");
	}

	/// <summary>
	/// Each criterion is tested on its own. If none match, the stars and the label keep whatever
	/// state they had.
	/// </summary>
	public void SetSortStat (string sortCriteria)
	{
		if (SortCriteriaTypes.GetFromValue (sortCriteria).IsRarity ()) {
			_rarityStars.gameObject.SetActive (true);
			_rarityStars.Rarity = Data.Rarity;
			// The stars are drawn at 80% size inside the unit.
			_rarityStars.gameObject.transform.localScale = new Vector3 (.8f, .8f, 1);
			_labelSortStat.gameObject.SetActive (false);
		}

		if (SortCriteriaTypes.GetFromValue (sortCriteria).IsLevel ()) {
			_labelSortStat.gameObject.SetActive (true);
			_rarityStars.gameObject.SetActive (false);
			// The text is the localized LV entry, a space, then the level.
			_labelSortStat.Text = ModelLocator.instance.localizationManager.GetText ("CardAttribute", "LV") + " " + Data.Level;
		}

		if (SortCriteriaTypes.GetFromValue (sortCriteria).IsElement ()) {
			_labelSortStat.gameObject.SetActive (true);
			_rarityStars.gameObject.SetActive (false);
			_labelSortStat.Text = Data.Element;
		}

		if (SortCriteriaTypes.GetFromValue (sortCriteria).IsClass ()) {
			_labelSortStat.gameObject.SetActive (true);
			_rarityStars.gameObject.SetActive (false);
			// The class is upper-cased, so "Tank" shows as "TANK".
			_labelSortStat.Text = Data.Class.ToUpper ();
		}

		if (SortCriteriaTypes.GetFromValue (sortCriteria).IsAttack ()) {
			_labelSortStat.gameObject.SetActive (true);
			_rarityStars.gameObject.SetActive (false);
			_labelSortStat.Text = ModelLocator.instance.localizationManager.GetText ("CardAttribute", "NameAtt") + " " + Data.Attack;
		}

		if (SortCriteriaTypes.GetFromValue (sortCriteria).IsHP ()) {
			_labelSortStat.gameObject.SetActive (true);
			_rarityStars.gameObject.SetActive (false);
			_labelSortStat.Text = ModelLocator.instance.localizationManager.GetText ("CardAttribute", "NameHP") + " " + Data.HP;
		}
	}

	/// <summary>
	/// Greys the picture and frame like SetSelected but leaves the check mark unchanged.
	/// </summary>
	public void SetSelectedInManage ()
	{
		_selected = true;

		MeshRenderer cardMeshRenderer = _characterPic.GetComponent <MeshRenderer> ();
		MeshRenderer frameMeshRenderer = _elementFrame.gameObject.GetComponent <MeshRenderer> ();
		HSVColor newColor = new HSVColor ();
		newColor.saturation = 0;
		HSVColor.SetColor (cardMeshRenderer.material, newColor);
		HSVColor.SetColor (frameMeshRenderer.material, newColor);
	}

	/// <summary>
	/// Restores colour and hides the check mark, giving the same look as SetUnselected.
	/// </summary>
	public void SetUnselectedInManage ()
	{
		_selected = false;

		MeshRenderer cardMeshRenderer = _characterPic.GetComponent <MeshRenderer> ();
		MeshRenderer frameMeshRenderer = _elementFrame.gameObject.GetComponent <MeshRenderer> ();
		HSVColor newColor = new HSVColor ();
		newColor.saturation = 1;
		HSVColor.SetColor (cardMeshRenderer.material, newColor);
		HSVColor.SetColor (frameMeshRenderer.material, newColor);
		_checkPic.gameObject.SetActive (false);
	}

	public void SetSelected ()
	{
		_selected = true;

		MeshRenderer cardMeshRenderer = _characterPic.GetComponent <MeshRenderer> ();
		MeshRenderer frameMeshRenderer = _elementFrame.gameObject.GetComponent <MeshRenderer> ();
		HSVColor newColor = new HSVColor ();
		newColor.saturation = 0;
		HSVColor.SetColor (cardMeshRenderer.material, newColor);
		HSVColor.SetColor (frameMeshRenderer.material, newColor);
		_checkPic.gameObject.SetActive (true);
	}

	public void SetUnselected ()
	{
		_selected = false;

		MeshRenderer cardMeshRenderer = _characterPic.GetComponent <MeshRenderer> ();
		MeshRenderer frameMeshRenderer = _elementFrame.gameObject.GetComponent <MeshRenderer> ();
		HSVColor newColor = new HSVColor ();
		newColor.saturation = 1;
		HSVColor.SetColor (cardMeshRenderer.material, newColor);
		HSVColor.SetColor (frameMeshRenderer.material, newColor);
		_checkPic.gameObject.SetActive (false);
	}

	private void OnCardClick ()
	{
	}

	public bool IsSelected {
		get {
			return _selected;
		}
	}

	private void OnBtnInfoClick ()
	{
	}

	/// <summary>
	/// OnCardClick has an empty body, so any response to a click comes from what the caller's
	/// delegate attaches.
	/// </summary>
	public void RegisterButtonSelected (Action <ButtonBase,Action> registerButtonDelegate)
	{
		registerButtonDelegate (_cardCollider, OnCardClick);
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
		return _cardCollider;
	}
}
