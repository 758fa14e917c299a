/*
 * Lets the player pick one card to evolve and the cards to sacrifice, shows the coin cost and
 * starts the fusion screen. The PopupPicCard section handles the choosing: a SelectionData
 * snapshot of the current state travels with each request and comes back in the SelectionResult,
 * and ReadingParameters rebuilds the state from it. Each change to the selection recomputes the
 * cost from the levels of all cards involved and a localized multiplier, then redraws the tiles.
 * The evolve button stays locked unless both a target and a sacrifice are chosen. BuyCardEvolution
 * checks the card floor and the coin balance before passing everything to CardEvolvingAnimation.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rest;

using IxvoDex.Commons;

using Net;

using UnityEngine;

public class EvolveCardScreen : ScreenWithBack<EvolveCardScreen.ScreenState>
{
	public GameObject iconGems;
	public GameObject iconCrown;

	/// <summary>
	/// Sends eventName with the card's id and the user's client level; CardEvolvingAnimation calls
	/// it with METRIC_END_EVOLUTION once fusion completes.
	/// </summary>
	public static void CallMetric(string eventName, UserCard card)
	{
		UserInfo userInfo      = ModelLocator.instance.UserInfo;
		               
		ModelLocator.instance.MetricEvent(eventName, "cardId", card.Card.Id,"clientLvl", userInfo.ClientLevel);
	}		
	
	public const string METRIC_START_EVOLUTION = "collection.cardEvolutionStart";
	public const string METRIC_END_EVOLUTION = "collection.cardEvolutionComplete";


	const int MIN_CARDS_NEEDED = 1;
	/// <summary>
	/// After the sacrifices are removed, the user must still hold at least this many cards;
	/// EvolveCard and BuyCardEvolution both check it.
	/// </summary>
	const int MIN_USER_CARDS = 1;

	/// <summary>
	/// Coin cost set by RefreshEvolveCost. It is 0 when nothing is sacrificed, and the texts then
	/// show "-".
	/// </summary>
	private int _evolveCost = 0;	
	
	public GameObject txtSelectCard;
	public GameObject txtSelectCardUnit;
	public tk2dBaseSprite insideButton;
	public DorviLor.Button btnEvolve;
	public DorviLor.Button btnBuyGems;
	public tk2dSlicedSprite xpBar;
	public GameObject cardPicPH;
	public GameObject[] tilesPH;
	
	public tk2dTextMesh[] evolveStrokes;
	public Color evolveLocked;
	public Color evolveNormal;
	
	/// <summary>
	/// _tilesDef and _tiles hold one entry per element of tilesPH, at the same index.
	/// </summary>
	private CardXPBar _xpBar;
	private TilePicCardScreen _pic;	
	private DorviLor.SectionDefinition[] _tilesDef;
	private TeamTile[] _tiles;
	
	public DorviLor.DynamicUIManager dynamicUi;
	
		
	
	private ModelLocator loc
	{
		get { return ModelLocator.instance; }
	}
	
	public override void Reset ()
	{
		
	}

	protected override bool shouldHideBack { get { return false; } }
	
	/// <summary>
	/// Creates the XP bar, the sacrifice tiles and the target picture section, whose click opens
	/// the target picker.
	/// </summary>
	public override void Initialize() 
	{
		base.Initialize();

		_xpBar = new CardXPBar(xpBar);
		
		CreateTiles();

		DorviLor.SectionDefinition picSection = loc.CreateSection(cardPicPH, "TilePicCard", "Prefabs/SinglePlayer/SelectUserCards/TilePicCard", 0);
		_pic = (TilePicCardScreen) picSection.Section;
		_pic.selectCardClicked = SelectCardToUpgrade;
	}
	
	/// <summary>
	/// Each tile opens the sacrifice picker when selected and removes its card from the selection
	/// when cleared.
	/// </summary>
	protected void CreateTiles()
	{
		_tilesDef = new DorviLor.SectionDefinition[tilesPH.Length];
		_tiles = new TeamTile[tilesPH.Length];
		for(int n=0; n<tilesPH.Length; n++)
		{
			_tilesDef[n] = loc.CreateSection(tilesPH[n], "TeamCharacter", "Prefabs/SinglePlayer/SelectUserCards/TeamTile", gameObject.layer);
			TeamTile tile = (TeamTile) _tilesDef[n].Section;
			_tiles[n] = tile;
			tile.characterScale = 0.8f;
			tile.onSelectClicked = SelectCardToSacrifice;
			tile.clearCardClicked = DeseleactCard;
		}
	}
	
	
	/// <summary>
	/// Destroys each tile prefab through its section definition, so _tilesDef must still match
	/// tilesPH in length.
	/// </summary>
	public override void Dispose ()
	{
		_tiles = null;
		for(int n=0; n<tilesPH.Length; n++)
		{
			_tilesDef[n].TryDestroyPrefab();
		}
		_tilesDef = null;
		base.Dispose ();
	}

	protected override void RegisterButtons()
	{
		base.RegisterButtons();
		RegisterButton(btnEvolve, EvolveCard);
		RegisterButton(btnBuyGems, BuyGems);
	}

	public void BuyGems ()
	{
		ShopScreen.OpenCrownsPurchase("Evolution");
	}
	
	/// <summary>
	/// Returns to the section in prevSection. The wave popup gets the stored battle data back; any
	/// other section gets the card and sort mode.
	/// </summary>
	protected override void BackClicked()
	{
        if (stateData.prevSection == "PopupLocationWave")
        {
            PopUpLocationWaveScreenData popUpLocationWaveScreenData = new PopUpLocationWaveScreenData();
            popUpLocationWaveScreenData.wavesData = stateData.battleData;
            popUpLocationWaveScreenData.callback = null;
            GoToSection(stateData.prevSection, popUpLocationWaveScreenData);
        }
        else
        GoToSection(stateData.prevSection, new PopupPicCardScreen.ScreenData(stateData.card, stateData.sortMode, null));
	}
	
	/// <summary>
	/// Sacrifice tiles stay disabled while no target card is chosen, even when enabling.
	/// </summary>
	public override void SetInteractivity (bool enabled)
	{
		base.SetInteractivity (enabled);
		_pic.SetInteractivity(enabled);
		for(int n=0; n<tilesPH.Length; n++)
		{
			_tiles[n].SetInteractivity(enabled && !IsEmptyCard());
		}
	}
	
	#region state
	
	/// <summary>
	/// selectedCards starts as an empty list, so the cost and button checks can read it before
	/// anything is selected.
	/// </summary>
	public class ScreenState
	{
		public string prevSection;
		
		public UserCard card;
		
		public PopupPicCardScreen.SortMode sortMode;
		public SinglePlayerGameData battleData; //stages info
		
		public List<UserCard> selectedCards = new List<UserCard>();
		
		public ScreenState()
		{
			
		}
	}
	
	/// <summary>
	/// The shorter constructors chain to the full one; the two-argument form leaves the card null
	/// and the selection empty.
	/// </summary>
	public class ScreenData
	{
		public string prevSection;
		public UserCard card;
		public List<UserCard> selectedCards;
		
		public PopupPicCardScreen.SortMode sortMode;
		public SinglePlayerGameData battleData;
		
		public ScreenData (string prevSection, PopupPicCardScreen.SortMode sortMode) : this(prevSection, null, sortMode)
		{
			
		}
		
		public ScreenData (string prevSection, UserCard card, PopupPicCardScreen.SortMode sortMode) : this(prevSection, card, new List<UserCard>(), null, sortMode)
		{
					
		}

		public ScreenData (string prevSection, UserCard card, List<UserCard> selectedCards, SinglePlayerGameData battleData, PopupPicCardScreen.SortMode sortMode)
		{
			this.prevSection = prevSection;
			this.card = card;
			this.selectedCards = selectedCards;
			this.battleData = battleData;
			this.sortMode = sortMode;
		}
	}
	
	private enum SelectionType
	{
		CardToUpgrade,
		CardsToSacrifice
	}
	
    /// <summary>
    /// Snapshot of the state sent with a picker request and returned in result.data, so the screen
    /// can restore the fields the picker does not change.
    /// </summary>
    private class SelectionData
    {
        public string prevSection;

        public SelectionType type;
        public UserCard card;
        public PopupPicCardScreen.SortMode sortMode;
        public List<UserCard> selectedCards;
        public SinglePlayerGameData battleData;

        public SelectionData(SelectionType type, ScreenState data)
        {
            this.type   = type;
            this.card   = data.card;
            this.selectedCards = data.selectedCards;
            this.prevSection = data.prevSection;
            this.sortMode = data.sortMode;
            this.battleData = data.battleData;
        }
    }
	#endregion

	protected override ScreenState GetNewStateData ()
	{
		return new ScreenState();
	}
	
	/// <summary>
	/// Accepts a bare UserCard, a picker result or a ScreenData. prevSection defaults to
	/// "Collection" and is overwritten by the other two shapes. On a confirmed result, a
	/// CardToUpgrade pick takes the first selected card as target and keeps the old sacrifices, and
	/// a CardsToSacrifice pick keeps the target and takes the new list. A cancelled result restores
	/// both from the snapshot. Null leaves the state as created.
	/// </summary>
	protected override void ReadingParameters (object parameters)
	{
		base.ReadingParameters(parameters);

        stateData.prevSection = "Collection";

		if (parameters is UserCard)
		{
            stateData.card             = (UserCard) parameters;			
		}
		else if (parameters is PopupPicCardScreen.SelectionResult)
		{
			PopupPicCardScreen.SelectionResult result = (PopupPicCardScreen.SelectionResult)parameters;
			SelectionData data = (SelectionData) result.data;

            stateData.prevSection   = data.prevSection;
            stateData.sortMode      = data.sortMode;
            stateData.battleData    = data.battleData;


			if (result.ok)
			{
				switch (data.type)
				{
					case SelectionType.CardToUpgrade:
                        stateData.card = result.selectedCards[0];
                        stateData.selectedCards = data.selectedCards;
					break;

					case SelectionType.CardsToSacrifice:
                        stateData.card = data.card;
                        stateData.selectedCards = result.selectedCards;
					break;
				}
			}
			else
			{
                stateData.card = data.card;
                stateData.selectedCards = data.selectedCards;
			}
		}
		else if (parameters != null)
		{
			ScreenData data = (ScreenData)parameters;			

            stateData.prevSection = data.prevSection;
            stateData.card = data.card;
            stateData.selectedCards = data.selectedCards;
            stateData.battleData = data.battleData;
            stateData.sortMode = data.sortMode;
		}
		
		// Cost and the XP bar are refreshed for every parameter shape; the bar is hidden when
		// there is no target.
		RefreshEvolveCost();
		
		if (stateData.card != null) 
		{
			xpBar.gameObject.SetActive(true);
			_xpBar.ChangeCard(stateData.card);
		} 
		else
		{
			xpBar.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Cost is zero with no sacrifices; otherwise it is the localized multiplier times the total
	/// level of the sacrifices and target. Example: multiplier 10, sacrifices at levels 2 and 3 and
	/// a target at level 5 give 10 × 10 = 100. int.Parse throws FormatException if the text is not
	/// an integer.
	/// </summary>
	void RefreshEvolveCost ()
	{
		int cost = 0;
		if (stateData.selectedCards.Count > 0)		
			cost = int.Parse(loc.localizationManager.GetText("FusionService.fusionCostMultiplier"));
		
		this._evolveCost = cost;
		this._evolveCost *= GetTotalLevels();
	}
	
	/// <summary>
	/// The target's level is added only when a target is set.
	/// </summary>
	int GetTotalLevels()
	{
		int n = 0;
		foreach (UserCard card in stateData.selectedCards)
			n += card.Level;
		
		return n + (stateData.card != null ? stateData.card.Level : 0);
	}	
	
	/// <summary>
	/// With no target, the name falls back to the localized "SelectUnit" text, the title is empty
	/// and level is -1.
	/// </summary>
	protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
	{
		base.FillDynamicTextsParameters(target);
		target["cardName"] = stateData.card != null ? stateData.card.Card.Name : loc.localizationManager.GetText(Id, "SelectUnit");
		target["cardTitle"] = stateData.card != null ? stateData.card.Card.Title : string.Empty;
		target["level"] = stateData.card != null ? stateData.card.Level : -1;
		target["xp"] = _xpBar.nextXP;
		target["cost"] = _evolveCost <= 0 ? "-" : _evolveCost.ToString();
		target["coins"] = loc.UserInfo.SoftCurrency;
		target["gems"] = loc.UserInfo.HardCurrency;
	}
	
	/// <summary>
	/// stateData is null until parameters are read, so texts are refreshed on enable only after
	/// that.
	/// </summary>
	public void OnEnable()
	{
		if (stateData != null)
		{
			this.ForceUpdateTexts ();
		}
	}
	
	/// <summary>
	/// Dynamic UI objects are refreshed after each text update so they match the new values.
	/// </summary>
	protected override void TextsUpdated()
	{
		base.TextsUpdated ();
		dynamicUi.RefreshDynamicObjects();
	}
	
	/// <summary>
	/// Hides both HUDs and shows the crown icon instead of the gem icon. It then shows either the
	/// target or an empty picture, with the matching title, tiles and button lock.
	/// </summary>
	protected override void Opening ()
	{
		loc.topHUD.topBarComponent.DeActivateAccountUpgrade();
		ModelLocator.instance.topHUD   .SetActive(false);
        ModelLocator.instance.bottomHUD.SetActive(false);
		base.Opening ();
		iconCrown.SetActive(true);
		iconGems.SetActive(false);
		if (!IsEmptyCard())
		{
			_pic.Fill(stateData.card, false, false, false, true, false);
		}
		else	
		{
			_pic.ShowEmpty();
		}		
		SetStateTitle(!IsEmptyCard());
		FillSelectedCards(stateData.selectedCards);
		UpdateEvolveButton();
	}
	
	void SetStateTitle(bool enable)
	{
		txtSelectCard.SetActive(enable);
		txtSelectCardUnit.SetActive(!enable);
	}
	
	/// <summary>
	/// Also true before any state exists.
	/// </summary>
	bool IsEmptyCard()
	{
        return stateData == null || stateData.card == null;
	}
	
	/// <summary>
	/// Locked when there is no target or when the selection is null or empty.
	/// </summary>
	void UpdateEvolveButton()
	{
        bool hasNoCardsSelected = stateData.selectedCards == null || stateData.selectedCards.Count <= 0;
        btnEvolve.locked = hasNoCardsSelected || stateData.card == null;
	}
	
	/// <summary>
	/// Example: with 6 cards and all 6 selected, 0 remain, under MIN_USER_CARDS, so a two-button
	/// popup opens whose confirm waits 0.1 s and then opens the shop. With 6 cards and 5 selected,
	/// 1 remains and the purchase proceeds.
	/// </summary>
	void EvolveCard()
	{
        if (loc.UserInfo.Cards.Count - stateData.selectedCards.Count < MIN_USER_CARDS)
		{
            PopupLockScreen.GenericPopUpData dialog = new PopupLockScreen.GenericPopUpData ("SacrificeLimit", PopupLockScreen.PopUpType.TWO_BUTTONS_NOIMG, delegate ()  {
				loc.appTimerManager.Wait(TimeSpan.FromSeconds(0.1f), this.GoShop);
			}, null);

            GoToSection("GenericPopUp", dialog);
		}
		else
		{
            this.BuyCardEvolution();
		}
	}

	void GoShop()
	{
		ShopScreen.OpenCrownsPurchase("SinCartasEvolucion");
	}
		
	/// <summary>
	/// Repeats the card floor check, then compares soft currency with _evolveCost; an equal balance
	/// is enough. On success it raises the tutorial "continue" event and passes the selection,
	/// copied into an array, to CardEvolvingAnimation.
	/// </summary>
	private void BuyCardEvolution()
	{	
        if (loc.UserInfo.Cards.Count - stateData.selectedCards.Count < MIN_USER_CARDS)
		{			
			GoToSection("GenericPopUp", new PopupLockScreen.GenericPopUpData ("SacrificeLimit", PopupLockScreen.PopUpType.ONE_BUTTON));
		}
		else if (loc.UserInfo.SoftCurrency >= this._evolveCost)
		{			
			loc.tutorialManager.ListenEvent("continue");
            GoToSection("next", new CardEvolvingAnimation.ScreenData(stateData.prevSection, stateData.card, stateData.selectedCards.ToArray(), this._evolveCost, stateData.battleData));
		}
		else
		{
			GoToSection("GenericPopUp", new PopupLockScreen.GenericPopUpData ("NoCoinsPopup", PopupLockScreen.PopUpType.ONE_BUTTON));
        }
    }

	/// <summary>
	/// Candidates are the user's cards minus the current sacrifices and minus those at their level
	/// limit, so a card cannot be both target and sacrifice.
	/// </summary>
	private void SelectCardToUpgrade (TilePicCardScreen tile)
	{
        List<UserCard> cards = new List<UserCard>(loc.UserInfo.Cards);

        foreach (var card in stateData.selectedCards)
        {
            cards.Remove(card);
        }
        
        // Remove the cards that can't be upgraded
        for(int i = cards.Count - 1; i >= 0; i--)
        {
            if(cards[i].ReachLevelLimit)
            {
                cards.RemoveAt(i);
            }
        }

        GoToSection("PopupPicCard", new PopupPicCardScreen.ScreenData(new List<UserCard> { stateData.card }, new SelectionData(SelectionType.CardToUpgrade, stateData), 1, 1, FusionSubTitleCard, FusionTitle, cards, false));	
	}
	
	/// <summary>
	/// Input is disabled during the 0.1 s app-timer wait before the sacrifice picker opens.
	/// </summary>
	private void SelectCardToSacrifice ()
	{
		loc.tutorialManager.ListenEvent("sacrificeSelected");
		SetInteractivity(false);
		loc.appTimerManager.Wait(TimeSpan.FromSeconds(0.1f), this.GoToSelectCardToSacrifice);	
	}
	
	/// <summary>
	/// The picker gets a copy of the selection, so stateData.selectedCards changes only when the
	/// result comes back through ReadingParameters.
	/// </summary>
	void GoToSelectCardToSacrifice ()
	{
        GoToSection("PopupPicCard", new PopupPicCardScreen.ScreenData(new List<UserCard>(stateData.selectedCards), new SelectionData(SelectionType.CardsToSacrifice, stateData), tilesPH.Length, 1, FusionSubTitle, FusionTitle, GetCardsToSacrifice(), true));	
	}

	private const string FusionSubTitleCard = "FusionSubTitleCard";
    private const string FusionSubTitle = "FusionSubTitle";
    private const string FusionTitle = "FusionTitle";
	/// <summary>
	/// Returns all the user's cards, except the current card.
	/// </summary>
	private List<UserCard> GetCardsToSacrifice ()
	{
        // Working on a copy keeps the removal from touching UserInfo.Cards.
        List<UserCard> cards = new List<UserCard>(loc.UserInfo.Cards);
        if (stateData.card != null && cards.Contains(stateData.card))
        {
            cards.Remove(stateData.card);
        }
        return cards;
	}

	/// <summary>
	/// Tiles beyond the list length are cleared, and all tiles are cleared for a null list; cards
	/// past the last tile are not shown.
	/// </summary>
	private void FillSelectedCards (List<UserCard> cards)
	{
		for (int n = 0; n < tilesPH.Length; n++)
		{
			if (cards != null && n < cards.Count)
			{
				FillCard(n, cards[n]);
			}
			else
            {
				ClearCard(n);
            }
        }
		UpdateEvolveButton();
	}	
	
	void FillCard(int cardIndex, UserCard data)
	{
		_tiles[cardIndex].Fill(data, false, false, true);
	}
	
	void ClearCard(int cardIndex)
	{
		_tiles[cardIndex].Clear(false);
	}
	
	/// <summary>
	/// Runs when a tile is cleared: drops the card, redraws the tiles, recomputes the cost and
	/// refreshes texts so the cost and button stay in step.
	/// </summary>
	void DeseleactCard(UserCard card)
	{
        stateData.selectedCards.Remove(card);
		UpdateEvolveButton();
        this.FillSelectedCards(stateData.selectedCards);
		RefreshEvolveCost();
		ForceUpdateTexts();
	}
}
