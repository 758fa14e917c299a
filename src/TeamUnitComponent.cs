/*
 * Shows one team card slot, built from a prefab, as either an empty placeholder or a filled card.
 * SaveObjectsReferences must run first, because it resolves the child objects that every other
 * method uses without null checks. SetUserCard copies the card's values into Data, marks the slot
 * filled and calls ApplyProperties. ApplyProperties toggles between the filled and empty children,
 * sets sprites by joining a prefix to the element or class, and calls SetSortStat to show the stat
 * that matches the current sort criterion. EmptySlot switches back to the placeholder, and
 * RegisterButtons gives the card collider to a caller-supplied registration delegate.
 */
using System;
using UnityEngine;
using DorviLor;
using RalvoNo;

public class TeamUnitComponent : AbstractComponentFromPrefab<TeamUnitComponentData>
{
    private const string BIG_ELEMENT_SPRITE_ID = "Big_Element_";
    private const string ELEMENT_SPRITE_ID = "Element_";
    private const string CLASS_SPRITE_ID = "Class_";

    public override string PrefabPath { get { return "Prefabs/Components/TeamUnitComponent"; } }

    #region Unit Info

    /// <summary>
    /// Kept so callers can read the card back. ApplyProperties draws only from the values copied
    /// into Data.
    /// </summary>
    private UserCard _userCard;
    public UserCard UserCard { get { return _userCard; } }

    public void SetUserCard(UserCard userCard, string sortCriteria)
    {
        _userCard = userCard;

        // Each display value is copied into Data so ApplyProperties can redraw without the card.
        // The sort criterion is stored too, so the stat label survives a later reapply.
        this.Data.CardId = userCard.Card.Id;
        this.Data.Element = userCard.Card.Element;
        this.Data.Name = userCard.Card.Name;
        this.Data.Class = userCard.Card.CardClass;
        this.Data.Level = userCard.Level;
        this.Data.SpecialMoveName = userCard.Card.SpecialMove.Name;
        this.Data.SortCriteriaName = sortCriteria;
        // Rarity is stored as a star count, which SetSortStat passes to the star component.
        this.Data.Rarity = userCard.Card.Rarity.GetStarsCount();
        this.Data.Attack = userCard.Attack;
        this.Data.HP = userCard.HitPoints;
        // This must be set before ApplyProperties; otherwise that method would show the empty
        // slot.
        _isFilled = true;

        ApplyProperties();
    }

    #endregion

    #region Shows Components

    private tk2dSprite _elementPic;
    private LabelComponent _labelName;
    public GameObject _sortStat;
    private CharacterPedestalComponent _characerPedestalComponent;
    private tk2dSprite _classPic;
    private LabelComponent _labelLevelNum;
    private LabelComponent _labelLevel;
    private tk2dSprite _specialMoveElementPic;
    private LabelComponent _labelSpecialMoveName;
    private LabelComponent _labelSpecialMoveLevel;
    private RarityStarComponent _rarityStars;
    private LabelComponent _labelSortStat;
    private LabelComponent _labelEmpty;
    private GameObject _emptySlot;
    private GameObject _filledSlot;
    private GameObject _specialMove;
    /// <summary>
    /// Decides which of the two child slots ApplyProperties shows. Only SetUserCard sets it and
    /// only EmptySlot clears it.
    /// </summary>
    private bool _isFilled = false;
    private ButtonBase _cardCollider;
    private Type _allSortCriteriasEnumType;

    #endregion

    #region ApplyProperties

    public override void ApplyProperties()
    {
        if (_isFilled)
        {
            _emptySlot.gameObject.SetActive(false);
            _filledSlot.gameObject.SetActive(true);

            // Sprite names are built from a prefix. Element FIRE gives Big_Element_FIRE here,
            // while the special move icon lowercases the element and gives Element_fire.
            _elementPic.SetSprite(BIG_ELEMENT_SPRITE_ID + this.Data.Element);
            _labelName.Text = this.Data.Name;
            _characerPedestalComponent.CardId = this.Data.CardId;
            _classPic.SetSprite(CLASS_SPRITE_ID + this.Data.Class);
            _labelLevel.Text = ModelLocator.instance.localizationManager.GetText("CardAttribute", "LV");
            _labelLevelNum.Text = this.Data.Level.ToString();

            SetSortStat(this.Data.SortCriteriaName);

            if (this.Data.ShowSpecialMove)
            {
                _specialMoveElementPic.SetSprite(ELEMENT_SPRITE_ID + this.Data.Element.ToLower());
                _labelSpecialMoveName.Text = this.Data.SpecialMoveName;
            }
            else
            {
                _specialMove.gameObject.SetActive(false);
            }
        }
        else
        {
            EmptySlot();
        }
    }

    public override void ShowInEditor() { }

    #endregion

    #region Save Objects References

