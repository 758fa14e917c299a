/*
 * Fills a card detail panel. SetCard and SetUserCard copy a card's values into Data, refresh the
 * XP bar and call ApplyProperties. ApplyProperties looks the card up again by Data.CardId and
 * fills labels, stat bars, pictures, and element, class and rarity sprites, and tints the left
 * panel by element. Clicking the character collider, once RegisterButtons has attached it, toggles
 * the lore text and a dark overlay through the shared _showingLore flag, which ApplyProperties
 * also honours.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CardDetailComponent : RalvoNo.AbstractComponentFromPrefab<CardDetailComponentData>
{
    private string _cardId;
    private RarityStarComponent _rarity;
    private LabelComponent _labelName;
    private LabelComponent _labelClass;
    private LabelComponent _labelSpecialMoveName;
    private LabelComponent _labelSpecialMoveInfo;
    private LabelComponent _labelSpecialMoveLevel;
    private StatComponent _attackStatComponent;
    private StatComponent _hpStatComponent;
    private LabelComponent _labelLore;
    private LabelComponent _labelLevel;
    private string _element;
    private XPBarComponent _xpBarComponent;
    private GameObject _characterPic;
    private GameObject _locationBack;
    private GameObject _nameFlag;
    private tk2dSprite _elementIconTop;
    private tk2dSprite _elementIconSpecialMove;
    private tk2dSprite _classIcon;
    private tk2dSlicedSprite _elementFrame;
    private tk2dSprite _rarityIcon;
    private GameObject _leftPart;
    private tk2dSprite _rarityFrame;

    private bool _showingLore = false;
    private GameObject _blackCloak;
    private tk2dSprite _rarityBack;
    private DorviLor.ButtonBase _characterCollider;

    /// <summary>
    /// Passed as the first argument of the TextureManager that loads the character and region
    /// pictures.
    /// </summary>
    private const int PREVIEW_BUFFER = 6;
    private const string DETAIL_PATH = "UI/Details";
    private const string CHARACTER_IMG_PREFIX = "CharDetail_";
    private const string REGION_PATH = "CardsRegionBacks";
    private const string ELEMENT_SPRITE_ID = "Element_";
    private const string CLASS_SPRITE_ID = "Class_";
    private const string ELEMENT_FRAME_SPRITE_ID = "Borde_";
    private const string RARITY_SPRITE_ID = "Rarity_";
    private const string BIG_ELEMENT_SPRITE_ID = "Big_Element_";
    /// <summary>
    /// Built when the component is constructed, so ModelLocator.instance and its bundle storage
    /// must already exist at that point.
    /// </summary>
    private TextureManager _textureManager = new TextureManager(PREVIEW_BUFFER, ModelLocator.instance.bundlesManager.storage, false);

    /// <summary>
    /// Filled in SaveObjectsReferences in the order UR, CR, BR, BL, CL, UL and handed to the card
    /// rarity to style.
    /// </summary>
    private tk2dSprite[] _rarityCorners = new tk2dSprite[6];
    private AssetBundleComponent _badgeIcon;

    public override string PrefabPath
    {
        get { return "Prefabs/Components/CardDetailComponent"; }
    }

    public override void ShowInEditor()
    {
    }

    /// <summary>
    /// Components are resolved through Find&lt;T&gt;, while plain GameObjects use transform.Find
    /// with the full "CardDetailComponent/Content/..." path.
    /// </summary>
    public override void SaveObjectsReferences()
    {
        _rarity = this.Find<RarityStarComponent>("Content/Rarity");
        _labelName = this.Find<LabelComponent>("Content/LabelName");
        _labelClass = this.Find<LabelComponent>("Content/LabelClass");
        _labelSpecialMoveName = this.Find<LabelComponent>("Content/LabelSpecialMoveName");
        _labelSpecialMoveInfo = this.Find<LabelComponent>("Content/LabelSpecialMoveInfo");
        _attackStatComponent = this.Find<StatComponent>("Content/AttackStatComponent");
        _hpStatComponent = this.Find<StatComponent>("Content/HPStatComponent");
        _labelLore = this.Find<LabelComponent>("Content/LabelLore");
        _labelLevel = this.Find<LabelComponent>("Content/LabelLevel");
        _characterPic = transform.Find("CardDetailComponent/Content/characterPic").gameObject;
        _nameFlag = transform.Find("CardDetailComponent/Content/NameFlag").gameObject;
        _locationBack = transform.Find("CardDetailComponent/Content/LocationBack").gameObject;
        _elementIconTop = this.Find<tk2dSprite>("Content/ElementIconTop");
        _elementIconSpecialMove = this.Find<tk2dSprite>("Content/ElementIconSpecialMove");
        _xpBarComponent = this.Find<XPBarComponent>("Content/XPBar");
        _classIcon = this.Find<tk2dSprite>("Content/ClassIcon");
        _rarityIcon = this.Find<tk2dSprite>("Content/RarityIcon");
        _elementFrame = this.Find<tk2dSlicedSprite>("Content/ElementFrame");
        _leftPart = transform.Find("CardDetailComponent/Content/LeftPart").gameObject;
        _rarityFrame = this.Find<tk2dSprite>("Content/RarityFrame/Frame");
        _rarityFrame = this.Find<tk2dSprite>("Content/RarityFrame/Frame");
        _rarityBack = this.Find<tk2dSprite>("Content/RarityBack");
        _badgeIcon = this.Find<AssetBundleComponent>("Content/BadgeIcon");

        _rarityCorners[0] = this.Find<tk2dSprite>("Content/RarityFrame/CornerUR");
        _rarityCorners[1] = this.Find<tk2dSprite>("Content/RarityFrame/CornerCR");
        _rarityCorners[2] = this.Find<tk2dSprite>("Content/RarityFrame/CornerBR");
        _rarityCorners[3] = this.Find<tk2dSprite>("Content/RarityFrame/CornerBL");
        _rarityCorners[4] = this.Find<tk2dSprite>("Content/RarityFrame/CornerCL");
        _rarityCorners[5] = this.Find<tk2dSprite>("Content/RarityFrame/CornerUL");

        _blackCloak = transform.Find("CardDetailComponent/Content/BlackCloak").gameObject;
        _characterCollider = this.Find<DorviLor.ButtonBase>("Content/CharacterCollider");
    }

    public override void ApplyProperties()
    {
        // Reapplying the current lore flag keeps the toggle state across refreshes.
        _labelLore.gameObject.SetActive(_showingLore);
        _blackCloak.SetActive(_showingLore);

        _cardId = Data.CardId;
        // Labels and stats come from Data, but the rarity offset, pictures, tint, rarity icon,
        // rarity frame and badge come from this looked-up card.
        Card card = ModelLocator.instance.Cards.Get(_cardId);

        _rarity.Rarity = Data.Rarity;
        _rarity.gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 1);
        Vector3 rarityOffset = new Vector3(-175, 145, -3);
        // The three listed rarities move the star group 13 units further left. The offset is
        // applied to the star component's parent.
        if (card.Rarity == Rarity.COMMON || card.Rarity == Rarity.UNCOMMON || card.Rarity == Rarity.RARE)
        {
            rarityOffset += new Vector3(-13, 0, 0);
        }
        _rarity.transform.parent.transform.localPosition = rarityOffset;
        _labelName.Text = Data.CardName;
        _labelClass.Text = Data.Class.ToUpper();
        _labelSpecialMoveName.Text = Data.SpecialMoveName.ToUpper();
        _labelSpecialMoveInfo.Text = Data.SpecialMoveInfo;
        // With Level 3 and MaxLevel 10 this shows the localized "Level" text followed by " 3/10".
        _labelLevel.Text = ModelLocator.instance.localizationManager.GetText("CardAttribute", "Level") + " " + Data.Level + "/" + Data.MaxLevel;
        // The "[TextNotFound]" placeholder is shown as empty lore.
        _labelLore.Text = Data.Lore.Equals("[TextNotFound]") ? string.Empty : Data.Lore;
        _attackStatComponent.SetStatComponent(CardStat.Attack, Data.AttackNumber, Data.MaxAttackNumber);
        _attackStatComponent.gameObject.transform.localScale = new Vector3(0.7f, 0.7f, 1);
        _hpStatComponent.SetStatComponent(CardStat.HP, Data.HPNumber, Data.MaxHPNumber);
        _hpStatComponent.gameObject.transform.localScale = new Vector3(0.7f, 0.7f, 1);

        // The picture name is "CharDetail_" followed by the card's AssetsId. The region back and
        // flag use "cardBack" or "cardFlag" followed by RegionBackground.
        ModelLocator.instance.ChangePicture(_textureManager, _characterPic, GetCharacterImageName(card), CardDetailComponent.DETAIL_PATH);
        ModelLocator.instance.ChangePicture(_textureManager, _locationBack, "cardBack" + card.RegionBackground, CardDetailComponent.REGION_PATH);
        ModelLocator.instance.ChangePicture(_textureManager, _nameFlag, "cardFlag" + card.RegionBackground, CardDetailComponent.REGION_PATH);
        _element = Data.Element;
        // For "FIRE" the sprites are "Big_Element_FIRE", "Element_fire" and "Borde_FIRE". Only the
        // special-move icon name is lowercased.
        _elementIconTop.SetSprite(CardDetailComponent.BIG_ELEMENT_SPRITE_ID + _element);
        _elementIconSpecialMove.SetSprite(CardDetailComponent.ELEMENT_SPRITE_ID + _element.ToLower());
        _elementFrame.SetSprite(CardDetailComponent.ELEMENT_FRAME_SPRITE_ID + _element);
        MeshRenderer pictureRenderer = _leftPart.GetComponent<MeshRenderer>();
        // Tints the left panel's material with the HSV value for the card's own element.
        HSVColor.SetColor(pictureRenderer.material, GetColor(card.Element));
        _classIcon.SetSprite(CardDetailComponent.CLASS_SPRITE_ID + Data.Class);
        _rarityIcon.SetSprite(CardDetailComponent.RARITY_SPRITE_ID + card.Rarity.Id);
        card.Rarity.WorkOnCardDetails(_rarityCorners, _rarityFrame, _rarityBack);
        card.SetPowerUpIcon(_badgeIcon);
    }

    /// <summary>
    /// Shows a catalogue card: base stats, level fixed at 1, and the special move description
    /// unformatted.
    /// </summary>
    public void SetCard(Card card)
    {
        Data.CardId = card.Id;
        Data.CardName = card.Name;
        Data.Rarity = card.Rarity.GetStarsCount();
        Data.Element = card.Element;
        Data.Class = card.CardClass;
        Data.AttackNumber = card.Attack;
        Data.MaxAttackNumber = card.MaxAttack;
        Data.HPNumber = card.HitPoints;
        Data.MaxHPNumber = card.MaxHP;
        Data.SpecialMoveName = card.SpecialMove.Name;
        Data.SpecialMoveInfo = card.SpecialMove.Description;
        Data.Level = 1;
        Data.MaxLevel = card.MaxLevel;
        Data.Lore = card.Lore;
        _xpBarComponent.SetWithCard(card);
        ApplyProperties();
    }

    /// <summary>
    /// Shows an owned card: its own attack, HP and level, with the special move description filled
    /// from its targets.
    /// </summary>
    public void SetUserCard(UserCard userCard)
    {
        Data.CardId = userCard.Card.Id;
        Data.CardName = userCard.Card.Name;
        Data.Rarity = userCard.Card.Rarity.GetStarsCount();
        Data.Element = userCard.Card.Element;
        Data.Class = userCard.Card.CardClass;
        Data.AttackNumber = userCard.Attack;
        Data.MaxAttackNumber = userCard.Card.MaxAttack;
        Data.HPNumber = userCard.HitPoints;
        Data.MaxHPNumber = userCard.Card.MaxHP;

        string moveName = userCard.Card.SpecialMove.Name;
        string moveInfo = userCard.Card.SpecialMove.Description;
        // The out parameters replace the values assigned just above.
        UpdateSpecialMoveInfo(userCard, out moveName, out moveInfo);
        Data.SpecialMoveName = moveName;
        Data.SpecialMoveInfo = moveInfo;

        Data.Level = userCard.Level;
        Data.MaxLevel = userCard.Card.MaxLevel;
        Data.Lore = userCard.Card.Lore;
        _xpBarComponent.SetWithUserCard(userCard);
        ApplyProperties();
    }

    /// <summary>
    /// Updates the special move description and name with the card special moves targets.
    /// NOTE: it can have a max of 3.
    /// </summary>
    /// <param name="card">Card.</param>
    /// <param name="moveName">The new special move name.</param>
    /// <param name="moveInfo">The new special move info with the targets effects.</param>
    public static void UpdateSpecialMoveInfo(UserCard card, out string moveName, out string moveInfo)
    {
        SpecialMove specialMove = card.Card.SpecialMove;
        List<SpecialMoveTarget> targetDatas = card.TargetDatas;

        // Builds six String.Format arguments, two per target. The even slots take the absolute
        // formula and the odd slots the duration in rounds. Targets [(-25, 2)] give {0}=25 and
        // {1}=2, and {2}..{5} become "{null}". Targets beyond three are ignored.
        int rowLength = 3;
        int colLength = 2;
        object toFill = "{null}";
        object[] parameters = new object[rowLength * colLength];
        for (int i = 0; i < rowLength; i++)
        {
            bool empty = i >= targetDatas.Count;
            parameters[(i * colLength) + 0] = empty ? toFill : Mathf.Abs(targetDatas[i].formula);
            parameters[(i * colLength) + 1] = empty ? toFill : targetDatas[i].durationInRounds;
        }
        moveName = specialMove.Name;
        // String.Format throws FormatException if the description refers to an index above {5}.
        moveInfo = String.Format(specialMove.Description, parameters);
    }

    public static string GetCharacterImageName(Card card)
    {
        return CHARACTER_IMG_PREFIX + card.AssetsId;
    }

    /// <summary>
    /// Matching is exact and case-sensitive, and each check is independent. An unlisted element
    /// returns a default HSVColor.
    /// </summary>
    private HSVColor GetColor(string element)
    {
        HSVColor color = new HSVColor();

        if (element.Equals("FIRE"))
        {
            color.hue = 150;
            color.saturation = 1f;
            color.brightness = 1f;
        }

        if (element.Equals("LIFE"))
        {
            color.hue = 0;
            color.saturation = 1f;
            color.brightness = 1f;
        }

        if (element.Equals("ELECTRO"))
        {
            color.hue = 110;
            color.saturation = 1f;
            color.brightness = 1f;
        }

        if (element.Equals("WATER"))
        {
            color.hue = 280;
            color.saturation = 0.8f;
            color.brightness = 1f;
        }

        if (element.Equals("VOID"))
        {
            color.hue = 200;
            color.saturation = 0.8f;
            color.brightness = 1f;
        }

        if (element.Equals("ETHER"))
        {
            color.hue = 0;
            color.saturation = 0;
            color.brightness = 1f;
        }

        return color;
    }

    /// <summary>
    /// The caller's delegate binds OnCharacterClick to the character collider button.
    /// </summary>
    public void RegisterButtons(Action<DorviLor.ButtonBase, Action> registerButtonDelegate)
    {
        registerButtonDelegate.Invoke(_characterCollider, OnCharacterClick);
    }

    private void OnCharacterClick()
    {
        // The lore label and the dark overlay are always shown or hidden together.
        _showingLore = !_showingLore;
        _labelLore.gameObject.SetActive(_showingLore);
        _blackCloak.SetActive(_showingLore);
    }
}
