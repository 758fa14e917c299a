/*
 * Runs a paged card grid with several modes: browsing the player's units, picking cards into a
 * save list supplied by the caller, choosing the five-slot deck, and selling. ReadingParameters
 * turns a ScreenData or a UserCard into the shared PopupPicCardScreenState, and SortCards builds
 * the shown list from that state. The base scroll screen pulls the list through GetFillData and
 * FillTile. Tile clicks add or remove cards in the state's save list, and RefreshVisualData then
 * redraws the check, texts and buttons. Continue and back route by mode: to the deck service, a
 * sell confirmation, the wave popup when battle data is set, or a SelectionResult sent to "back".
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IxvoDex.Commons;

public class PopupPicCardScreen : ScreenWithScrollTiles<PopupPicCardScreenState, DorviLor.Section, object> {
	private const string METRIC_GET_MORE_REGION_MAP = "regionMap.getMoreCards";
	private const string METRIC_GET_MORE_COLLECTION = "collection.getMoreCards";

	private const string NORMAL_TITLE = "NormalTitle";
	private const string SELL_SUB_TITLE = "SellSubTitle";
	private const string SELL_SELECTED_SUB_TITLE = "SellSelectedSubTitle";
	private const string CHECK_ON = "CheckRojo";
	private const string CHECK_OFF = "CheckGris";

	public DorviLor.Button btnSell;
	public DorviLor.Button btnDeck;
	public DorviLor.Button btnEvolve;
	public DorviLor.Button btnFuse;
	public DorviLor.Button btnSort;
	public DorviLor.Button btnContinue;
	public DorviLor.Button btnClearCards;
	public tk2dSprite completeCheck;
	public CardsAmountDisplayer cardsDisplayer;
	public DorviLor.ObjectAnchor selectTextDisplayer;
	public tk2dSlicedSprite selectContainer;

	public GameObject sellCoin;

	public GameObject txtBack;
	public GameObject txtMap;
	public GameObject bottomBar;

	public GameObject[] headerNormal;
	public GameObject[] headerSelection;

	public PopupPicCardScroll scroll;
	public DotPageDisplayer dotDisplayer;
	/// <summary>
	/// Extra width given to selectContainer for each digit of cardsMax beyond the first, applied in
	/// Opening.
	/// </summary>
	public int digitOffset = 20;
	private DorviLor.SectionDefinition _deckDisplayerDef;
	/// <summary>
	/// Deck section built inside scroll.deckPH in Initialize and shown only in unit mode.
	/// </summary>
	private UnitsManagementScreen _deckDisplayer;
	private DorviLor.DynamicUIManager _dynamicUI;

	/// <summary>
	/// Cycle order for the sort button; ChangeSortMode steps through it and wraps from HitPoints
	/// back to Acquired.
	/// </summary>
	private SortMode[] SORT_MODES = new SortMode[] {SortMode.Acquired, SortMode.Level, SortMode.Element, SortMode.Rarity, SortMode.Attack,
													SortMode.Damage, SortMode.Defense, SortMode.Power, SortMode.Quality, SortMode.HitPoints};

	public PopupPicCardScreen()
		: base()
	{
	}

	/// <summary>
	/// Tiles on one page, e.g. 3 rows by 4 columns gives 12; unit mode reserves this many empty
	/// slots at the front of the list.
	/// </summary>
	private int cartAmountPerPage
	{
		get{
			return totalRows * totalCols;
		}
	}

	#region Lifecycle

	public override void Initialize()
	{
		base.Initialize();
		_dynamicUI = this.gameObject.GetComponent<DorviLor.DynamicUIManager>();
		// Builds the UnitsManagement prefab under the scroll's deck placeholder, on the
		// placeholder's layer, and wires the prefab's navigation, info and deck-change requests
		// back to this screen's handlers.
		_deckDisplayerDef = loc.CreateSection(scroll.deckPH, "UnitsManagement", "Prefabs/SinglePlayer/Collection/UnitsManagementScreen", scroll.deckPH.layer);
		_deckDisplayer = (UnitsManagementScreen)_deckDisplayerDef.Section;
		_deckDisplayer.GoToSectionHandlerEvent += GoToSectionWrapper;
		_deckDisplayer.doShowInfo = ShowInfo;
		_deckDisplayer.doChangeDeck = ChangeDeck;
	}

	private void GoToSectionWrapper(DorviLor.SectionEventArgs e){
		Debug.Log(e.LinkName);
		GoToSection(e.LinkName, e.Parameters);
	}

	public override void SetInteractivity(bool enabled)
	{
		base.SetInteractivity(enabled);
		// The embedded deck screen is its own section, so interactivity has to be passed on to it
		// as well.
		_deckDisplayer.SetInteractivity(enabled);
	}

	public override void Dispose()
	{
		// Drops the reference and destroys the nested prefab before the base teardown; Initialize
		// must have run first, since _deckDisplayerDef is used without a null check.
		_deckDisplayer = null;
		_deckDisplayerDef.TryDestroyPrefab();
		_deckDisplayerDef = null;
		base.Dispose();
	}

	protected override PageScrollable<DorviLor.Section, object> GetScroll()
	{
		return scroll;
	}

	protected override bool shouldShowTopHud
	{
		get { return false; }
	}

	protected override bool shouldShowBottomHud
	{
		get { return false; }
	}

	#endregion

	#region Public Changes

	protected override void ReadingParameters(object parameters)
	{
		if(parameters is ScreenData){
			ScreenData screenData = (ScreenData)parameters;
			stateData.cardsMax = screenData.cardsMax;
			stateData.cardsMin = screenData.cardsMin;
			stateData.showDefenders = screenData.showDefenders;
			stateData.isDeckSelection = screenData.isDeckSelection;
			stateData.isSale = screenData.isSale;
			// A missing totalList falls back to the whole collection, padded for unit mode by
			// GetDefaultCardList.
			stateData.totalList = screenData.totalList != null ? screenData.totalList : GetDefaultCardList();
			stateData.sortMode = screenData.sortMode;
			stateData.isFusion = screenData.isFusionSacrifice;
			// Sorting has to happen before the start index is looked up, because the index is
			// taken from cardsToShowList, not from totalList.
			SortCards();
			stateData.startCardIndex = screenData.currentCard != null ?  stateData.cardsToShowList.IndexOf(screenData.currentCard) : 0;
			// A non-null saveDestination is what puts the state into selection mode; this call
			// also sets ModelLocator's selected-card count to that list's size.
			stateData.AddSaveList(screenData.saveDestination);
			stateData.selectionData = screenData.selectionData;
			if(screenData.battleData != null)
			{
				stateData.battleData = screenData.battleData;
			}

			stateData.title = loc.localizationManager.GetText(Id, screenData.titleId);
			stateData.subTitle = screenData.subTitleId != null ? loc.localizationManager.GetText(Id, screenData.subTitleId) : string.Empty;
			stateData.okText = loc.localizationManager.GetText(Id, stateData.isSale ? "txtSell" : "txtConfirm");
		}
		else{
			// Any other parameter is treated as the card to open on; a non-card or null starts at
			// index 0, and no save list is set on this path.
			UserCard currentCard = parameters as UserCard;

			stateData.totalList = GetDefaultCardList();
			SortCards();
			stateData.startCardIndex = currentCard != null ?  stateData.cardsToShowList.IndexOf(currentCard) : 0;
			stateData.title = loc.localizationManager.GetText(Id, NORMAL_TITLE);
			stateData.okText = loc.localizationManager.GetText(Id, "txtConfirm");
		}

		// On re-entering a selection that already has cards chosen, start on the first saved card;
		// Math.Max turns IndexOf's -1 for a card missing from the list into 0.
		if (stateData.isSelection && loc.TotalSelectedCards > 0) {
			stateData.startCardIndex = Math.Max(stateData.cardsToShowList.IndexOf(stateData.GetUserCardSaved(0)), 0);
		}
	}

	protected override PopupPicCardScreenState GetNewStateData()
	{
		return new PopupPicCardScreenState();
	}

	protected override void ScrollStarted()
	{
		base.ScrollStarted();
		dotDisplayer.UpdateTotalPages();
	}
	#endregion

	#region UI

	/// <summary>
	/// In unit mode, returns a copy of the collection with one page of null slots at the front and
	/// the current deck cards removed. Other modes return the collection list itself, not a copy.
	/// The empty first page is where PopupPicCardScroll shows the deck placeholder.
	/// </summary>
	private List<UserCard> GetDefaultCardList(){
		if (!stateData.isUnitMode) {
			return loc.UserInfo.Cards;
		}

		var cards = new List<UserCard> (loc.UserInfo.Cards);

		/* En el modo unidades, todas las cartas van a estar desplazadas a la izquierda por mostrar a los héros primero
		 * eso tiene el incoveniente de que si el deck del jugador está lleno seguramente no vayan a verse todos los héroes
		 * Una solución alternativa es agregar la cantidad de lugares ocupados por los héroes al principio de la lista, luego removerlos
		 * y agregarlos en la posición correcta. De esta manera siempre se ven todos los héroes y con las cartas intercaladas.
		*/
		for (int i=0; i<cartAmountPerPage; i++) {
			// Nulls become empty tiles; Sorting ranks null first, so they stay at the front after
			// any sort.
			cards.Insert (0, null);
		}
		foreach(var e in loc.UserInfo.DeckCardTeam)
		{
			if(e.Value != null){
				cards.Remove (e.Value);
			}
		}

		return cards;
	}

	/// <summary>
	/// Nulls are kept so the reserved slots still take up tile positions.
	/// </summary>
	protected override object[] GetFillData()
	{
		List<object> l = new List<object>();
		foreach(UserCard card in stateData.cardsToShowList)
		{
			l.Add(card);
		}

		return l.ToArray();
	}
	

	protected override void Opening()
	{
		loc.topHUD.topBarComponent.DeActivateAccountUpgrade();
		GoToPage(stateData.startCardIndex);
		base.Opening();
		bottomHUD.InsideUnits ();
		SetStateHeaderAndFooter();
		// Continue exists only in selection modes.
		btnContinue.gameObject.SetActive(stateData.isSelection);
		UpdateCheck();
		UpdateContinueButtonState();
		_deckDisplayer.SetActive(stateData.isUnitMode);
		txtBack.SetActive(!stateData.isUnitMode);
		txtMap.SetActive(stateData.isUnitMode);
		cardsDisplayer.UpdateColor(loc.UserInfo.IsOutCardsLimit);
		Vector2 dimensions = selectContainer.dimensions;
		// Widens the selection counter for larger maxima, e.g. cardsMax 25 has 2 digits, which
		// with digitOffset 20 adds 20 to the width.
		dimensions.x += digitOffset * (stateData.cardsMax.ToString().Length - 1);
		selectContainer.dimensions = dimensions;
		selectTextDisplayer.Refresh();
		dotDisplayer.UpdateTotalPages();
		ModelLocator.instance.topHUD.SetActive(false);
	}

	private void SetStateHeaderAndFooter()
	{
		int i = 0;
		for (i = 0; i < headerSelection.Length; i++){
			headerSelection[i].SetActive(stateData.isSelection);
		}
		for (i = 0; i < headerNormal.Length; i++){
			// Each normal header mirrors the selection header at the same index, so
			// headerSelection needs at least as many entries as headerNormal.
			headerNormal[i].SetActive(!headerSelection[i].activeSelf);
		}
	}

	protected override void InitTile(DorviLor.Section tile, int row, int col)
	{
		TilePicCardScreen cardScreenTile = (TilePicCardScreen)tile;
		cardScreenTile.textureManager = textureManager;
		// Tiles report clicks back here: select goes to TileClicked and deselect goes to
		// ClearCard.
		cardScreenTile.selectCardClicked = TileClicked;
		cardScreenTile.deselectCardClicked = ClearCard;
	}

	protected override void RegisterButtons()
	{
		base.RegisterButtons();
		RegisterButton(btnContinue, OnContinue);
		RegisterButton(btnClearCards, ClearAllCards);
		RegisterButton(btnSell, GoToSellCards);
		RegisterButton(btnDeck, ChangeDeck);
		RegisterButton(btnFuse, GoToFuse);
		RegisterButton(btnSort, ChangeSortMode);
		// Evolve has no handler and stays locked; taps on the locked button open the coming-soon
		// section instead.
		RegisterButton(btnEvolve, null);
		btnEvolve.onTapLocked = ShowEvolveComingSoon;
		btnEvolve.locked = true;
	}

	private void ChangeDeck()
	{
		loc.tutorialManager.ListenEvent("changeCharacterClicked");

		// ScreenData(true) preloads the current deck as the save list, with limits of 1 to 5
		// cards.
		GoToSection("SelectCards", new ScreenData(true));
	}
	
	private void GoToSellCards()
	{
		GoToSection("SellCards", ScreenData.Sale ());
	}
	
	private void ShowEvolveComingSoon()
	{
		GoToSection("EvolutionComingSoon");
	}

	private void ChangeSortMode()
	{
		Debug.Log ("[MB_Debug] PopupPicCardScreen::ChangeSortMode() [1]");
		// Steps to the next mode in SORT_MODES and wraps, e.g. HitPoints at index 9 gives 10,
		// which resets to 0, Acquired.
		int index = SORT_MODES.IndexOf (stateData.sortMode) + 1;
		if (index >= SORT_MODES.Length){
			index = 0;
		}
		Debug.Log ("[MB_Debug] PopupPicCardScreen::ChangeSortMode() [2]");
		stateData.sortMode = SORT_MODES[index];
		SortCards();
		Debug.Log ("[MB_Debug] PopupPicCardScreen::ChangeSortMode() [3]");
		// Texts are refreshed because the sortMode text parameter feeds them; the tiles are then
		// refilled from the new order.
		ForceUpdateTexts();
		Debug.Log ("[MB_Debug] PopupPicCardScreen::ChangeSortMode() [4]");
		RefreshTiles(false);
		Debug.Log ("[MB_Debug] PopupPicCardScreen::ChangeSortMode() [5]");
		// In unit mode, leaves the reserved first page by going to the index just past the empty
		// slots.
		if (stateData.isUnitMode && scroll.GetCurrentPage () == 0) {
			GoToPage (cartAmountPerPage);
		}

		Debug.Log ("[MB_Debug] PopupPicCardScreen::ChangeSortMode() [6]");
	}
	
	private void SortCards()
	{
		// Heroes indexed by deck slot, so DeckCardTeam keys must fall in 0..4.
		UserCard[] heroes = new UserCard[5];
		foreach(var e in loc.UserInfo.DeckCardTeam){
			heroes [e.Key] = e.Value;
		}

		List<UserCard> ordered = new List<UserCard> (stateData.totalList);
		// Acquired keeps the totalList order unchanged.
		if (stateData.sortMode != SortMode.Acquired)
			ordered.Sort (Sorting);
		List<UserCard> heoresOrdered = new List<UserCard> ();
		int i = heroes.Length;
		// Pulls deck cards out of the list, walking slots from 4 down to 0. Cards missing from the
		// list are skipped, as in unit mode, where GetDefaultCardList already removed them.
		while ((--i) >= 0) {
			UserCard nullableHero = heroes [i];
			if (nullableHero != null && ordered.Contains (nullableHero)) {
				heoresOrdered.Add (nullableHero);
				ordered.Remove (nullableHero);
			}
		}

		// Deck cards are sorted apart from the rest, so they lead the list whatever the sort mode.
		if (stateData.sortMode != SortMode.Acquired)
			heoresOrdered.Sort (Sorting);

		// Inserting from the last entry to the first keeps heoresOrdered's order at the front,
		// e.g. [B, A] becomes B, A, followed by the other cards.
		for (i = heoresOrdered.Count - 1; i >= 0; i--) {
			ordered.Insert(0, heoresOrdered [i]);
		}

		stateData.cardsToShowList = ordered;
	}

	/// <summary>
	/// Comparison for List.Sort. Nulls come first. The numeric stats sort descending, so the
	/// highest value leads. Rarity uses its own Compare, and Element sorts ascending by
	/// ModelLocator's sort index. Level sorts descending, and any other mode or a tie returns 0.
	/// </summary>
	private int Sorting(UserCard card1, UserCard card2)
	{
		if(card1 == card2) return 0;
		if(card1 == null) return -1;
		if(card2 == null) return 1;

		switch(stateData.sortMode)
		{
		case SortMode.Power: 
	        return -(card1.Power.CompareTo(card2.Power));
		case SortMode.HitPoints:
	        return -(card1.HitPoints.CompareTo(card2.HitPoints));
		case SortMode.Quality:
	        return -(card1.Quality.CompareTo(card2.Quality));
		case SortMode.Defense:
	        return -(card1.Defense.CompareTo(card2.Defense));
		case SortMode.Damage:
	        return -(card1.Damage.CompareTo(card2.Damage));
		case SortMode.Attack:
	        return -(card1.Attack.CompareTo(card2.Attack));
		case SortMode.Rarity:
	        return  card1.Card.Rarity.Compare(card2.Card.Rarity);
		case SortMode.Element:
	        return  ModelLocator.instance.GetIndexSortElementMap(card1.Card.Element).CompareTo(ModelLocator.instance.GetIndexSortElementMap(card2.Card.Element));
		case SortMode.Level:
			//orden descendente
			if (card1.Level > card2.Level)
				return -1;
			if (card2.Level > card1.Level)
				return 1;
			break;
		}
		
		return 0;
	}


	private void GoToFuse(){
		// Hands the current sort mode to the fusion screen's data.
		GoToSection ("FusionScreen", new EvolveCardScreen.ScreenData("Collection", stateData.sortMode));
	}

	void UpdateContinueButtonState ()
	{
		if (!stateData.isSelection) {
			return;
		}

		// Continue stays locked until at least cardsMin cards are chosen, e.g. 1 for deck
		// selection or selling.
		btnContinue.locked = stateData.selectedCardAmount < stateData.cardsMin;
	}
	
	protected override void BackClicked()
	{
		// Battle data takes precedence: it leads to the wave popup. Otherwise deck selection
		// returns to units management, unit mode goes to the world map, and anything else goes
		// through GoToPrevSection as a cancel.
		if(stateData.battleData != null)
		{
			PopUpLocationWaveScreenData screenData = new PopUpLocationWaveScreenData();
			screenData.wavesData = stateData.battleData;
			screenData.callback = null;
			GoToSection("PopupLocationWave", screenData);
		}
		else if(stateData.isDeckSelection){
			GoToUnitsManagement();
		}
		else if(stateData.isUnitMode){
			loc.bottomHUD.GoWorldMapFromOutside();
		}
		else
		{
			GoToPrevSection(false);
		}
	}
	
	private void OnContinue()
	{
		loc.tutorialManager.ListenEvent("continue");
		if(stateData.isDeckSelection){
			// Slot keys follow positions in the save list, so a null entry leaves its slot unset.
			var deckCardTeam = new Dictionary<int, UserCard>();
			for(int i=0; i<loc.TotalSelectedCards; i++)
			{
				UserCard card = stateData.GetUserCardSaved(i);
				if (card != null) {
					deckCardTeam [i] = card;
				}
			}
			// The loader opened here is closed in OnDeckChanged once ModifyDeckTeam answers; the
			// metrics call receives the deck as it was before the change.
			loc.navigationManager.OpenLoader ("Loading");
			//send data to metrics
			Reporting.ChangeDeckCards(GetDeckCardList(loc.UserInfo.DeckCardTeam), stateData.GetSavedListArray());

			loc.ModifyDeckTeamService.ModifyDeckTeam(deckCardTeam, OnDeckChanged);
		}
		else if(stateData.isSale)
		{
			SellCards();
		}
		else
		{
			GoToPrevSection(true);
		}
	}

	void SellCards () {
		// Asks for confirmation with the sale price first; DoSell is the popup's callback that
		// performs the sale.
		string PRICE = loc.PurchaseProductService.SellPrice (GetSaveList ()).ToString();
		var popup = new PopupLockScreen.GenericPopUpData("ConfirmSell", PopupLockScreen.PopUpType.SELL_UNIT_CONFIRM, DoSell, null, PRICE);
		popup.SetImage ("Warning");
		GoToSection ("GenericPopUp", popup);
	}

	List<UserCard> GetSaveList ()
	{
		var selectedCards = new List<UserCard>();
		// Reads as many entries as ModelLocator.TotalSelectedCards, which the state's add and
		// remove methods keep in step with the save list; a new list is returned on each call.
		for(int i=0; i<loc.TotalSelectedCards; i++)
		{
			selectedCards.Add(stateData.GetUserCardSaved(i));
		}
		return selectedCards;
	}

	void DoSell () {
		loc.navigationManager.OpenLoader("Loading");
		loc.PurchaseProductService.Sell (GetSaveList (), SellEnded);
	}

	void SellEnded () {
		// After selling, records the new card count, closes the loader opened in DoSell and
		// reopens a fresh sale screen with an empty selection.
		loc.notificationManager.SetPrevStateCards (loc.UserInfo.Cards.Count);
		loc.navigationManager.CloseCurrentLoader ();
		GoToSellCards ();
	}

	void OnDeckChanged ()
	{
		loc.navigationManager.CloseCurrentLoader();

		// Routes the same way back does: the wave popup if battleData is set, otherwise units
		// management.
		if(stateData.battleData != null)
		{
			PopUpLocationWaveScreenData screenData = new PopUpLocationWaveScreenData();
			screenData.wavesData = stateData.battleData;
			screenData.callback = null;
			GoToSection("PopupLocationWave", screenData);
		}
		else
		{
			GoToUnitsManagement();
		}
	}

	UserCard[] GetDeckCardList (Dictionary<int, UserCard> deckMap)
	{
		// Deck cards in the dictionary's enumeration order, not by slot key.
		UserCard[] deck = new UserCard[deckMap.Count];
		int i = 0;
		foreach (var card in deckMap.Values) {
			deck[i++] = card;
		}
		return deck;
	}

	void GoToUnitsManagement()
	{
		GoToSection("UnitsManagement", new ScreenData());
	}
	
	private void GoToPrevSection(bool ok)
	{
		// Battle data takes precedence over every mode and returns at once.
		if(stateData.battleData != null)
		{
			PopUpLocationWaveScreenData screenData = new PopUpLocationWaveScreenData();
			screenData.wavesData = stateData.battleData;
			screenData.callback = null;
			GoToSection("PopupLocationWave", screenData);
			return;
		}
		else if(stateData.isSale){
			GoToSection("Collection", new ScreenData());
		}
		else if(stateData.isSelection)
		{
			//This condition is necessary when you try to go back from the first guide when you need to do a fusion.
			if(!ok && loc.tutorialManager.isDoingTutorial && loc.tutorialManager.currentTutorial == "fusion") {
				loc.tutorialManager.BackToPrevStep();
			}
			else {
				// ok is true from Continue and false from Back; empty entries are filtered out, so
				// only real cards reach the caller.
				GoToSection("back", new SelectionResult(ok, stateData.selectionData, GetSaveList().Filter(e => e != null)));
			}
		}
		else
		{
			GoToSection("UnitsManagement");
		}
	}

	#region TEMPLATE COLLECTION
	/// <summary>
	/// Values for the template texts; when there is no state yet, only the base values are filled.
	/// </summary>
	protected override void FillDynamicTextsParameters(Dictionary<string, object> target){
		base.FillDynamicTextsParameters(target);
		if(stateData == null){
			return;
		}
		target["title"] = stateData.title;
		target["subtitle"] = stateData.subTitle;
		target["okText"] = stateData.okText;
		target["cardsAmount"] = loc.UserInfo.Cards.Count;
		target["cardsLimit"] = loc.UserInfo.CardsLimit;
		target["total"] = stateData.cardsMax;
		// selected counts the non-null saved cards, while total is cardsMax.
		target["selected"] = stateData.selectedCardAmount;
		target["sortMode"] = stateData.sortMode;
	}

	protected override void TextsUpdated()
	{
		base.TextsUpdated();
		_dynamicUI.RefreshDynamicObjects();
	}

	protected override void FillTile (DorviLor.Section tile, object dataObj)
	{
		TilePicCardScreen cardScreenTile = (TilePicCardScreen)tile;
		cardScreenTile.SetActive(true);
		// Reserved slots pass null here, so data may be null.
		UserCard data = dataObj as UserCard;
		if (stateData.isFusion || stateData.isSale) {
			cardScreenTile.tint = true;
		}
		// Shows only the tile attribute named like the current sort mode, e.g. Attack.
		cardScreenTile.ActiveOnlyOneAttributeByType(stateData.sortMode.ToString());
		List<UserCard> saveList = GetSaveList();
		// The selected flag marks cards in the save list; the deck marker appears only outside
		// selection.
		cardScreenTile.Fill (data, saveList != null ? saveList.Contains(data) : false, !stateData.isSelection && IsDeckCard(data), stateData.isDeckSelection, stateData.isFusion);
	}

	bool IsDeckCard(UserCard card){
		return loc.UserInfo.DeckCardTeam.ContainsValue(card);
	}

	protected override void ClearTile(DorviLor.Section tile)
	{
		TilePicCardScreen cardScreenTile = (TilePicCardScreen)tile;
		cardScreenTile.Clear();
		cardScreenTile.SetActive(false);
	}

	private void TileClicked(TilePicCardScreen tile)
	{
		if(stateData.isSelection)
		{			
			// Below cardsMax the card is added. At the limit, a single-card pick swaps the old
			// card for the new one. Otherwise the click only logs.
			if (!stateData.isSelectedTotalCard) {
				SaveCard(tile);
			}
			else if (stateData.cardsMax == 1) {
				ClearAllCards ();
				SaveCard (tile);
			}
			else {
				Debug.Log("Mostrar popUp: maximo alcansado!");
			}
		}
		else
		{
			ShowInfo(tile.cardData);
		}
	}

	private void QuickHealEnded(TilePicCardScreen tile)
	{
		if(!stateData.isSelectedTotalCard)
		{
			SaveCard(tile);
		}
	}

	
	private void SaveCard(TilePicCardScreen tile)
	{
		stateData.AddUserCardToSave(tile.cardData);
		RefreshVisualData();
		tile.ShowSelected();
		loc.tutorialManager.ListenEvent("cardsSelected");
	}

	private void ClearCard(TilePicCardScreen tile)
	{
		stateData.RemoveUserCardToSave(tile.cardData);
		RefreshVisualData();
	}

	private void ClearAllCards()
	{
		// Resets the visuals only on the tiles currently built, then empties the save list itself.
		for(int i=0; i<scrollTotalRows; i++)
		{
			for(int j=0; j<scrollTotalCols; j++)
			{
				var tile = (TilePicCardScreen)_tiles.GetTile(i, j);
				if(tile.cardData != null && tile.isSelected)
				{
					tile.ShowNormal();
				}
			}
		}
		stateData.ClearSaveList();
		RefreshVisualData();
	}

	private void RefreshVisualData()
	{
		// UpdateCheck runs first because it rewrites subTitle, which ForceUpdateTexts then
		// displays.
		UpdateCheck();
		ForceUpdateTexts();
		UpdateNextPrevButtons();
		UpdateContinueButtonState();
	}

	private void UpdateCheck()
	{
		if (!stateData.isSelection) {
			return;
		}

		if (stateData.isSale) {
			// In sale mode the coin shows once anything is selected, and the subtitle becomes a
			// format string filled with the current sell price.
			sellCoin.SetActive(stateData.selectedCardAmount > 0);
			stateData.subTitle = loc.localizationManager.GetText(Id, sellCoin.activeSelf ? SELL_SELECTED_SUB_TITLE : SELL_SUB_TITLE);
			stateData.subTitle = string.Format(stateData.subTitle, loc.PurchaseProductService.SellPrice (GetSaveList ()));
		}

		// The check sprite turns on once one or more cards are selected.
		var spriteName = stateData.selectedCardAmount >= 1 ? CHECK_ON : CHECK_OFF;
		completeCheck.SetSprite(spriteName);
	}

	private void ShowInfo(UserCard data){
		// The popup is set up in the callback with the card, the sort mode and the battle data.
		ModelLocator.instance.navigationManager.OpenSection<CardDetailsPopUp>(delegate(CardDetailsPopUp cardDetailsPopUp) {
			cardDetailsPopUp.UserCard = data;
			cardDetailsPopUp.sortMode = stateData.sortMode;
			cardDetailsPopUp.battleData = stateData.battleData;
		}, false, null);
	}
	
	private void RefreshIcons()
	{
		RefreshIcons(false);
	}
	
	/// <summary>
	/// Rebuilds the fill data and tiles, recounts the pages and refreshes the selection visuals;
	/// resetToZero is passed on to the scroll's RefreshTiles.
	/// </summary>
	private void RefreshIcons(bool resetToZero)
	{
		UpdateFillData();
		scroll.RefreshTiles(resetToZero);
		dotDisplayer.UpdateTotalPages();
		RefreshVisualData();
	}
	#endregion

	#endregion
	#region MetricaKeys
	/* Metric key are these:
	 * regionMap.getMoreCards
	 * collection.getMoreCards
	 * */
	#endregion
	public class ScreenData
	{
		public string titleId;
		public string subTitleId;
		public int cardsMax;
		public int cardsMin;
		public bool showDefenders;
		public SinglePlayerGameData battleData;
		public SortMode sortMode;
		public UserCard currentCard;
		public List<UserCard> saveDestination;
		public List<UserCard> totalList;
		public bool isDeckSelection;
		public bool isSale;
		public object selectionData;
		public bool isFusionSacrifice;

		/// <summary>
		/// Every public overload chains down to the private constructor, which defaults titleId to
		/// NORMAL_TITLE.
		/// </summary>
		public ScreenData(List<UserCard> saveDestination, object selectionData, int cardsMax, int cardsMin, string subTitleId)
			:this(saveDestination, selectionData, cardsMax, cardsMin, subTitleId, null)
		{
		}
		
		public ScreenData(List<UserCard> saveDestination, object selectionData, int cardsMax, int cardsMin, string subTitleId, string titleId)
			:	this(saveDestination, selectionData, cardsMax, cardsMin, subTitleId, titleId, null, false)
		{
		}

		/// <summary>
		/// Selection overload: a non-null saveDestination makes the screen a selection, and sorting
		/// starts at Level.
		/// </summary>
		public ScreenData(List<UserCard> saveDestination, object selectionData, int cardsMax, int cardsMin, string subTitleId, string titleId, List<UserCard> totalList, bool isFusionSacrifice)
			:	this(saveDestination, cardsMax, cardsMin, null, SortMode.Level, totalList, titleId)
		{
			this.subTitleId = subTitleId;
			this.selectionData = selectionData;
			this.isFusionSacrifice = isFusionSacrifice;
		}
		
		/// <summary>
		/// Browsing from a given card: there is no save list, and both limits are -1.
		/// </summary>
		public ScreenData(UserCard currentCard, SortMode sortMode, List<UserCard> totalList)
			:this(null, -1, -1, currentCard, sortMode, totalList, null)
		{
		}

		private ScreenData(List<UserCard> saveDestination, int cardsMax, int cardsMin, UserCard currentCard, SortMode sortMode, List<UserCard> totalList, string titleId)
		{
			this.titleId = titleId != null ? titleId : NORMAL_TITLE;
			this.cardsMax = cardsMax;
			this.cardsMin = cardsMin;
			this.sortMode = sortMode;
			this.currentCard = currentCard;
			this.saveDestination = saveDestination;
			this.totalList = totalList;
		}

		/// <summary>
		/// Deck selection: at most 5 cards and at least 1, starting from the current deck in slot
		/// order with empty slots dropped.
		/// </summary>
		public ScreenData(bool isDeckSelection)
			:	this(null, 5, 1, null, SortMode.Level, null, null)
		{
			this.isDeckSelection = isDeckSelection;
			subTitleId = "ChangeDeckSubTitle";

			if(isDeckSelection)
			{
				// Slot array sized by cardsMax, which is 5, so DeckCardTeam keys must lie in 0..4.
				var heroes = new UserCard[cardsMax];
				foreach(var e in ModelLocator.instance.UserInfo.DeckCardTeam)
				{
					heroes [e.Key] = e.Value;
				}
				
				saveDestination = new List<UserCard>();
				foreach(var hero in heroes)
				{
					if(hero != null){
						saveDestination.Add(hero);
					}
				}
			}
		}

		/// <summary>
		/// Resolves to the six-argument public overload, which gives no save list, a boxed -1 for
		/// selectionData, cardsMax -1 and cardsMin 0.
		/// </summary>
		public ScreenData()
			: this(null, -1, -1, 0, null, null)
		{
		}
		
		/// <summary>
		/// Built on ScreenData(false), so no deck list is preloaded. The initializer then sets an
		/// empty save list, which makes the screen a selection. cardsMax equals the collection
		/// size, so every card can be picked, while cardsMin stays at 1.
		/// </summary>
		public static ScreenData Sale()
		{
			var screenData = new ScreenData(false){
				titleId = "SellTitle",
				subTitleId = SELL_SUB_TITLE,
				isSale = true,
				totalList = ModelLocator.instance.UserInfo.Cards,
				cardsMax = ModelLocator.instance.UserInfo.Cards.Count,
				saveDestination = new List<UserCard>()
			};
			return screenData;
		}
	}

	/// <summary>
	/// Result handed to the previous section through "back" when a selection ends.
	/// </summary>
	public class SelectionResult
	{
		public bool ok;
		public object data;
		public List<UserCard> selectedCards;

		public SelectionResult (bool ok, object data, List<UserCard> selectedCards)
		{
			this.ok = ok;
			this.data = data;
			this.selectedCards = selectedCards;
		}
	}

	/// <summary>
	/// The declared order matches SORT_MODES, which drives the sort button's cycle.
	/// </summary>
	public enum SortMode
	{
		Acquired,
		Level,
		Element,
		Rarity,
		Attack,
		Damage,
		Defense,
		Power,
		Quality,
		HitPoints
	}
}