    /// <summary>
    /// The transform.Find paths include the TeamUnitComponent level, while the paths passed to the
    /// inherited Find&lt;T&gt; leave that level out.
    /// </summary>
    public override void SaveObjectsReferences()
    {
        _emptySlot = this.transform.Find("TeamUnitComponent/EmptySlot").gameObject;

        _filledSlot = this.transform.Find("TeamUnitComponent/FilledSlot").gameObject;

        _specialMove = this.transform.Find("TeamUnitComponent/FilledSlot/SpecialMove").gameObject;

        _sortStat = this.transform.Find("TeamUnitComponent/FilledSlot/SortStat").gameObject;

        _rarityStars = Find<RarityStarComponent>("FilledSlot/SortStat/RarityStar");

        _labelSortStat = Find<LabelComponent>("FilledSlot/SortStat/LabelSortStat");

        _elementPic = Find<tk2dSprite>("FilledSlot/ElementIcon");

        _labelName = Find<LabelComponent>("FilledSlot/LabelName");

        _characerPedestalComponent = Find<CharacterPedestalComponent>("FilledSlot/CharacterPedestal");

        _classPic = Find<tk2dSprite>("FilledSlot/ClassIcon");

        _labelLevelNum = Find<LabelComponent>("FilledSlot/LabelLevelNum");

        _labelLevel = Find<LabelComponent>("FilledSlot/LabelLevel");

        _specialMoveElementPic = Find<tk2dSprite>("FilledSlot/SpecialMove/SpecialMoveElementPic");

        _labelSpecialMoveName = Find<LabelComponent>("FilledSlot/SpecialMove/LabelSpecialMoveName");

        _cardCollider = Find<DorviLor.ButtonBase>("CardCollider");

        _labelEmpty = Find<LabelComponent>("EmptySlot/LabelEmpty");
    }

    #endregion

    #region Stats

    /// <summary>
    /// Each criterion is checked with a separate if, not else-if, so if several matched, the last
    /// block would decide. A criterion that matches none leaves both stat widgets as they were.
    /// Example: with the level criterion and level 27, the label shows the localized LV text, a
    /// space, then 27.
    /// </summary>
    public void SetSortStat(string sortCriteria)
    {
        var sortCriteriaType = SortCriteriaTypes.GetFromValue(sortCriteria);

        // RARITY STAR
        if (sortCriteriaType.IsRarity())
        {
            _rarityStars.gameObject.SetActive(true);
            _rarityStars.Rarity = Data.Rarity;
            // The stars are shrunk to 80 percent in x and y, with z left at 1.
            _rarityStars.gameObject.transform.localScale = new UnityEngine.Vector3(.8f, .8f, 1f);
            _labelSortStat.gameObject.SetActive(false);
        }

        //LEVEL
        if (sortCriteriaType.IsLevel())
        {
            _labelSortStat.gameObject.SetActive(true);
            _rarityStars.gameObject.SetActive(false);
            _labelSortStat.Text = ModelLocator.instance.localizationManager.GetText("CardAttribute", "LV") + " " + this.Data.Level;
        }

        //ELEMENT
        if (sortCriteriaType.IsElement())
        {
            _labelSortStat.gameObject.SetActive(true);
            _rarityStars.gameObject.SetActive(false);
            _labelSortStat.Text = this.Data.Element;
        }

        //CLASS
        if (sortCriteriaType.IsClass())
        {
            _labelSortStat.gameObject.SetActive(true);
            _rarityStars.gameObject.SetActive(false);
            _labelSortStat.Text = this.Data.Class.ToUpper();
        }

        // ATTACK
        if (sortCriteriaType.IsAttack())
        {
            _labelSortStat.gameObject.SetActive(true);
            _rarityStars.gameObject.SetActive(false);
            _labelSortStat.Text = ModelLocator.instance.localizationManager.GetText("CardAttribute", "NameAtt") + " " + this.Data.Attack;
        }

        // HP
        if (sortCriteriaType.IsHP())
        {
            _labelSortStat.gameObject.SetActive(true);
            _rarityStars.gameObject.SetActive(false);
            _labelSortStat.Text = ModelLocator.instance.localizationManager.GetText("CardAttribute", "NameHP") + " " + this.Data.HP;
        }
    }

    #endregion

    #region EmptySlot

    /// <summary>
    /// _isFilled is cleared as well, so a later ApplyProperties keeps the empty state until
    /// SetUserCard fills the slot again.
    /// </summary>
    public void EmptySlot()
    {
        _filledSlot.gameObject.SetActive(false);
        _emptySlot.gameObject.SetActive(true);
        _labelEmpty.Text = ModelLocator.instance.localizationManager.GetText("TeamUnitComponent", "LabelEmpty");
        _isFilled = false;
    }

    public bool IsEmpty { get { return !_isFilled; } }

    #endregion

    #region Buttons Callbacks

    /// <summary>
    /// _cardCollider is assigned only in SaveObjectsReferences, so that method must run before this
    /// one. The delegate decides how the collider and OnCardClick are wired together.
    /// </summary>
    public void RegisterButtons(Action<ButtonBase, Action> registerButtonDelegate)
    {
        registerButtonDelegate(_cardCollider, OnCardClick);
    }

    private void OnCardClick()
    {
    }

    public ButtonBase GetButton()
    {
        return _cardCollider;
    }

    #endregion
}
