/*
 * Lets the player pick cards to fuse into BaseUserCard. A vertical scroll shows rows of four
 * selectable tiles, built from the user's cards outside the deck minus the base card and sorted by
 * the current criterion. Each tile click toggles the card in selectedUserCards and reruns the
 * fusion simulation, which refreshes the cost, the fuse button lock, the level label and the XP
 * bar. The sort button opens SelectSortScreen, whose end callback stores the new criterion and
 * rebuilds the scroll contents. Fusing opens the fusion animation section with the base and
 * selected cards, then closes this screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DorviLor;
using RalvoNo;
using IxvoDex.Commons;

public class FuseUnitsScreen : RalvoNo.Section {
    /// <summary>
    /// Cards per row. It matches the row width of 380 set in SetScroll, which is four tiles of 95.
    /// </summary>
    private const int TILES_PER_ROW = 4;
    
    public UserCard BaseUserCard;

    public Action OnCallBack;

    public BoxCollider TilesCollider;

    /// <summary>
    /// Passed to every tile in Fill, so tiles redrawn after a scroll refresh can show their
    /// selection again.
    /// </summary>
    private readonly List<UserCard> selectedUserCards = new List<UserCard>();

    private ButtonComponent _btnFuse;
    private ButtonComponent _btnSort;

    /// <summary>
    /// Kept as the sort key string and resolved through SortCriteriaTypes.GetFromValue wherever it
    /// is needed.
    /// </summary>
    private string _sortCriteria = SortCriteriaTypes.Rarity.SortStatName;

    private CardFusionData _cardFusionData;
    private LabelComponent _labelLevel;
    private TeamUnitComponent _teamUnitComponent;
    private CardXPBar _xpBar;
    private XPBarComponent _xpBarComponent;
    private CardXPBar _simulatedXpBar;

    private ScrollableTiles _scroll;
    /// <summary>
    /// Stays false while SetScroll first fills the tiles, so selection is only reapplied on later
    /// fills.
    /// </summary>
    private bool _scrollCreated;

    protected override void RegisterButtons() {
        RegisterButton(_btnFuse, OnBtnFuseClick);
        RegisterButton(_btnSort, OnBtnSortClick);
    }

    protected override void RegisterUiComponents() {
        RegisterUiInteractiveComponent(() => _scroll);
    }

    /// <summary>
    /// The sorted list is reversed before splitting, and each chunk is reversed after. The order of
    /// the list is reversed before rows are cut, while each row's own card order is restored.
    /// </summary>
    private List<List<UserCard>> GetUserCardsWithoutTeamAndBaseUserCard() {
        List<UserCard> allUserCardsWithoutTeam = ModelLocator.instance.UserInfo.GetCardsWithoutDeck();
        // Removes by equality, so the base card cannot be picked as its own material. If the base
        // card is absent, nothing happens.
        allUserCardsWithoutTeam.Remove(BaseUserCard);
        SortCriteriaTypes.GetFromValue(_sortCriteria).SortUserCardsByStat(allUserCardsWithoutTeam);
        allUserCardsWithoutTeam.Reverse();
        List<List<UserCard>> cardsSplits = allUserCardsWithoutTeam.Split(TILES_PER_ROW);
        foreach (List<UserCard> userCards in cardsSplits) {
            userCards.Reverse();
        }
        return cardsSplits;
    }

    /// <summary>
    /// Shows the base card's present level over its max, then runs the simulation with the current
    /// selection. With nothing selected, the fuse button starts locked.
    /// </summary>
    protected override void Opening() {
        _teamUnitComponent.Data.ShowSpecialMove = false;
        _teamUnitComponent.SetUserCard(BaseUserCard, _sortCriteria);
        _labelLevel.Text = BaseUserCard.Level + "/" + BaseUserCard.Card.MaxLevel;
        _xpBarComponent.SetWithUserCard(BaseUserCard);
        RefreshCardFusionData();
        if (ModelLocator.instance.tutorialManager.isDoingTutorial) {
            ModelLocator.instance.tutorialManager.UpdateScreenZ(this);
        }
    }
    
    protected override void GoOnState() {
        // The scroll is built only when there is at least one row. Otherwise both buttons are
        // locked and _scroll stays unset.
        if (GetUserCardsWithoutTeamAndBaseUserCard().Count > 0) {
            SetScroll();
            _scrollCreated = true;
            // Refreshes the new scroll with the same criterion, so the fills that follow run with
            // _scrollCreated true.
            SortUnits(_sortCriteria);
        } else {
            _btnFuse.Button.locked = true;
            _btnSort.Button.locked = true;
        }
    }

    protected override void SaveObjectsReferences() {
        _btnFuse = AbstractComponent.Find<ButtonComponent>("Content/BtnFuse", gameObject);
        _btnSort = AbstractComponent.Find<ButtonComponent>("Content/BtnSort", gameObject);
        _labelLevel = AbstractComponent.Find<LabelComponent>("Content/LabelLevel", gameObject);
        _teamUnitComponent = AbstractComponent.Find<TeamUnitComponent>("Content/TeamUnitComponent", gameObject);
        _xpBarComponent = AbstractComponent.Find<XPBarComponent>("Content/XPBar", gameObject);
    }

    protected override void FillDynamicTextsParameters(Dictionary<string, object> target) {
        target["SortCriteria"] = SortCriteriaTypes.GetFromValue(_sortCriteria).LocatorStatName;
    }

    private void SetScroll() {
        TileData tileData = TileData.TileDataBuilder.New().
            WithCreateGameObjectDelegate(SelectableUnitTile.New).
            WithMinimumWidth(95).
            Build();
        
        TileData tileRowData = TileData.TileDataBuilder.New().
            WithCreateGameObjectDelegate(() => CreateTileRowGameObjectDelegate(tileData)).
            WithMinimumWidth(380).WithMinimumHeight(110).
            WithTilePivot(TilePivot.MiddleLeft).
            Build();

        _scroll = ScrollBuilder.New(this).WithOrientation(ScrollOrientation.Vertical).WithCameraMask(TilesCollider).
            WithPositionOffsetX(50).WithPositionOffsetY(-15).
            BuildScrollableTiles<TileRow, List<UserCard>>(
                GetUserCardsWithoutTeamAndBaseUserCard(),
                delegate(TileRow tileRow, List<UserCard> userCards) {
                    tileRow.FillRow(userCards);
                }, tileRowData
            );
    }

    private Component CreateTileRowGameObjectDelegate(TileData tileData) {
        return TileRow.New<SelectableUnitTile, UserCard>(
            delegate(SelectableUnitTile tile, UserCard userCard) {
                tile.Fill(
                    userCard, _sortCriteria,
                    delegate(ButtonBase button, Action action) {
                        RegisterButton(button, delegate {
                            action.Invoke();
                            // Runs after the tile's own action, so the toggle reads IsSelected as
                            // that action left it.
                            OnSelectableUnitClick(tile);
                        });
                    },
                    selectedUserCards, _scrollCreated
                );
            },
            delegate(SelectableUnitTile tile, TileData userCard) {
                tile.FillEmpty(tileData);
            },
            TILES_PER_ROW, tileData
        );
    }

    private void OnSelectableUnitClick(SelectableUnitTile selectableUnitTile) {
        // The tutorial event fires on every tile click, before the toggle.
        ModelLocator.instance.tutorialManager.ListenEvent("sacrificeSelected");

        SelectableUnitComponent tileSelectableUnitComponent = selectableUnitTile.GetSelectableUnit();
        if (!tileSelectableUnitComponent.IsSelected) {
            SelectUnit(tileSelectableUnitComponent);
        } else {
            UnselectUnit(tileSelectableUnitComponent);
        }
        
        // The simulation runs again after every select or unselect.
        RefreshCardFusionData();
    }

    private void SelectUnit(SelectableUnitComponent selectableUnitComponent) {
        selectedUserCards.Add(selectableUnitComponent.UserCard);
        selectableUnitComponent.SetSelected();
    }

    private void UnselectUnit(SelectableUnitComponent selectableUnitComponent) {
        selectedUserCards.Remove(selectableUnitComponent.UserCard);
        selectableUnitComponent.SetUnselected();
    }
    
    private void OnBtnFuseClick() {
        // The tutorial event fires even when nothing is selected. Fusion needs at least one
        // selected card.
        ModelLocator.instance.tutorialManager.ListenEvent("fusionConfirmed");

        if (selectedUserCards.Count > 0) {
            DoFusion();
            // Closes right after requesting the animation section.
            Close();
        }
    }
    
    private void OnBtnSortClick() {
        ModelLocator.instance.navigationManager.OpenSection<SelectSortScreen>(delegate(SelectSortScreen selectSortScreen) {
                selectSortScreen.SelectedSortCriteria = _sortCriteria;
                selectSortScreen.ActionOnEnd = OnSortCriteriaSelected;
            }, false
        );
    }
    
    /// <summary>
    /// The texts are refreshed after sorting, so FillDynamicTextsParameters reads the new
    /// criterion.
    /// </summary>
    public void OnSortCriteriaSelected(string sortCriteria) {
        SortUnits(sortCriteria);
        ForceUpdateTexts();
    }

    public void SortUnits(string sortCriteria) {
        _sortCriteria = sortCriteria;
        _scroll.RefreshEntities(GetUserCardsWithoutTeamAndBaseUserCard());
    }

    private void RefreshCardFusionData() {
        // Receives a fresh array of the selected cards. Its result drives both the coin and the
        // level refreshes.
        _cardFusionData = ModelLocator.instance.CardFusionService.GetXpForSimulatedCardFusion(BaseUserCard, selectedUserCards.ToArray());
        RefreshCoinsAndSprite();
        RefreshXPBarAndLevel();
    }

    private void RefreshCoinsAndSprite() {
        _btnFuse.Data.TextTwo = _cardFusionData.FusionCost.ToString();
        // Locked when soft currency is below the cost or nothing is selected. For example, a cost
        // of 500 with 400 coins locks the button.
        _btnFuse.Button.locked = ModelLocator.instance.UserInfo.SoftCurrency < _cardFusionData.FusionCost || selectedUserCards.Count < 1;
        _btnFuse.ApplyProperties();
    }

    private void RefreshXPBarAndLevel() {
        _labelLevel.Text = _cardFusionData.FinalLevel + "/" + BaseUserCard.Card.MaxLevel;
        // The stroke turns cyan when the simulated level differs from the present one. For
        // example, level 5 simulated to 7 shows the 7 over the max in cyan, while no change shows
        // black.
        if (BaseUserCard.Level != _cardFusionData.FinalLevel) {
            _labelLevel.Data.StrokeColor = Color.cyan;
        } else {
            _labelLevel.Data.StrokeColor = Color.black;
        }
        _labelLevel.ApplyProperties();
        _xpBarComponent.ChangeForSimulation(BaseUserCard, _cardFusionData.FinalXP, _cardFusionData.FinalLevel);
    }
    
    private void DoFusion() {
        // Hands the base card, a copy of the selection and the simulated cost to the fusion
        // animation.
        ModelLocator.instance.navigationManager.OpenSection(Main.FusionAnimation,
            new CardEvolvingAnimation.ScreenData(null, BaseUserCard, selectedUserCards.ToArray(), _cardFusionData.FusionCost, null)
        );
    }
}
