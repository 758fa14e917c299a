/*
 * Lets the player sell cards that are not in the deck. A vertical scroll shows rows of six
 * selectable tiles that share selectedUserCards with the screen. Every toggle recomputes the sell
 * price and the button lock. Selling asks for confirmation through ConfirmSellPopUp when any
 * selected card has three or more stars. It then shows a loader and calls
 * PurchaseProductService.Sell. When that completes, SellEnded records the card count, closes the
 * loader, runs OnCallBack and closes the screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DorviLor;
using RalvoNo;
using IxvoDex.Commons;

public class SellUnitsScreen : RalvoNo.Section {
    /// <summary>
    /// Cards per row. It matches the row width of 570 set in SetScroll, which is six tiles of 95.
    /// </summary>
    private const int TILES_PER_ROW = 6;

    /// <summary>
    /// Invoked after a sale ends, with no null check, so it must be set before a sale can finish.
    /// </summary>
    public Action OnCallBack;

    public BoxCollider TilesCollider;

    private readonly List<SelectableUnitTile> _tiles = new List<SelectableUnitTile>();

    private readonly List<UserCard> selectedUserCards = new List<UserCard>();

    private ButtonComponent _btnSell;
    private ButtonComponent _btnSort;

    private string _sortCriteria = SortCriteriaTypes.Rarity.SortStatName;

    private ScrollableTiles _scroll;
    private bool _scrollCreated;

    /// <summary>
    /// Sorts, reverses, splits into rows of six and reverses each row, the same as the fuse screen,
    /// but keeps every card not in the deck.
    /// </summary>
    private List<List<UserCard>> GetUserCardsWithoutTeam() {
        List<UserCard> allUserCardsWithoutTeam = ModelLocator.instance.UserInfo.GetCardsWithoutDeck();
        SortCriteriaTypes.GetFromValue(_sortCriteria).SortUserCardsByStat(allUserCardsWithoutTeam);
        allUserCardsWithoutTeam.Reverse();
        List<List<UserCard>> cardsSplits = allUserCardsWithoutTeam.Split(TILES_PER_ROW);
        foreach (List<UserCard> userCards in cardsSplits) {
            userCards.Reverse();
        }

        return cardsSplits;
    }

    protected override void RegisterButtons() {
        RegisterButton(_btnSell, OnBtnSellClick);
        RegisterButton(_btnSort, OnBtnSortClick);
    }

    protected override void RegisterUiComponents() {
        RegisterUiInteractiveComponent(() => _scroll);
    }

    protected override void Opening() {
        // With nothing selected yet, the button shows 0 and stays locked.
        RefreshCoins();
    }

    /// <summary>
    /// Unlike the fuse screen, no refresh follows building the scroll. The criterion already used
    /// in the first fill is kept.
    /// </summary>
    protected override void GoOnState() {
        if (GetUserCardsWithoutTeam().Count > 0) {
            SetScroll();
            _scrollCreated = true;
        } else {
            _btnSell.Button.locked = true;
            _btnSort.Button.locked = true;
        }
    }

    private void OnBtnSellClick() {
        if (selectedUserCards.Count > 0) {
            if (HasRareCard(selectedUserCards)) {
                ModelLocator.instance.navigationManager.OpenSection<ConfirmSellPopUp>(delegate(ConfirmSellPopUp confirmSellPopUp) {
                    // In the confirmation branch, the sale only runs if the pop-up calls back.
                    confirmSellPopUp.OnCallBack = DoSell;
                }, false);
            } else {
                DoSell();
            }
        }
    }

    private void OnBtnSortClick() {
        ModelLocator.instance.navigationManager.OpenSection<SelectSortScreen>(delegate(SelectSortScreen selectSortScreen) {
                selectSortScreen.SelectedSortCriteria = _sortCriteria;
                selectSortScreen.ActionOnEnd = OnSortCriteriaSelected;
            }, false
        );
    }

    protected override void SaveObjectsReferences() {
        _btnSell = AbstractComponent.Find<ButtonComponent>("Content/BtnSell", gameObject);
        _btnSort = AbstractComponent.Find<ButtonComponent>("Content/BtnSort", gameObject);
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
            WithMinimumWidth(570).WithMinimumHeight(110).
            WithTilePivot(TilePivot.MiddleLeft).
            Build();

        _scroll = ScrollBuilder.New(this).WithOrientation(ScrollOrientation.Vertical).WithCameraMask(TilesCollider).
            WithPositionOffsetX(50).WithPositionOffsetY(-15).
            BuildScrollableTiles<TileRow, List<UserCard>>(
                GetUserCardsWithoutTeam(),
                delegate(TileRow tileRow, List<UserCard> userCards) {
                    tileRow.FillRow(userCards);
                }, tileRowData
            );
    }
    
    private Component CreateTileRowGameObjectDelegate(TileData tileData) {
        return TileRow.New<SelectableUnitTile, UserCard>(
            delegate(SelectableUnitTile tile, UserCard userCard) {
                tile.Fill(userCard, _sortCriteria,
                    delegate(ButtonBase button, Action action) {
                        RegisterButton(button, delegate {
                            action.Invoke();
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
        SelectableUnitComponent tileSelectableUnitComponent = selectableUnitTile.GetSelectableUnit();
        if (!tileSelectableUnitComponent.IsSelected) {
            SelectUnit(tileSelectableUnitComponent);
        } else {
            UnselectUnit(tileSelectableUnitComponent);
        }
        RefreshCoins();
    }

    private void SelectUnit(SelectableUnitComponent selectableUnitComponent) {
        selectedUserCards.Add(selectableUnitComponent.UserCard);
        selectableUnitComponent.SetSelected();
    }

    private void UnselectUnit(SelectableUnitComponent selectableUnitComponent) {
        selectedUserCards.Remove(selectableUnitComponent.UserCard);
        selectableUnitComponent.SetUnselected();
    }

    public void SortUnits(string sortCriteria) {
        _sortCriteria = sortCriteria;
        _scroll.RefreshEntities(GetUserCardsWithoutTeam());
    }

    public void OnSortCriteriaSelected(string sortCriteria) {
        SortUnits(sortCriteria);
        ForceUpdateTexts();
    }

    private void RefreshCoins() {
        // An empty selection shows 0 without asking the price service.
        if (selectedUserCards.Count == 0) {
            _btnSell.Data.TextTwo = "0";
        } else {
            _btnSell.Data.TextTwo = GetValueInCoins(selectedUserCards).ToString();
        }
        // Only the selection count locks selling; coins play no part here.
        _btnSell.Button.locked = selectedUserCards.Count < 1;
        _btnSell.ApplyProperties();
    }

    private int GetValueInCoins(List<UserCard> userCards) {
        return ModelLocator.instance.PurchaseProductService.SellPrice(userCards);
    }

    private void DoSell() {
        // The loader opens before the request and is closed in SellEnded.
        ModelLocator.instance.navigationManager.OpenLoader("Loading");
        // Passes the live selection list and completes through SellEnded.
        ModelLocator.instance.PurchaseProductService.Sell(selectedUserCards, SellEnded);
    }

    private void SellEnded() {
        // Records the card count after the sale, then closes the loader, runs the caller's
        // callback and closes the screen, in that order.
        ModelLocator.instance.notificationManager.SetPrevStateCards(
            ModelLocator.instance.UserInfo.Cards.Count);
        ModelLocator.instance.navigationManager.CloseCurrentLoader();
        OnCallBack();
        Close();
    }

    /// <summary>
    /// True when any card has three or more stars. For example, stars of 1, 2 and 3 give true. The
    /// loop checks every card even after a match.
    /// </summary>
    private bool HasRareCard(List<UserCard> userCards) {
        bool hasRareCard = false;
        foreach (UserCard userCard in userCards) {
            if (userCard.Card.Rarity.GetStarsCount() >= 3) {
                hasRareCard = true;
            }
        }

        return hasRareCard;
    }
}
