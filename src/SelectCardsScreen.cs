/*
 * Shows the five card slots of a single-player battle setup in a scrollable carousel and unlocks
 * continue only with at least one card. The battle configuration arrives as parameters and fills
 * the tiles on opening; removing a card updates that configuration and refills every slot. Back
 * returns to the previous PvP screen or the region map, and continue passes the same configuration
 * on.
 */
using System;
using UnityEngine;
using DorviLor;

public class SelectCardsScreen : ScreenWithTiles<SelectCardsScreenState, TileSelectCardScreen> {

    public const int TOTAL_CARDS = 5;
    public const int MIN_CARDS_NEEDED = 1;
    public const string TILE_SELECT_CARD_ID = "TileSelectCard";
    public const string TILE_SELECT_CARD_PREFAB_PATH = "Prefabs/SinglePlayer/SelectCards/TileSelectCard";

    public tk2dBaseSprite insideContinue;
    public DorviLor.Button btnContinue;
    public Carousel selectionCarousel;
    private TextureManager _textureManager;

    protected override bool shouldShowTopHud
    {
        get
        {
            return false;
        }
    }

    protected override bool shouldHideBack
    {
        get
        {
            return false;
        }
    }

    public override void Initialize () {
        // One TextureManager is shared by all tiles, handed to each in CreateSelectionIcons.
        _textureManager = new TextureManager(10, loc.bundlesManager.storage, true);
        base.Initialize();
    }

    protected override void ReadingParameters(object parameters)
    {
        stateData.battleConfig = (SinglePlayerGameData)parameters;
    }

    protected override SelectCardsScreenState GetNewStateData()
    {
        return new SelectCardsScreenState();
    }
    protected override void CreateTiles ()
    {
        CreateSelectionIcons(TOTAL_CARDS);
    }

    protected void CreateSelectionIcons(int amount)
    {
        // One row of amount tiles; each is wired to this screen's select, clear and view handlers,
        // and the carousel gets their objects in the same order, so a tile's carousel index
        // matches its slot.
        _tiles = new TilesCreator<TileSelectCardScreen>(1, amount, TILE_SELECT_CARD_ID, TILE_SELECT_CARD_PREFAB_PATH, tilesLayer, iconsSpacing, Vector2.zero);

        GameObject[] _tilesGameObjects = new GameObject[amount];
        for (int i = 0; i < amount; ++i)
        {
            TileSelectCardScreen newTile = _tiles.GetTile(0, i);
            _tilesGameObjects[i] = newTile.gameObject;
            newTile.onSelectCardClicked = SelectCard;
            newTile.clearCardClicked = DeseleactCard;
            newTile.textureManager = _textureManager;
            newTile.onViewCardClicked = ViewCard;
        }

        selectionCarousel.tiles = _tilesGameObjects;
    }

    public override void Reset()
    {
        base.Reset();
        
    }

    protected override void Opening()
    {
        base.Opening();
        FillSelectedCards(stateData.battleConfig.playerCards);    
        
    }
    
    protected override void RegisterButtons ()
    {
        base.RegisterButtons ();
        RegisterButton(btnContinue, ContinueClicked);
    }

    protected override void BackClicked()
    {
        // Goes to the previous PvP screen when the configuration names one, otherwise to the
        // region map with the same configuration, which places the avatar at its location.
        if (stateData.battleConfig.prevPvPScreen != null) {
            GoToSection(stateData.battleConfig.prevPvPScreen, stateData.battleConfig.prevPvPScreenData);
        } else {
            GoToSection("RegionMap", stateData.battleConfig);
        }
    }

    private void ContinueClicked()
    {
        GoToSection("next", stateData.battleConfig);
    }

    private void SelectCard()
    {
        SetInteractivity(false);
        // Interactivity, including carousel scrolling, is turned off before the 0.1 second wait.
        Waiter.Instance.Wait(TimeSpan.FromSeconds(0.1), gameObject, GoToSelectCard);
    }

    public void GoToSelectCard()
    {

    }

    private void FillSelectedCards(UserCard[] cards) {
        UpdateContinueState(cards);

        // Slots past the card array are cleared and cards past TOTAL_CARDS are not shown; e.g. two
        // cards fill slots 0 and 1 and clear 2 to 4.
        for (int i = 0; i < TOTAL_CARDS; i++) {
            if ((cards != null) && (i < cards.Length)) {
                FillCard(i, cards[i]);
            } else {
                ClearCard(i);
            }
        }
    }

    private void UpdateContinueState(UserCard[] cards) {
        // With MIN_CARDS_NEEDED at 1, a null or empty list shows the grey sprite and locks
        // continue.
        if (cards == null || cards.Length < MIN_CARDS_NEEDED) {
            insideContinue.SetSprite("btnGreySpikes");
            btnContinue.locked = true;
        } else {
            insideContinue.SetSprite("btnGreenPikes");
            btnContinue.locked = false;
        }
    }

    private void FillCard(int cardIndex, UserCard data) {
        _tiles.GetTile(0, cardIndex).Fill(data);
    }

    private void ClearCard(int cardIndex) {
        _tiles.GetTile(0, cardIndex).Clear();
    }

    private void DeseleactCard(UserCard card) {
        var cardList = stateData.battleConfig;
        // The card is removed from the shared configuration itself, and the slots are refilled
        // from its updated playerCards.
        SinglePlayerGameData.RemoveCard(cardList, card);
        UpdateContinueState(cardList.playerCards);
        FillSelectedCards(stateData.battleConfig.playerCards);
    }

    private void ViewCard(TileSelectCardScreen tile)
    {
        // Scrolls the carousel to the tile's position, which matches its slot index.
        selectionCarousel.GoToTile(selectionCarousel.tiles.IndexOf(tile.gameObject));
    }

    public override void SetInteractivity(bool enabled) {
        base.SetInteractivity(enabled);
        selectionCarousel.enableScroll = enabled;
    }
}
