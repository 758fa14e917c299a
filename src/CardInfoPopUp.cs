/*
 * Full card info screen with back navigation, an XP bar, an embedded detail tile and fuse and
 * evolve buttons. Initialize builds the XP bar and instantiates the CardDetailTile prefab under
 * detailsPH, and Dispose destroys it again. ReadingParameters copies either a bare UserCard or a
 * PopUpData into stateData, and Opening then shows stateData.card. Back returns to prevSection
 * with data shaped for that section. Fuse opens FusionScreen, and evolve stays locked, so tapping
 * it only opens a coming-soon section.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DorviLor;

public class CardInfoPopUp : ScreenWithBack<CardInfoPopUp.CardInfoPopUpState>
{
    public Button btnEvolve;
    public Button btnFuse;

    public GameObject detailsPH;
    public tk2dSlicedSprite xpBar;

    private string _moveName;
    private string _moveInfo;
    private CardXPBar _xpBar;
    private SectionDefinition _detailsDisplayerDef;
    private CardDetailTile _detailsDisplayer;

    protected override bool shouldHideBack
    {
        get { return false; }
    }

    protected ModelLocator loc
    {
        get { return ModelLocator.instance; }
    }

    /// <summary>
    /// The card on screen plus the list context and origin needed to go back to the previous
    /// section.
    /// </summary>
    public class CardInfoPopUpState
    {
        public UserCard card;
	    public UserCard nextCard;
        public int currentCardIndex;
        public string prevSection;
        public SinglePlayerGameData battleData;
        public PopupPicCardScreen.SortMode sortMode;
        public List<UserCard> cardsList;
        public List<UserCard> evolvedCards;
        public List<UserCard> totalCards;
    }

    /// <summary>
    /// The two short constructors default to the whole user collection, an index from IndexOf (-1
    /// if the card is absent), Acquired sort order and no special tile.
    /// </summary>
    public class PopUpData
    {
        public string prevSection;
        public SinglePlayerGameData battleData;
        public UserCard currentCard;
        public int currentCardIndex;
        public List<UserCard> cardsList;
        public List<UserCard> totalCards;
        public TilePicCardScreen.SpecialTileInfo specialTile;
        public PopupPicCardScreen.SortMode sortMode;

        public PopUpData(string prevSection, UserCard card, SinglePlayerGameData battleData) :
            this(prevSection, card, ModelLocator.instance.UserInfo.Cards.IndexOf(card),
                PopupPicCardScreen.SortMode.Acquired, ModelLocator.instance.UserInfo.Cards,
                ModelLocator.instance.UserInfo.Cards, null, battleData)
        {
        }

        /// <summary>
        /// Same as the constructor above but with null battle data.
        /// </summary>
        public PopUpData(string prevSection, UserCard card) :
            this(prevSection, card, ModelLocator.instance.UserInfo.Cards.IndexOf(card),
                PopupPicCardScreen.SortMode.Acquired,
                ModelLocator.instance.UserInfo.Cards, ModelLocator.instance.UserInfo.Cards, null, null)
        {
        }

        public PopUpData(string prevSection, UserCard currentCard, int currentCardIndex,
            PopupPicCardScreen.SortMode sortMode, List<UserCard> cardsList,
            List<UserCard> totalCards, TilePicCardScreen.SpecialTileInfo specialTile, SinglePlayerGameData battleData)
        {
            this.sortMode = sortMode;
            this.prevSection = prevSection;
            this.currentCard = currentCard;
            this.currentCardIndex = currentCardIndex;
            this.cardsList = cardsList;
            this.totalCards = totalCards;
            this.specialTile = specialTile;
            this.battleData = battleData;
        }
    }

    public override void Reset()
    {
    }
    
    public override void Initialize()
    {
        base.Initialize();
        _xpBar = new CardXPBar(xpBar);

        // The detail tile is created under detailsPH, on that object's layer; Dispose must destroy
        // it through _detailsDisplayerDef.
        _detailsDisplayerDef = loc.CreateSection(detailsPH, "PopUpCardDetail",
            "Prefabs/SinglePlayer/CarDetail/CardDetailTile", detailsPH.layer);
        _detailsDisplayer = (CardDetailTile) _detailsDisplayerDef.Section;
    }

    public override void Dispose()
    {
        _detailsDisplayerDef.TryDestroyPrefab();
        base.Dispose();
    }

    public override void SetInteractivity(bool enabled)
    {
        base.SetInteractivity(enabled);
        // The embedded tile is its own section, so interactivity has to be forwarded to it
        // explicitly.
        _detailsDisplayer.SetInteractivity(enabled);
    }
    
    protected override void RegisterButtons()
    {
        base.RegisterButtons();
        RegisterButton(btnFuse, FuseCard);
        RegisterButton(btnEvolve, EvolveCard);
        // Taps on the locked evolve button go to ShowEvolveComingSoon, and ShowCard relocks the
        // button for every card shown.
        btnEvolve.onTapLocked = ShowEvolveComingSoon;
        btnEvolve.locked = true;
    }

    protected override CardInfoPopUpState GetNewStateData()
    {
        return new CardInfoPopUpState();
    }

    protected override void ReadingParameters(object parameters)
    {
        base.ReadingParameters(parameters);

        // A bare UserCard means the screen was opened from the collection. The card and its index
        // are both set here.
        if (parameters is UserCard)
        {
            stateData.card = parameters as UserCard;
            stateData.totalCards = loc.UserInfo.Cards;
            stateData.cardsList = stateData.totalCards;
            // cardsList and totalCards are the same list instance here, and the index is -1 if the
            // card is not in the collection.
            stateData.currentCardIndex = stateData.cardsList.IndexOf(parameters as UserCard);
            stateData.prevSection = "Collection";
        }
        else
        {
            // Any parameter other than a UserCard is cast to PopUpData, so a different type throws
            // InvalidCastException.
            PopUpData data = (PopUpData) parameters;
            stateData.currentCardIndex = data.currentCardIndex;
            stateData.card = data.currentCard;
            stateData.cardsList = data.cardsList;
            stateData.totalCards = data.totalCards;
            stateData.prevSection = data.prevSection;
            stateData.sortMode = data.sortMode;

            // Battle data is only overwritten when provided, so an earlier value in stateData
            // survives otherwise.
            if (data.battleData != null)
            {
                stateData.battleData = data.battleData;
            }
        }
    }

    /// <summary>
    /// Returns the entries of evolvedList whose Id appears in cardsList, in cardsList order and
    /// taking the first match for each; for ids cardsList [3,1] and evolved [1,2,3] the result is
    /// [3,1].
    /// </summary>
    private List<UserCard> FilterEvolved(List<UserCard> evolvedList, List<UserCard> cardsList)
    {
        List<UserCard> filteredEvolved = new List<UserCard>();
        foreach (UserCard current in cardsList)
        {
            foreach (UserCard card in evolvedList)
            {
                if (card.Id == current.Id)
                {
                    filteredEvolved.Add(card);
                    break;
                }
            }
        }

        return filteredEvolved;
    }

    protected override void BackClicked()
    {
        // The wave popup is rebuilt from the battle data; any other origin gets the card, sort
        // mode and full list so the picker can restore its state.
        if (stateData.prevSection == "PopupLocationWave")
        {
            GoToSection(stateData.prevSection, new PopUpLocationWaveScreenData
            {
                wavesData = stateData.battleData,
                callback = null
            });
        }
        else
        {
            GoToSection(stateData.prevSection, new PopupPicCardScreen.ScreenData(stateData.card, stateData.sortMode, stateData.totalCards));
        }
    }

    private void FuseCard()
    {
        loc.tutorialManager.ListenEvent("fuseClicked");
        // The metric is recorded before leaving, and the fusion screen starts with an empty list
        // of UserCards.
        EvolveCardScreen.CallMetric("collection.cardEvolutionStart", stateData.card);
        GoToSection("FusionScreen", new EvolveCardScreen.ScreenData(stateData.prevSection, stateData.card,
            new List<UserCard>(), stateData.battleData, stateData.sortMode));
    }

    private void EvolveCard()
    {
    }

    private void ShowEvolveComingSoon()
    {
        GoToSection("EvolutionComingSoon");
    }

    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {
        base.FillDynamicTextsParameters(target);

        if (stateData.card == null)
        {
            return;
        }

        // At the level limit the text is the localized "Common.Max"; otherwise it reads level/max,
        // for example "7/30". With no card the key is left unset.
        target["level"] = stateData.card.ReachLevelLimit ? loc.localizationManager.GetText("Common.Max") : stateData.card.Level + "/" + stateData.card.Card.MaxLevel;
    }

    private void ShowCard(UserCard card)
    {
        stateData.card = card;
		_xpBar.ChangeCard(card);
        _detailsDisplayer.Fill(card);
        btnEvolve.locked = true;
        // Fuse is locked once the card reaches its level limit.
        btnFuse.locked = card.ReachLevelLimit;
        // Texts are refreshed so the level parameter reflects the newly shown card.
        ForceUpdateTexts();
    }

    protected override void Opening()
    {
        base.Opening();
		ShowCard(stateData.card);
    }
}
