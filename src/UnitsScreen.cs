/*
 * Lets the player edit a five-unit battle team and pick up to five consumable items for battle,
 * using one horizontal scroll and one row of slots in two modes. Opening enters unit mode.
 * Switching modes first sends any pending change through ChangeDeck or ChangeInventory, then
 * disposes the scroll, unregisters tile buttons and destroys slot objects before building the
 * other mode. Tiles come from factory delegates that record them in _unitTiles or _itemTiles, and
 * slot contents are restored in a delayed action that matches saved selections against those
 * tiles. The flags _deckChanged and _inventoryChanged decide whether a save request is sent,
 * behind a loading overlay.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DorviLor;
using RalvoNo;

public class UnitsScreen : RalvoNo.Section
{
	private ButtonComponent _btnManage;
	private ButtonComponent _btnInventory;
	private ButtonComponent _btnSort;
	private ButtonComponent _btnSell;
	/// <summary>
	/// Parent transform for both the five team slots and the five item slots, which are laid out in
	/// the same row.
	/// </summary>
	private GameObject _teamSlotsGameObject;
    public BoxCollider TilesCollider;
    /// <summary>
    /// One scroll shared by both modes; it is disposed and rebuilt on every mode switch, refresh
    /// and manage click.
    /// </summary>
    private ScrollableTiles _scroll;
	/// <summary>
	/// Passed into every tile fill: false while a scroll is being built and true once it exists.
	/// Item tiles filled while it is true subtract stock for potions already sitting in slots.
	/// </summary>
	private bool _scrollCreated = false;
	/// <summary>
	/// Marks the active mode. It tells GoOffState which save to send and tells OnBtnManageClick
	/// whether the inventory mode must be cleared first.
	/// </summary>
	private bool _managingUnits = true;

	/// <summary>
	/// Selects both the order of the unit scroll and the stat shown on unit tiles and team slots.
	/// </summary>
	private string _sortCriteria = SortCriteriaTypes.Rarity.SortStatName;

	/// <summary>
	/// Holders of the five team slot objects, kept so that ClearTeamUnits can destroy them.
	/// </summary>
	private ComponentHolder[] _team = new ComponentHolder[5];
	private readonly List<SelectableUnitTile> _unitTiles = new List<SelectableUnitTile>();
	private readonly List<SelectableItemTile> _itemTiles = new List<SelectableItemTile>();
	/// <summary>
	/// Set by selection edits; only when it is true does ChangeDeck send a request to the deck
	/// service.
	/// </summary>
	private bool _deckChanged = false;
	private bool _inventoryChanged = false;

	/// <summary>
	/// Index is the on-screen slot position; empty slots sit among filled ones, and readers skip
	/// them.
	/// </summary>
	private SelectedUnit[] SelectedUnits = new SelectedUnit[5];
	private SelectableItemComponent[] SelectedPotions = new SelectableItemComponent[5];

	protected override void Opening()
	{
		// Starts in unit mode; _managingUnits is already true, so OnBtnManageClick skips the
		// inventory cleanup.
		var modelLocator = ModelLocator.instance;
		modelLocator.bottomHUD.InsideUnits();
		modelLocator.ShowTopAndBottomBar(this);
		OnBtnManageClick();
	}

    private UserInfo GetUserInfo() {
        return ModelLocator.instance.UserInfo;
    }

    private List<UserCard> GetUserCards() {
        return ModelLocator.instance.UserInfo.Cards;
    }

    protected override void GoOnState()
    {
        base.GoOnState();
        // During the tutorial the tutorial layer is reordered against the top HUD and notified
        // that the units screen was entered.
        if (ModelLocator.instance.tutorialManager.isDoingTutorial)
        {
            ModelLocator.instance.tutorialManager.UpdateScreenZ(ModelLocator.instance.topHUD);
            ModelLocator.instance.tutorialManager.ListenEvent("enterToUnits");
        }
    }

    protected override void RegisterButtons()
	{
		RegisterButton(_btnManage, OnBtnManageClick);
		RegisterButton(_btnInventory, OnBtnInventoryClick);
		RegisterButton(_btnSort, OnBtnSortClick);
		RegisterButton(_btnSell, OnBtnSellClick);
	}

	protected override void RegisterUiComponents()
	{
		// The lambda reads _scroll when it is called, so it always gets the scroll of the current
		// mode; during the tutorial the scroll is not registered at all.
		if (!ModelLocator.instance.tutorialManager.isDoingTutorial)
		{
			RegisterUiInteractiveComponent(() => _scroll);
		}
	}

	public override void SetInteractivity(bool _enabled)
	{
		base.SetInteractivity(_enabled);
		ModelLocator.instance.topHUD.SetInteractivity(_enabled);
		ModelLocator.instance.bottomHUD.SetInteractivity(_enabled);
	}

	protected override void OnBtnBackClicked()
	{
		ModelLocator.instance.navigationManager.OpenSection<MainLandingScreen>(true);
	}

	protected override void SaveObjectsReferences()
	{
		_btnManage = Find<ButtonComponent>("Content/GroupComponent/BtnManage", gameObject);
		_btnInventory = Find<ButtonComponent>("Content/GroupComponent/BtnInventory", gameObject);
		_btnSort = Find<ButtonComponent>("Content/BtnSort", gameObject);
		_btnSell = Find<ButtonComponent>("Content/BtnSell", gameObject);

		_teamSlotsGameObject = transform.Find("Content/TeamSlots").gameObject;
	}

	private void OnBtnManageClick()
	{
		// Leaving inventory mode first saves the item selection and destroys the item slots.
		if (!_managingUnits){ 
			ClearInventoryScreen();
			_managingUnits = true;
		}
		SetPressedButton(_btnManage);
		_btnSell.gameObject.SetActive(true);
		_btnSort.gameObject.SetActive(true);
		// Any existing scroll is dropped so that a fresh unit scroll replaces it.
		if (_scroll != null) {
			_scroll.Dispose ();
			_scrollCreated = false;
		}
		// The scroll is built while _scrollCreated is false; the team slots then schedule the
		// delayed restore, and SortUnits orders the freshly built tiles.
		SetUnitsScroll ();
		SetTeamUnits ();
		_scrollCreated = true;
		SortUnits(_sortCriteria);
	}

	/// <summary>
	/// Rebuilds only the scroll and keeps the team slots. Both callers reach it after ChangeDeck
	/// has run (sell button, info button), so clearing the dirty flag drops nothing that was not
	/// already sent.
	/// </summary>
	private void RefreshUnitsScroll(){
		UnregisterSelectableUnitsButtons ();
		if (_scroll != null) {
			_scroll.Dispose ();
			_scrollCreated = false;
		}
		_unitTiles.Clear ();
		SetUnitsScroll();
		_scrollCreated = true;
		SortUnits (_sortCriteria);
		_deckChanged = false;
	}

	private void OnBtnInventoryClick()
	{
		SetPressedButton(_btnInventory);
		// ClearUnitsScreen saves the deck before the unit slots and tiles are destroyed.
		ClearUnitsScreen ();
		_managingUnits = false;
		SetItemsScroll ();
		SetItemsSlots ();
		_scrollCreated = true;
	}

	private void ClearUnitsScreen(){
		// The save request is only started here; teardown continues without waiting for the
		// service response.
		ChangeDeck ();
		UnregisterSelectableUnitsButtons ();
		if (_scroll != null) {
			_scroll.Dispose ();
			_scrollCreated = false;
		}
		_unitTiles.Clear ();
		ClearTeamUnits ();
		_deckChanged = false;
		_btnSell.gameObject.SetActive (false);
		_btnSort.gameObject.SetActive (false);
	}

	private void ClearInventoryScreen(){
		ChangeInventory ();
		UnregisterSelectableItemButtons ();
		if (_scroll != null) {
			_scroll.Dispose ();
			_scrollCreated = false;
		}
		_itemTiles.Clear ();
		ClearInventorySlots ();
		_inventoryChanged = false;
	}

	private void ClearTeamUnits(){
		// Expects all five entries to have been filled by SetTeamUnits.
		foreach (SelectedUnit unit in SelectedUnits) {
			UnregisterButton (unit.TeamUnitComponent.GetButton ());
		}
		foreach (ComponentHolder componentHolder in _team) {
			GameObjectUtils.Destroy (componentHolder.gameObject);
		}
	}


	private void ClearInventorySlots(){
		// The null check covers the case where inventory mode has never been opened, so no item
		// slots exist yet.
		foreach (SelectableItemComponent potion in SelectedPotions) {
			if (potion != null) {
				UnregisterButton (potion.GetButtonSelection ());
				GameObjectUtils.Destroy (potion.gameObject);
			}
		}
	}

	private void OnBtnSortClick()
	{
		// The sort screen starts on the current criteria and reports the choice back through
		// OnSortCriteriaSelected.
		ModelLocator.instance.navigationManager.OpenSection<SelectSortScreen> (delegate (SelectSortScreen selectSortScreen) {
			selectSortScreen.SelectedSortCriteria = _sortCriteria;
			selectSortScreen.ActionOnEnd = OnSortCriteriaSelected;
		}, false);
	}

	private void OnBtnSellClick()
	{
		// Any pending deck change is saved first; the sell screen opens after the response, or at
		// once if nothing changed.
		ChangeDeck (GoToSellUnits);
	}

	private void GoToSellUnits()
	{
		ModelLocator.instance.navigationManager.OpenSection<SellUnitsScreen> (delegate (SellUnitsScreen sellUnitsScreen) {
			sellUnitsScreen.OnCallBack = OnSellDone;
		}, false);
	}

	private void SetPressedButton(ButtonComponent pressedButton)
	{
		// Locks the pressed tab and sets every other registered button unlocked, so the tab that
		// was left becomes clickable again.
		foreach (var btn in RegisteredButtons)
		{
			btn.locked = btn == pressedButton.Button;
		}
	}

	private void SetTeamUnits()
	{
		// Builds five slots 175 units apart; for example slot i = 2 sits at x = 350.
		for(int i = 0; i < 5 ; i++)
		{
			var teamUnitObj = new GameObject();
			teamUnitObj.name = "TeamUnit" + (i + 1);
			teamUnitObj.transform.parent = _teamSlotsGameObject.transform;
			teamUnitObj.layer = gameObject.layer;
			teamUnitObj.transform.localPosition = Vector3.zero + new Vector3(i * 175, 0f, 0f);
			_team[i] = ComponentHolder.CreateComponentAt<TeamUnitComponent>(teamUnitObj);
			_team[i].gameObject.transform.localScale = new Vector3 (0.8f, 0.8f, 1);
			TeamUnitComponent teamUnitComponent = (TeamUnitComponent)_team[i].GetComponentInstance();
			// The registration wrapper runs the slot's own action first and then the screen's
			// handler. The captured teamUnitComponent is a per-iteration local, so each closure
			// refers to its own slot.
			SelectedUnits [i] = new SelectedUnit (teamUnitComponent, delegate(ButtonBase buttonBase, Action action) {
				RegisterButton (buttonBase, delegate {
					action ();
					OnTeamUnitClick (teamUnitComponent);
				});
			});
		}

		// Deferred so that slot filling can look for matching tiles in _unitTiles.
		MonoBehaviourUtils.ExecuteDelayedAction (SetSelectedUnits);
	}

	private void SetSelectedUnits(){
		// Walks the saved deck in order, and SelectUnit always fills the first empty slot, so deck
		// [A, B] puts A in slot 0 and B in slot 1.
		for (int i = 0; i < GetUserInfo ().DeckCardTeam.Count; i++) {
			SelectableUnitComponent selectedUnit = null;
			for (int j = 0 ; j < _unitTiles.Count; j++) {
				if (GetUserInfo ().DeckCardTeam [i].Id.Equals (_unitTiles [j].GetSelectableUnit ().UserCard.Id)) {
					selectedUnit = _unitTiles [j].GetSelectableUnit ();
					SelectUnit (selectedUnit);
					break;
				}
			}
			// When no tile matched the card, the slot is filled from the user's card list instead,
			// so the card still appears in the team without a highlighted tile.
			if (selectedUnit == null) {
				foreach (UserCard userCard in GetUserCards()) {
					if (GetUserInfo ().DeckCardTeam [i].Id.Equals (userCard.Id)) {
						SelectUnit (userCard);
					}
				}
			}
		}
	}

	private void SelectUnit(UserCard userCard)
	{
		// Fills the first empty slot; if all five are full, nothing happens.
		foreach (SelectedUnit slot in SelectedUnits) {
			if (slot.IsEmpty) {
				slot.FillTeamUnit (userCard, _sortCriteria);
				break;
			}
		}
	}

	private void SelectUnit(SelectableUnitComponent selectableUnitComponent)
	{
        // Same first-empty-slot rule, but the tile is also marked selected so it shows as being in
        // the team.
        foreach (SelectedUnit slot in SelectedUnits)
        {
            if (slot.IsEmpty)
            {
                slot.FillTeamUnit(selectableUnitComponent, _sortCriteria);
                selectableUnitComponent.SetSelectedInManage();
                break;
            }
        }
	}

	private void UnselectUnit(SelectableUnitComponent selectableUnitComponent)
	{
		// Finds the slot by card Id instead of by reference, because a slot and a tile hold
		// separate components for the same card.
		foreach (SelectedUnit slot in SelectedUnits) {
			if (slot.TeamUnitComponent.UserCard.Id.Equals (selectableUnitComponent.UserCard.Id)) {
				slot.TeamUnitComponent.EmptySlot ();
				selectableUnitComponent.SetUnselectedInManage ();
				break;
			}	
		}
	}

    private void UnselectUnit(TeamUnitComponent teamUnitComponent)
    {
        // Empties the slot, then clears the selection mark on the first tile whose card Id
        // matches.
        teamUnitComponent.EmptySlot();
        foreach (SelectableUnitTile tile in _unitTiles)
        {
            if (teamUnitComponent.UserCard.Id.Equals(tile.GetSelectableUnit().UserCard.Id))
            {
                tile.GetSelectableUnit().SetUnselectedInManage();
                break;
            }
        }
    }

	private void OnTeamUnitClick(TeamUnitComponent teamUnitComponent)
	{
        // Removing is allowed only when the slot is filled and at least two units are in the team,
        // so the team never drops below one unit.
        if (!teamUnitComponent.IsEmpty && GetSelectedUserCards().Count > 1)
        {
            UnselectUnit(teamUnitComponent);
            _deckChanged = true;
        }
	}

	private void OnSelectableUnitClick(SelectableUnitTile tile)
	{
		SelectableUnitComponent selectableUnitComponent = tile.GetSelectableUnit ();
		// Toggles membership. Removal uses the same at-least-two rule as OnTeamUnitClick.
		if (!selectableUnitComponent.IsSelected) {
			SelectUnit (selectableUnitComponent);
			_deckChanged = true;
		} else {
            if (GetSelectedUserCards().Count > 1)
            {
                UnselectUnit(selectableUnitComponent);
                _deckChanged = true;
            }
		}
        // Sent on every click, whether or not the team changed.
        ModelLocator.instance.tutorialManager.ListenEvent("changeCharacterClicked");
	}

    private void OnUnitBtnInfoClick(SelectableUnitTile tile) {
        // During the "basic" tutorial the info button acts as a selection click instead of opening
        // details.
        if (ModelLocator.instance.tutorialManager.isDoingTutorial && ModelLocator.instance.tutorialManager.currentTutorial.Equals("basic")) {
            OnSelectableUnitClick(tile);
        } else {
            SelectableUnitComponent selectableUnitComponent = tile.GetSelectableUnit();
            ModelLocator.instance.navigationManager.OpenSection<CardDetailsPopUp>(delegate (CardDetailsPopUp cardDetailsPopUp) {
                cardDetailsPopUp.UserCard = selectableUnitComponent.UserCard;
                // OnSellDone is the popup callback, so the scroll is rebuilt and the unit count
                // text refreshed after the popup reports back.
                cardDetailsPopUp.OnCallBack = OnSellDone;
                if (selectableUnitComponent.IsSelected) {
                    cardDetailsPopUp.UserCardIsInTeam = true;
                }
            }, false);
            ModelLocator.instance.tutorialManager.ListenEvent("characterSelected");
        }
    }

    private void SetUnitsScroll()
    {
		// Every tile the scroll creates goes through CreateSelectableUnitTileDelegate, which
		// records it in _unitTiles.
		var tileData = TileData.TileDataBuilder.New()
			.WithCreateGameObjectDelegate(CreateSelectableUnitTileDelegate)
			.WithMinimumWidth(110)
			.Build();

		_scroll = ScrollBuilder.New(this)
			.WithOrientation(ScrollOrientation.Horizontal)
			.WithCameraMask(TilesCollider)
			.WithPositionOffsetY(-15)
			.BuildScrollableTiles<SelectableUnitTile, UserCard>(GetUserCards(), delegate(SelectableUnitTile tile, UserCard userCard) {
				tile.FillInManage(
					userCard,
					_sortCriteria,
					delegate (ButtonBase buttonBase, Action action) {
						RegisterButton(buttonBase, delegate {
							action();
							OnSelectableUnitClick(tile);
						});
					},
                    delegate(ButtonBase buttonBase, Action action) {
                        RegisterButton(buttonBase, delegate {
                            action();
                            ChangeDeck();
                            OnUnitBtnInfoClick(tile);
                        });
                    },
					SelectedUnits,
					_scrollCreated);

			}, tileData);
        // Scrolling is disabled for the whole tutorial.
        _scroll.EnableScroll = !ModelLocator.instance.tutorialManager.isDoingTutorial;
    }

	private Component CreateSelectableUnitTileDelegate()
	{
        // Recording the tile lets later lookups and button unregistering reach tiles created
        // inside the scroll; callers clear the list whenever the scroll is disposed.
        SelectableUnitTile tile = SelectableUnitTile.New();
        _unitTiles.Add(tile);
		return tile;
	}

	protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
	{
		target["SortCriteria"] = SortCriteriaTypes.GetFromValue(_sortCriteria).LocatorStatName;
		// For example, 23 owned cards with a limit of 50 gives "23/50".
		target["UnitsNumber"] = GetUserCards().Count + "/" + GetUserInfo().CardsLimit;
    }

	private void UnregisterSelectableUnitsButtons()
	{
		// Removes both the info and selection buttons of each tile before the tiles are discarded.
		foreach (SelectableUnitTile tile in _unitTiles)
		{
			SelectableUnitComponent selectableUnitComponent = (SelectableUnitComponent)tile.SelectableUnitComponentHolder.GetComponentInstance();
			UnregisterButton(selectableUnitComponent.GetButtonInfo());
			UnregisterButton(selectableUnitComponent.GetButtonSelection());
		}
	}

	private void UnregisterSelectableItemButtons()
	{
		foreach (SelectableItemTile tile in _itemTiles)
		{
			SelectableItemComponent selectableItemComponent = (SelectableItemComponent)tile.SelectableItemComponentHolder.GetComponentInstance();
			UnregisterButton(selectableItemComponent.GetButtonInfo());
			UnregisterButton(selectableItemComponent.GetButtonSelection());
		}
	}

	protected override void GoOffState()
	{
		// Saves whichever mode is active before the section leaves.
		if (_managingUnits) {
			ChangeDeck ();
		} else {
			ChangeInventory ();
		}
		base.GoOffState();
	}
        private void ChangeDeck(Action onCallBack)
    {
		// Nothing is sent unless the team was edited; then the callback, if any, runs immediately.
		if (_deckChanged)
        {
			// Maps filled slots to consecutive indexes in slot order, so slots [A, empty, C]
			// become {0: A, 1: C}.
			Dictionary<int, UserCard> deck = new Dictionary<int, UserCard> ();
			List<UserCard> selectedUserCards = GetSelectedUserCards ();
			for (int i = 0; i < selectedUserCards.Count; i++) {
				deck [i] = selectedUserCards[i];	
			}
			ModelLocator.instance.navigationManager.OpenLoader("Loading");
			// Reports the deck list from user info alongside the new selection.
			Reporting.ChangeDeckCards(GetUserInfo().GetCardsDeckList().ToArray(), GetSelectedUserCards().ToArray());
			// The loader stays open until the service calls back; OnDeckChanged closes it and then
			// runs the optional follow-up.
			ModelLocator.instance.ModifyDeckTeamService.ModifyDeckTeam(deck, delegate { OnDeckChanged(onCallBack); });
		}
		else if (onCallBack != null)
        {
			onCallBack();
		}
	}

    private void ChangeDeck() {
        ChangeDeck(null);
    }

	private List<UserCard> GetSelectedUserCards(){
		List<UserCard> selectedUserCards = new List<UserCard> ();
		// Returns cards in slot order, skipping empty slots.
		foreach (SelectedUnit selectedUnit in SelectedUnits) {
			if (!selectedUnit.IsEmpty) {
				selectedUserCards.Add (selectedUnit.TeamUnitComponent.UserCard);
			}
		}
		return selectedUserCards;
	}

	private List<SelectedUnit> GetSelectedUnits(){
		List<SelectedUnit> selectedUnits = new List<SelectedUnit> ();
		foreach (SelectedUnit selectedUnit in SelectedUnits) {
			if (!selectedUnit.IsEmpty) {
				selectedUnits.Add (selectedUnit);
			}
		}
		return selectedUnits;
	}

	private void OnDeckChanged(Action onCallBack){
		ModelLocator.instance.navigationManager.CloseCurrentLoader();
		if (onCallBack != null) {
			onCallBack ();
		}
	}

	public void SortUnits(string sortCriteria)
	{
		// Stores the criteria first, because SetSortStat, tile fills and the dynamic text read it.
		// Requires _scroll to exist.
		_sortCriteria = sortCriteria;
		List<SelectedUnit> selectedUnits = GetSelectedUnits ();
		foreach (SelectedUnit slot in selectedUnits) {
			slot.TeamUnitComponent.SetSortStat (sortCriteria);
		}
		List<UserCard> userCards = GetUserCards ();
		// Sorts the user's card list itself, which is the list the scroll and the card lookups
		// read.
		SortCriteriaTypes.GetFromValue(_sortCriteria).SortUserCardsByStat(userCards);
		_scroll.RefreshEntities(userCards);
        _scroll.ResetPosition();
    }

	public void OnSortCriteriaSelected(string sortCriteria)
	{
		SortUnits( sortCriteria);
		// Re-renders texts so that the sort label shows the new criteria.
		ForceUpdateTexts();
	}

	private void OnSellDone()
	{
		// Rebuilds the scroll from the current card list and refreshes the unit count text.
		RefreshUnitsScroll();
		ForceUpdateTexts();
	}

	/// <summary>
	/// Pairs a team slot component with the card placed in it; emptiness is read from the
	/// component, not from SelectedUserCard.
	/// </summary>
	public class SelectedUnit {
		public TeamUnitComponent TeamUnitComponent;
		public UserCard SelectedUserCard;
        public SelectedUnit(TeamUnitComponent teamUnitComponent, Action<ButtonBase, Action> registerButton) {
			this.TeamUnitComponent = teamUnitComponent;
			// Hands the screen's registration wrapper to the slot so that clicks reach
			// OnTeamUnitClick.
			TeamUnitComponent.RegisterButtons (registerButton);
		}

		public void FillTeamUnit(SelectableUnitComponent selectableUnitComponent, string sortCriteria){
			SelectedUserCard = selectableUnitComponent.UserCard;
			TeamUnitComponent.SetUserCard (selectableUnitComponent.UserCard, sortCriteria);
		}

		public void FillTeamUnit(UserCard userCard, string sortCriteria){
			SelectedUserCard = userCard;
			TeamUnitComponent.SetUserCard (userCard, sortCriteria);
		}

		public bool IsEmpty {
			get { return TeamUnitComponent.IsEmpty; }
		}
	}

	public class SelectableItemTile : MonoBehaviour
	{
		/// <summary>
		/// Overwritten by every call to New and read only inside it.
		/// </summary>
		private static GameObject _rootGameObject;

		public ComponentHolder SelectableItemComponentHolder;

		public void Fill(UserPotion userPotion, Action<ButtonBase, Action> registerButtonDelegateForSelection, Action<ButtonBase, Action> registerButtonDelegateForInfo, SelectableItemComponent[] selectedPotions, bool scrollCreated)
		{
			SelectableItemComponent selectableItemComponent = (SelectableItemComponent)SelectableItemComponentHolder.GetComponentInstance();
			selectableItemComponent.SetItemInScroll(userPotion);
			transform.localScale = new Vector3 (1.1f, 1.1f, 1f);
			selectableItemComponent.RegisterButtonSelected(registerButtonDelegateForSelection);
			selectableItemComponent.RegisterButtonInfo(registerButtonDelegateForInfo);
			// Only tiles filled after the scroll exists subtract stock here; on the first build
			// the delayed SetSelectedPotions does it instead.
			if (scrollCreated) {
				RefreshSelection (selectableItemComponent, selectedPotions);
			}
		}

		private void RefreshSelection(SelectableItemComponent selectableItemComponent, SelectableItemComponent[] selectedPotions){
			foreach (SelectableItemComponent potion in selectedPotions) {
				// Subtracts one unit of stock for each filled slot holding the same potion; a
				// potion placed in two slots lowers the tile's stock by two.
				if (potion != null && potion.UserPotion.Potion.Id.Equals (selectableItemComponent.UserPotion.Potion.Id) && !potion.IsEmpty) {
					selectableItemComponent.DecreaseStock ();
				}
			}
		}

		public static SelectableItemTile New()
		{
			// Builds a root object carrying the tile component, with a child object holding the
			// item component.
			_rootGameObject = new GameObject();
			_rootGameObject.name = "SelectableItemTile";
			SelectableItemTile tile = _rootGameObject.AddComponent<SelectableItemTile>();
			var selectableItemGameObj = new GameObject();
			selectableItemGameObj.name = "SelectableItem";
			selectableItemGameObj.transform.parent = _rootGameObject.transform;
			selectableItemGameObj.transform.localPosition = Vector3.zero;
			tile.SelectableItemComponentHolder = ComponentHolder.CreateComponentAt<SelectableItemComponent>(selectableItemGameObj);
			return tile;
		}

		public SelectableItemComponent GetSelectableItem()
		{
			return (SelectableItemComponent)SelectableItemComponentHolder.GetComponentInstance();
		}
	}

	private List<Potion> GetInventory() {
		return ModelLocator.instance.UserInfo.ItemsInventoryForBattle;
	}

	/// <summary>
	/// Converts each consumable entry of potion key to count into a UserPotion; an entry with count
	/// 3 gives Quantity 3.
	/// </summary>
	private List<UserPotion> GetUserItems(){
		List<UserPotion> userPotions = new List<UserPotion> ();
		foreach (KeyValuePair<string, int> article in ModelLocator.instance.UserInfo.GetArticlesWithType(ItemType.CONSUMABLE)) {
			UserPotion userPotion = new UserPotion ();
			userPotion.Potion = ModelLocator.instance.Potions.Get (article.Key);
			userPotion.Quantity = article.Value;
			userPotions.Add (userPotion);
		}
		return userPotions;
	}

	private void SetItemsScroll()
	{
		var tileData = TileData.TileDataBuilder.New()
			.WithCreateGameObjectDelegate(CreateSelectableItemTileDelegate)
			.WithMinimumWidth(110)
			.Build();

		List<UserPotion> userPotions = GetUserItems ();

		// Same layout as the unit scroll, but offset upward by 15 instead of downward.
		_scroll = ScrollBuilder.New(this)
			.WithOrientation(ScrollOrientation.Horizontal)
			.WithCameraMask(TilesCollider)
			.WithPositionOffsetY(15)
			.BuildScrollableTiles<SelectableItemTile, UserPotion>(userPotions, delegate(SelectableItemTile tile, UserPotion userPotion) {
				tile.Fill(
					userPotion,
					delegate (ButtonBase buttonBase, Action action) {
						RegisterButton(buttonBase, delegate {
							action();
							OnSelectableItemClick(tile);
						});
					},
					delegate(ButtonBase buttonBase, Action action) {
						RegisterButton(buttonBase, delegate {
							action();
							OnItemBtnInfoClick(tile);
						});
					},
					SelectedPotions,
					_scrollCreated);

			}, tileData);
	}

	private Component CreateSelectableItemTileDelegate()
	{
		SelectableItemTile tile = SelectableItemTile.New();
		_itemTiles.Add(tile);
		return tile;
	}
	private void SetItemsSlots()
	{
		// Five slots spaced 175 units apart at height 50; for example slot i = 4 sits at x = 700.
		// Clicking a slot empties it.
		for(int i = 0; i < 5 ; i++)
		{
			var itemSlotObj = new GameObject();
			itemSlotObj.name = "ItemSlot" + (i + 1);
			itemSlotObj.transform.parent = _teamSlotsGameObject.transform;
			itemSlotObj.layer = gameObject.layer;
			itemSlotObj.transform.localPosition = Vector3.zero + new Vector3(i * 175, 50f, 0f);
			ComponentHolder itemSlot = ComponentHolder.CreateComponentAt<SelectableItemComponent>(itemSlotObj);
			itemSlot.gameObject.transform.localScale = new Vector3 (1.5f, 1.5f, 1f);
			SelectableItemComponent selectableItemComponent = (SelectableItemComponent)itemSlot.GetComponentInstance();
			SelectedPotions [i] = selectableItemComponent;
			SelectedPotions [i].RegisterButtonSelected (delegate(ButtonBase buttonBase, Action action) {
				RegisterButton (buttonBase, delegate {
					action();
					OnSelectableItemSlotClick (selectableItemComponent);
				});
			});
		}
		// Deferred so that slot filling can look for matching tiles in _itemTiles.
		MonoBehaviourUtils.ExecuteDelayedAction (SetSelectedPotions);
	}

	private void SetSelectedPotions(){
		List<Potion> potions = GetInventory ();
		// Inventory entry i goes into slot i with quantity 1, and the matching tile loses one unit
		// of stock.
		for (int i = 0; i < potions.Count; i++) {
			for (int j = 0 ; j < _itemTiles.Count; j++) {
				if (potions [i].Id.Equals (_itemTiles [j].GetSelectableItem ().UserPotion.Potion.Id)) {
					UserPotion userPotion = new UserPotion ();
					userPotion.Potion = _itemTiles [j].GetSelectableItem ().UserPotion.Potion;
					userPotion.Quantity = 1;
					SelectedPotions [i].SetItemInSlot (userPotion);
					_itemTiles[j].GetSelectableItem().DecreaseStock();
				}
			}
		}
	}

	private void OnSelectableItemClick(SelectableItemTile tile)
	{
		SelectableItemComponent selectableItemComponent = tile.GetSelectableItem ();
		// Clicks on tiles that are out of stock are ignored.
		if (!selectableItemComponent.IsOutOffStock) {
			SelectItem (selectableItemComponent);
		}
	}

	private void OnSelectableItemSlotClick(SelectableItemComponent selectableItemComponent)
	{
		// Empties the slot and returns one unit of stock to the tile with the same potion Id; the
		// dirty flag is set only when such a tile exists.
		selectableItemComponent.EmptySlot ();
		foreach (SelectableItemTile tile in _itemTiles) {
			if (selectableItemComponent.UserPotion.Potion.Id.Equals (tile.GetSelectableItem ().UserPotion.Potion.Id)) {
				tile.GetSelectableItem ().IncreaseStock ();
				_inventoryChanged = true;
			}	
		}
	}

	private void SelectItem(SelectableItemComponent selectableItemComponent)
	{
		// Fills the first empty slot with a single unit; if all slots are full, neither the stock
		// nor the dirty flag changes.
		foreach (SelectableItemComponent slot in SelectedPotions) {
			if (slot != null && slot.IsEmpty) {
				UserPotion userPotion = new UserPotion ();
				userPotion.Potion = selectableItemComponent.UserPotion.Potion;
				userPotion.Quantity = 1;
				slot.SetItemInSlot (userPotion);
				selectableItemComponent.DecreaseStock ();
				_inventoryChanged = true;
				break;
			}
		}
	}

	private void OnItemBtnInfoClick(SelectableItemTile tile) {
		SelectableItemComponent selectableItemComponent = tile.GetSelectableItem();
		ModelLocator.instance.navigationManager.OpenSection<ItemDetailsPopUp>(delegate (ItemDetailsPopUp itemDetailsPopUp) {
			itemDetailsPopUp.Potion = selectableItemComponent.UserPotion.Potion;
		}, false);
	}

	private void ChangeInventory()
	{
		// The dirty flag is not cleared here; ClearInventoryScreen clears it after calling this
		// method.
		if (_inventoryChanged) {
			ModelLocator.instance.navigationManager.OpenLoader ("Loading");
			ModelLocator.instance.ModifyItemInventoryForBattleService.ModifyItemInventory (GetSelectedPotionList(), OnInventoryChanged);
		}
	}

	private void OnInventoryChanged(){
		ModelLocator.instance.navigationManager.CloseCurrentLoader();
	}

	private List<Potion> GetSelectedPotionList(){
		List<Potion> userPotionList = new List<Potion> ();
		// Returns potions in slot order, skipping missing and empty slots.
		for (int i = 0; i < SelectedPotions.Length; i++) {
			if (SelectedPotions [i] != null && !SelectedPotions[i].IsEmpty) {
				userPotionList.Add (SelectedPotions [i].UserPotion.Potion);
			}
		}
		return userPotionList;
	}
}
