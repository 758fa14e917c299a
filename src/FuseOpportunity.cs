/*
 * Pop-up that shows one user card's stats and offers to evolve it. Initialize resolves child
 * components by path and builds a non-interactive TeamTile under the placeholder, so it must run
 * before Opening. ReadingParameters copies the card from a ScreenData into the state, and Opening
 * fills every widget from that card. The evolve button records a metric, sets a flag and closes.
 * GoOffState then opens FuseUnitsScreen with the card as its base.
 */
using System.Collections.Generic;
using UnityEngine;
using DorviLor;
using RalvoNo;

public class FuseOpportunity : PopUpScreen<FuseOpportunity.ScreenState>
{
    /// <summary>
    /// Both metric events are sent through CallMetric with the player's client level attached.
    /// </summary>
    private const string METRIC_OPEN = "estimulos.openEvolveCards";
    private const string METRIC_CLICK = "estimulos.clickEvolveCards";

    /// <summary>
    /// The element name is lowercased and appended to this prefix to form a sprite id. The class
    /// prefix takes the card class as it is.
    /// </summary>
    public const string ELEMENT_SPRITE_ID = "Element_";
    private const string CLASS_SPRITE_ID = "Class_";

    public DorviLor.Button btnEvolve;
    public GameObject tilePlaceHolder;
    public tk2dSprite elementIcon;
    public tk2dSprite classIcon;
    public float characterScale = 1.05f;

    private DorviLor.SectionDefinition _displayerDef;
    private TeamTile _displayer;
    private XPBarComponent _xpBarComponent;
    private StatComponent _attack;
    private StatComponent _hp;
    private RarityStarComponent _rarity;
    private LabelComponent _txtClass;
    private LabelComponent _txtLvl;
    private tk2dSprite _rarityIcon;

    private ModelLocator loc
    {
        get { return ModelLocator.instance; }
    }

    #region Override

    public override void Initialize()
    {
        base.Initialize();
        _attack = RalvoNo.AbstractComponent.Find<StatComponent>("Content/Data/attributes/attack", gameObject);
        _hp = RalvoNo.AbstractComponent.Find<StatComponent>("Content/Data/attributes/hp", gameObject);
        _rarity = RalvoNo.AbstractComponent.Find<RarityStarComponent>("Content/Data/attributes/rarity", gameObject);
        _txtClass = RalvoNo.AbstractComponent.Find<LabelComponent>("Content/Data/attributes/ClassIcon/txtClass", gameObject);
        _txtLvl = RalvoNo.AbstractComponent.Find<LabelComponent>("Content/Data/TilePicCardPH/txtLvl/txtLvl", gameObject);
        _xpBarComponent = RalvoNo.AbstractComponent.Find<XPBarComponent>("Content/Data/TilePicCardPH/XPBar", gameObject);
        _rarityIcon = RalvoNo.AbstractComponent.Find<tk2dSprite>("Content/Data/attributes/RarityIcon", gameObject);
        // The tile prefab is created under the placeholder, on the placeholder's layer. Dispose
        // destroys it through TryDestroyPrefab.
        _displayerDef = loc.CreateSection(tilePlaceHolder, "TeamCharacter", "Prefabs/SinglePlayer/SelectUserCards/TeamTile", tilePlaceHolder.layer);
        _displayer = (TeamTile) _displayerDef.Section;
        _displayer.SetInteractivity(false);
        _displayer.characterScale = characterScale;
    }

    public override void Dispose()
    {
        // The reference is dropped and the prefab destroyed before base.Dispose runs.
        _displayer = null;
        _displayerDef.TryDestroyPrefab();
        _displayerDef = null;
        base.Dispose();
    }

    public override void Reset()
    {
    }
    protected override void BackClicked()
    {
        Close();
    }

    protected override void ReadingParameters(object parameters)
    {
        base.ReadingParameters(parameters);
        // The cast throws if the parameters are not a ScreenData. A null gives a null data and
        // then fails on the next line.
        ScreenData data = (ScreenData) parameters;
        stateData.userCard = data.userCard;
    }

    protected override ScreenState GetNewStateData()
    {
        return new ScreenState();
    }

    protected override void Opening()
    {
        base.Opening();
        CallMetric(METRIC_OPEN);
        _displayer.Fill(stateData.userCard, false);
        // The tile's own text container is hidden, because this screen shows level and class
        // through its own labels.
        _displayer.textContainer.SetActive(false);
        _xpBarComponent.SetWithUserCard(stateData.userCard);
        elementIcon.SetSprite(ELEMENT_SPRITE_ID + stateData.userCard.Card.Element.ToLower());
        classIcon.SetSprite(CLASS_SPRITE_ID + stateData.userCard.Card.CardClass);
        _attack.SetStatComponent(CardStat.Attack, stateData.userCard.Attack, stateData.userCard.Card.MaxAttack);
        _hp.SetStatComponent(CardStat.HP, stateData.userCard.HitPoints, stateData.userCard.Card.MaxHP);
        _rarity.Rarity = stateData.userCard.Card.Rarity.GetStarsCount();

        // Default offset for the rarity stars. For common, uncommon and rare cards it moves 13
        // left, to (105, 6, -5). The change is applied to the parent of the rarity component.
        var pos = new UnityEngine.Vector3(118, 6, -5);
        if (stateData.userCard.Card.Rarity == Rarity.COMMON ||
            stateData.userCard.Card.Rarity == Rarity.UNCOMMON ||
            stateData.userCard.Card.Rarity == Rarity.RARE)
        {
            pos += new UnityEngine.Vector3(-13, 0, 0);
        }

        _rarity.transform.parent.transform.localPosition = pos;
        _rarityIcon.SetSprite("Rarity_" + stateData.userCard.Card.Rarity.Id);
        _txtClass.Text = stateData.userCard.Card.CardClass.ToUpper();
        // For example, level 12 of a card with max level 40 shows "12 / 40".
        _txtLvl.Text = stateData.userCard.Level + " / " + stateData.userCard.Card.MaxLevel;
    }

    private void CallMetric(string eventName)
    {
        // The payload is a flat key/value array: the key "clientLvl" followed by its value.
        loc.MetricEvent(eventName, new object[]  { "clientLvl", loc.UserInfo.ClientLevel });
    }

    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {
        base.FillDynamicTextsParameters(target);
        target["name"] = stateData.userCard.Card.Name;
        string element = stateData.userCard.Card.Element.ToUpper();
        // The uppercased element is used as the localization key within this screen's Id.
        target["elementName"] = loc.localizationManager.GetText(Id, element);
    }
    #endregion Override

    protected override void RegisterButtons()
    {
        base.RegisterButtons();
        RegisterButton(btnEvolve, Evolve);
    }

    private void Evolve()
    {
        CallMetric(METRIC_CLICK);
        // The flag is read in GoOffState, so the fuse screen opens only after this pop-up has
        // closed.
        stateData.evolve = true;
        Close();
    }

    protected override void GoOffState()
    {
        if (stateData.evolve)
        {
            // The callback passes the card to the new screen as its base card.
            ModelLocator.instance.navigationManager.OpenSection<FuseUnitsScreen>(fuseUnitsScreen =>
            {
                fuseUnitsScreen.BaseUserCard = stateData.userCard;
            }, false, null);
        }
        base.GoOffState();
    }

    public class ScreenState
    {
        public UserCard userCard;
        public bool evolve;
    }

    public class ScreenData
    {
        public UserCard userCard;
    }
}
