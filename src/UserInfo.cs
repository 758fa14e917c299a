using System;
using System.Collections.Generic;
using System.Text;
using Bean;
using Model;
using Net;
using Memory;
using System.Collections.ObjectModel;
using BaseInterfaces;
using Dispatcher;
using UnityEngine;

using Rest;

/// <summary>
/// This has all about user behavior. For all related with user profile go to 
/// Bean.UserProfile
/// </summary>
public class UserInfo : Bean.UserData
{
	private readonly DataContainer<UserCard> _Cards = new DataContainer<UserCard>();
	private readonly DataContainer<UserCard> _EvolvedCards = new DataContainer<UserCard>();
	private readonly DataContainer<Location> _UnlockedLocations = new DataContainer<Location>();
	private readonly DataContainer<Location> _WonLocations = new DataContainer<Location>();
	private int _deckTeamVictories;
	private int _deckTeamDefenses;
	private readonly Dictionary<int, UserCard> _DeckCardTeam = new Dictionary<int, UserCard>();
	private readonly DataContainer<ActiveUser> _FriendsWithApp = new DataContainer<ActiveUser>();
	private readonly DataContainer<ActiveUser> _FriendsWithoutApp = new DataContainer<ActiveUser>();
	private readonly DataContainer<Region> _UnlockedRegions = new DataContainer<Region>();

    public readonly DataContainer<Product> ShopBoosterItems = new DataContainer<Product>();
    public readonly DataContainer<Product> ShopGameItems = new DataContainer<Product>();
    public readonly DataContainer<Product> ShopHardCashItems = new DataContainer<Product>();
    public UserCard RecommendedCard;
    public UserCard BestCard = null;
    private bool _showRecommendedCard = true;


	//For testing purposes only
	public const string EDITOR_FACEBOOK_ID = "";
	public const string EDITOR_FACEBOOK_AUTH_TOKEN = "";



	private readonly List<string> _openedRegionsList = new List<string>();

	/// <summary>
	/// Rebuilds the user state from an inventory update and returns the entries it consumed. The
	/// user's articles are first appended to the shared object as "usrar" entries, so the local
	/// save below stores them with the rest of the inventory.
	/// </summary>
	protected override List<ObjectVar> GameUpdateInventory(SharedObject inventorySO)
	{

		ModelLocator model = ModelLocator.instance;

        IList<ObjectVar> items = inventorySO.Items;
		List<ObjectVar> newInventory = new List<ObjectVar>();
		List<UserCard> userCards = new List<UserCard>();
		List<UserCard> userEvolvedCards = new List<UserCard>();
		List<UserCard> cardsToRemove = new List<UserCard>();
		List<string> tutorialsDone = model.TutorialResolverService.TutorialsDone;

		foreach (KeyValuePair<string, int> item in _articles)
		{
			ObjectVar articleObjVar = new ObjectVar();
			inventorySO.addItem(articleObjVar);
			newInventory.Add(articleObjVar);
			articleObjVar.set("_t", "usrar");
			articleObjVar.set("ai", item.Key);
			articleObjVar.set("aq", item.Value);
		}
		((LocalModelService)ModelService.getInstance()).SaveUserGameData(inventorySO, this);

		// The deck and the opened regions are rebuilt from scratch on every update. Cards,
		// locations and shop offers are merged into the existing containers instead.
		_DeckCardTeam.Clear();
		_openedRegionsList.Clear();

		foreach (ObjectVar field in items)
		{

			string _t = field.getString("_t");

			switch (_t)
			{
				case "usrc":
					UserCard toAddCard = new UserCard(field);
                    UserCard cardInUsers;
                    // An existing card is merged in place, so any code holding a reference to it
                    // sees the new data. Its target data is cleared first so old targets don't
                    // survive the merge.
                    if (this._Cards.TryGet(toAddCard.Id, out cardInUsers))
					{
						cardInUsers.TargetDatas.Clear();
						cardInUsers.mergeWith(toAddCard);
					}
					else
					{
						this._Cards.Add(toAddCard);
					}

					// Every card in this update is recorded so that cards absent from it can be
					// dropped after the loop.
					userCards.Add(toAddCard);
					newInventory.Add(field);
					break;
				case "usrevo":
					UserCard userEvolvedCard = new UserCard(field);
                    UserCard evolvedCardInUsers;
                    if (this._EvolvedCards.TryGet(userEvolvedCard.Id, out evolvedCardInUsers))
					{
						evolvedCardInUsers.TargetDatas.Clear();
						evolvedCardInUsers.mergeWith(userEvolvedCard);
					}
					else
					{
						this._EvolvedCards.Add(userEvolvedCard);
					}

					userEvolvedCards.Add(userEvolvedCard);
					newInventory.Add(field);
					break;
                case "usrul":
                    string unlockedLocationId = field.getString("ulid");
                    Location unlockedLocation;
                    Location foo;
                    // A location is added only if the model knows its id and it is not already
                    // unlocked. Unknown ids are skipped, but the entry is still kept in the
                    // returned inventory.
                    if (model.Locations.TryGet(unlockedLocationId, out unlockedLocation) && !this._UnlockedLocations.TryGet(unlockedLocation.Id, out foo))
                    {
                        this._UnlockedLocations.Add(unlockedLocation);
                    }
					newInventory.Add(field);
					break;
				case "usrwl":
					string wonLocationId = field.getString("ulid");
                    Location wonLocation;
                    Location woo;
                    if (model.Locations.TryGet(wonLocationId, out wonLocation) && !this._WonLocations.TryGet(wonLocation.Id, out woo))
                    {
                        this._WonLocations.Add(wonLocation);
                    }
					newInventory.Add(field);
					break;
				case "usrdc":
					string userCardId = field.getString("dc");
					int position = field.getNotNullInteger("pos");
					// The card is looked up in _Cards, so it is found only if its "usrc" entry was
					// merged earlier in this update or in a previous one.
					UserCard currentDeckCard = this._Cards.Get(userCardId);
					// A repeated position overwrites the earlier card, so the last entry for a
					// slot wins.
					if (this._DeckCardTeam.ContainsKey(position))
					{
						this._DeckCardTeam[position] = currentDeckCard;
					}
					else
					{
						this._DeckCardTeam.Add(position, currentDeckCard);
					}
					newInventory.Add(field);
					break;
                case "usrbc":
					this._Cards.TryGet(field.getString("bci"), out this.BestCard);
					newInventory.Add(field);
					break;
                case "usrtwr":
                case "usrsrp":
                    // This works as a latch: once either entry type turns the popup on, later
                    // entries in the same update can't turn it off.
                    if (!ShowRewardPopup)
					    ShowRewardPopup = field.getBooleanNullIsFalse("srp");
					newInventory.Add(field);
					break;
                case "usrlwra":
					// The ranking is taken only while it is still 0, so the first non-zero value
					// received is kept.
					if (LastWeekRanking == 0)
						LastWeekRanking = field.getNotNullInteger("ran");
					newInventory.Add(field);
					break;
				case "usror":
					_openedRegionsList.Add(field.getString("opre"));
					newInventory.Add(field);
					break;
				case "usradc":
					model.DojoAPI.AccumulatedCoins = field.getIntegerNullIsZero("adc");
					newInventory.Add(field);
					break;
				case "usrrec":
					RecommendedCard = new UserCard(field);
					newInventory.Add(field);
					break;
				case "usrtut":
					string val = field.getString("tut");
					if (!tutorialsDone.Contains(val))
					{
						tutorialsDone.Add(val);
					}
					newInventory.Add(field);
					break;
				// Scores and the daily reward are read but never added to the returned inventory.
				case "usrpts":
					//Who_power_il_deck_team_victories
					this._deckTeamVictories = field.getNotNullInteger("vi");
					//Who_power_il_deck_team_defenses
					this._deckTeamDefenses = field.getNotNullInteger("df");
					break;
                case "usrdr":
                    CurrentDailyRewardWeek = new DailyRewardWeek(field);
                    break;
				case "usrboit":
					ShopBoosterItems.Add(new Product(field));
					newInventory.Add(field);
					break;
				case "usrsgi":
					ShopGameItems.Add(new Product(field));
					newInventory.Add(field);
					break;
				case "usrshci":					
					ShopHardCashItems.Add(new Product(field));
					newInventory.Add(field);
					break;
			}
		}

		//Update inbox
		MessagesCenterManager.Instance.UpdateInbox(inventorySO);
	
		// Regions are derived from the unlocked locations and are only ever added. A region stays
		// unlocked even after its locations disappear.
		foreach (Location unlockedLocation in this.UnlockedLocations)
        {
			Region reg = unlockedLocation.GetRegion();
			if (reg != null)
			{
				Region foo;
				if (!this._UnlockedRegions.TryGet(reg.Id, out foo))
				{
					this._UnlockedRegions.Add(reg);
				}
			}
        }

		cardsToRemove.Clear();

		foreach (UserCard userCard in this.Cards)
		{
			if (userCards.Contains(userCard) == false)
			{
				cardsToRemove.Add(userCard);
			}

		}

		foreach (UserCard userCardToRemove in cardsToRemove)
		{
			this._Cards.Remove(userCardToRemove);
		}

		//Se remuven todas las cartas evolucionadas que no vienen en la lista de cartas evolucionadas del usuario
		if (userEvolvedCards.Count > 0)
		{
			cardsToRemove.Clear();

			foreach (UserCard userEvolvedCard in this.EvolvedCards)
			{
				if (userEvolvedCards.Contains(userEvolvedCard) == false)
				{
					cardsToRemove.Add(userEvolvedCard);
				}

			}

			foreach (UserCard userEvolvedCardToRemove in cardsToRemove)
			{
				this._EvolvedCards.Remove(userEvolvedCardToRemove);
			}
		}
		return newInventory;
	}

	#region FUNCTIONS
	public override long GetMillisForASoftCurrencyUnitGeneration()
	{
		// The config text must be a plain integer; long.Parse throws on empty or non-numeric text.
		return long.Parse(ModelLocator.instance.localizationManager.GetText("GameConfiguration.millisForNextEnergy"));
	}

    /// <summary>
    /// PvP opens once the main tutorial is done.
    /// </summary>
    public override bool HasUnlockedPvp
    {
        get { return HasCompletedMainTutorial(); }
    }

    public bool IsJustRegistered
    {
        get { return ObjectVar.getBooleanNullIsFalse("usrjtrtd"); }
    }

    public bool HasDailyReward
    {
        get
        {
            return null != this.CurrentDailyRewardWeek;
        }
    }

    public DailyRewardWeek CurrentDailyRewardWeek
    {
        get;
        set;
    }

    public int CardsLimit
    {
        get{return 50;}
    }

    /// <summary>
    /// The limit is fixed at 50, so with 50 cards this is already true.
    /// </summary>
    public bool IsOutCardsLimit
    {
        get { return this.Cards.Count >= this.CardsLimit; }
    }

	/// <summary>
	/// Returns a new list on every call. Adding to or removing from it never changes the stored
	/// cards.
	/// </summary>
	public List<UserCard> Cards
	{
		get {
            return new List<UserCard>(this._Cards.GetAll());
		}
	}

	public List<UserCard> GetCardsWithoutDeck()
	{
		List<UserCard> cards = new List<UserCard>(this.Cards);
		foreach (KeyValuePair<int, UserCard> pair in DeckCardTeam)
		{
			cards.Remove(pair.Value);
		}
		return cards;
	}

	public List<UserCard> GetCardsDeckList()
	{
		List<UserCard> deckDataProviderTeam = new List<UserCard>();
		foreach (KeyValuePair<int, UserCard> card in this.DeckCardTeam)
		{
			deckDataProviderTeam.Add(card.Value);
		}

		return deckDataProviderTeam;
	}

	public List<UserCard> EvolvedCards
	{
		get { return new List<UserCard>(this._EvolvedCards.GetAll()); }
	}

	public List<Location> UnlockedLocations
	{
		get
		{
			return new List<Location>(this._UnlockedLocations.GetAll());
		}
	}

	public ReadOnlyCollection<Location> WonLocations
	{
		get
		{
			return this._WonLocations.GetAll().AsReadOnly();
		}
	}

	public ReadOnlyCollection<Region> UnlockedRegions
	{
		get
		{
			return _UnlockedRegions.GetAll().AsReadOnly();
		}
	}

	/// <summary>
	/// Door 1 is always playable and doors at or below 0 never are. Any other door needs an
	/// unlocked floor at or above its number.
	/// </summary>
	public bool CanPlayEventDoor(int doorNumber, GameEvent gameEvent, GameEventDifficulty gameEventDifficulty)
	{
		if(doorNumber <= 0)
		{
			return false;
		}
		else if(doorNumber == 1)
		{
			return true;
		}
		
		return doorNumber <= this.LastUnlockedEventDoor(gameEvent, gameEventDifficulty);
		
	}

    public int LastUnlockedEventDoor(GameEvent gameEvent, GameEventDifficulty gameEventDifficulty)
    {
        // Starts at door 1. The result is the highest floor number whose id is among the unlocked
        // locations. For example, unlocked floors 2 and 4 give 4.
        int lastUnlockedEventDoor = 1;

        Dictionary<string, Location> locationsByIdMap = new Dictionary<string,Location>();

        foreach (Location location in this.UnlockedLocations)
        {
            // Dictionary.Add throws if two unlocked locations share an id.
            locationsByIdMap.Add(location.Id, location);
        }

        foreach (EventFloor eventFloor in gameEvent.GetFloors(gameEventDifficulty))
        {
            int unlockedDoorNumber = eventFloor.Number;
            if (unlockedDoorNumber > lastUnlockedEventDoor && locationsByIdMap.ContainsKey(eventFloor.Id))
            {
                lastUnlockedEventDoor = unlockedDoorNumber;
            }
        }

        return lastUnlockedEventDoor;
    }

	/// <summary>
	/// Regiones sin eventos
	/// </summary>
	/// <value>The unlocked regions without events.</value>
	public List<Region> UnlockedRegionsWithoutEvents
	{
		get
		{
			List<Region> regions = new List<Region>();
			foreach (Region region in this.UnlockedRegions)
			{
				if (!region.IsEvent)
				{
					regions.Add(region);
				}
			}
			return regions;
		}
	}

	public Dictionary<int, UserCard> DeckCardTeam
	{
		get
		{
			// A copy, so callers can't change the deck; it is rebuilt only by GameUpdateInventory.
			return new Dictionary<int, UserCard>(this._DeckCardTeam); 
		}
	}

	public List<ActiveUser> FriendsWithApp
	{
		get
		{
			return new List<ActiveUser>(this._FriendsWithApp.GetAll()); 
		}
	}

	public List<ActiveUser> FriendsWithoutApp
	{
		get
		{
            return new List<ActiveUser>(this._FriendsWithoutApp.GetAll());
		}
	}

	private Dictionary<int, int> GashaKeysMap
	{
		get
		{
			return ObjectVar.GetIntIntDictionary("usrgak", ':', '_');
		}
	}

	public Level LevelObject
	{
		get
		{
			return ModelLocator.instance.Levels.Get(string.Empty + ModelLocator.instance.UserInfo.Level);
		}
	}

	/// <summary>
	/// The amount of new notifications (not read yet) included in battle logs
	/// </summary>
	public int NewBattleLogsCount
	{
		get
		{
			return ObjectVar.getIntegerNullIsZero("usrnblc");
		}
	}

	/// <summary>
	/// Last week ranking using the StarsConqueredForBattlePvpRanking
	/// </summary>
	/// <value>The last week ranking.</value>
	public int LastWeekRanking
	{
		get
		{
			return ObjectVar.getIntegerNullIsZero("ran");
		}

		set
		{
			this.ObjectVar.set("ran", value);
		}
	}

    public bool ShowRewardPopup
    {
        get
        {
            return ObjectVar.getBooleanNullIsFalse("srp");
        }
        set
        {
            this.ObjectVar.set("srp", value);
        }
    }

    public bool ShowRecommendedCard
    {
        get
        {
            return this._showRecommendedCard;
        }
        set
        {
            this._showRecommendedCard = value;
        }
    }

	public int DeckTeamVictories
	{
		get
		{
			return this._deckTeamVictories;
		}
	}

	public int DeckTeamDefenses
	{
		get
		{
			return this._deckTeamDefenses;
		}
	}

	#region Enery

	public int Energy
	{
		get { return ObjectVar.getNotNullInteger("usregy"); }
	}

	public int MaxEnergy
	{
		get { return ObjectVar.getNotNullInteger("usrmey"); }
	}

	#endregion

	#region Hard Cash

	#region IAB Purchase

	public int TotalHardCashPurchased
	{
		get { return ObjectVar.getIntegerNullIsZero("usrthcp"); }
	}

	//First order
    public long FirstHardCashPurchase
	{
		get { return ObjectVar.getLongNullIsZero("usrfhcp"); }
	}
	#endregion

	#endregion
	public long RegistrationDate
	{
		get { return ObjectVar.getLongNullIsZero("usrrgt"); }
	}

	#region PROMOTIONS

	#region NEWS

	public List<string> NewsAlreadyRead
	{
		get { return ObjectVar.GetStringList("usrrnewsids", '|'); }
	}

	#endregion

	#endregion

	public List<Potion> ItemsInventoryForBattle
	{
		get
		{
			var model = ModelLocator.instance;
			var inventory = new List<Potion>();
			foreach (var currentId in ObjectVar.GetStringList("usriinvty", '|'))
			{
				if (string.IsNullOrEmpty(currentId) || string.IsNullOrEmpty(currentId.Trim())) continue;
				Debug.Log("{" + currentId + "}");
				// Each non-blank id must exist in the potion model. The ids are separated by '|'.
				inventory.Add(new Potion(model.Potions.Get(currentId)));
			}

			return inventory;
		}
	}
	#endregion

	//busca en la lista de regiones abiertas del usuario
	public bool containsOpenedRegion(Region _region)
	{
		foreach (string _strId in _openedRegionsList)
		{
			if (_strId.Equals(_region.Id))
			{
				return true;
			}
		}

		return false;
	}


	#region USER ARTICLES

	public Dictionary<string, int> GetArticlesWithType(int type)
	{
		Dictionary<string, int> items = new Dictionary<string, int>();

		foreach (var item in this._articles)
		{

			// Article keys have the form "type_id". A key without '_' makes splitedIds[1] throw.
			// Two keys with the same id under the same type make Add throw.
			var splitedIds = item.Key.Split('_');
			if (splitedIds[0].Equals(type.ToString()))
			{
				items.Add(splitedIds[1], item.Value);
			}
		}

		return items;
	}
	#endregion

	public string PurchasePayload
	{
		get { return ObjectVar.getString("ppyl"); }
	}
	
	/// <summary>
	/// Gets the potion by it IDs from the potions entire list in the 'ModelLocator'
	/// </summary>
	/// <param name="id">the ID to find needs a "Type_PotionId" format, were type is unlimited and the potion ID is consecutive from 0</param>
	/// <returns>the potions class instance</returns>
	public Potion GetPotionById(string id)
	{
		List<Potion> potionsList = ModelLocator.instance.Potions.GetAll();

		foreach (Potion potion in potionsList)
		{
			if(id == potion.Id)
			{
				return potion;
			}
		}

		return null;
	}

	/// <summary>
	/// Gets all the user's potions and sum their quantity with a linear algorithm.
	/// <remarks> it does not get the landed potions and detect of the user have a potion or not </remarks>
    /// It 1 Complementary Class methods
	/// </summary>
	/// <returns>the potion total quantity</returns>
	public int GetPotionsAmountQty()
	{
		//Get the list of the entire potions
		List<Potion> potionsList = ModelLocator.instance.Potions.GetAll();

		//Get article Id the user's potions
		Dictionary<string, int> articles = GetArticlesWithType(0);

		int potionTotalQty = 0;
		int userPotionsQty = 0;

		//creates the loop linear, it's an linear search
		for(int i = 0; i < potionsList.Count; i++)
		{
			Potion potion = potionsList[i];

			if(!articles.TryGetValue(potion.Id, out userPotionsQty))
			{
				userPotionsQty = 0;
			}

			potionTotalQty += userPotionsQty;
		}

		return potionTotalQty;
	}

	/// <summary>
	/// Gets the card by it identifier.
	/// </summary>
	/// <returns>The card by identifier.</returns>
	/// <param name="userCardId">User card identifier.</param>
	public UserCard GetCardById(string userCardId)
	{
		UserCard card;
		if (this._Cards.TryGet(userCardId, out card))
			return card;
		return null;
	}

	/// <summary>
	/// Gets the region by it identifier.
	/// </summary>
	/// <returns>The region by identifier.</returns>
	/// <param name="regionId">Region identifier.</param>
	public Region GetRegionById(string regionId)
	{
		Region region;
		if (this._UnlockedRegions.TryGet(regionId, out region))
		{
			return region;
		}
		else
		{
			return null;
		}
	}

	#region Tutorial System
	
	/// <summary>
	/// Check to see if the main Tutorail, where you choose the favorite family, has been completed
	/// </summary>
	public bool HasCompletedMainTutorial()
	{
		return TutorialIsDone("basic");
	}
	
	/// <summary>
	/// Check to see if the Fusion Tutorail main section has been completed
	/// </summary>
	public bool HasCompletedFusionTutorial()
	{
		return TutorialIsDone("fusion");
	}
	
	/// <summary>
	/// Checks one specific tutorial key to check if has been played
	/// </summary>
	public bool TutorialIsDone(string tutorialKey)
	{
		if (ModelLocator.instance.TutorialResolverService.TutorialsDone.Contains(tutorialKey))
		{
			return true;
		}
			
		return false;
	}
	
	/// <summary>
	/// Saved the most recent tutorial done, avoid adding the same tutorial done twize
	/// </summary>
	public void SaveTutorialDone(string tutorialKey, Action okCallback)
	{
		ModelLocator.instance.TutorialResolverService.SaveTutorialDone(tutorialKey, okCallback);
	}

	#endregion
	
	public bool CanConsumeEnergy(int value)
	{
		return this.Energy >= value;
	}

	/// <summary>
	/// The stored energy is not capped at MaxEnergy, and a negative qty lowers it.
	/// </summary>
	public void AddEnergy(int qty)
	{
		this.ObjectVar.set("usregy", this.Energy + qty);
	}

	private Dictionary<string,string> GetLastGainedEventCheckpointRewardsByEventMap()
	{
		return this.ObjectVar.GetStringStringDictionary("usrgecrw", '^', '*');
	}

	private Dictionary<string, int> GetRankByEventMap()
	{
		return this.ObjectVar.GetStringIntDictionary("usrevtrnk", '^', '*');
	}

	private Dictionary<string, int> GetEventPointsToNextRankPositionByEventMap()
	{
		return this.ObjectVar.GetStringIntDictionary("usrevtrnkeptnp", '^', '*');
	}
	
	private Dictionary<string, int> GetEventPointsByEventMap()
	{
		return this.ObjectVar.GetStringIntDictionary("usrevtpot", '^', '*');
	}

    public int FreeCaptureRecalls
    {
        get
        {
            return this.ObjectVar.getIntegerNullIsZero("usrevtfcrc");
        }
    }

    public int PremiumCaptureRecalls
    {
        get
        {
            return this.ObjectVar.getIntegerNullIsZero("usrevtpcrc");
        }
    }

	public int GetEventPoints(string eventId)
	{
		int eventPoints = 0;
		this.GetEventPointsByEventMap().TryGetValue(eventId, out eventPoints);
		return eventPoints;
	}
	
	public int? GetRank(string eventId)
	{
		// TryGetValue writes 0 when the event is missing, so the -1 is overwritten. Both 0 and -1
		// are treated as no rank.
		int rank = -1;///By Default the rank is minus one, because sometime the edt does not send the user ranking par event
		this.GetRankByEventMap().TryGetValue(eventId, out rank);
		return rank == 0 || rank == - 1
			? null
			: (int?) rank;
	}

	public int? GetEventPointsToNextRankPosition(string eventId)
	{
		int eventPointsToNextRankPosition = -1;///By Default the event points to next rank position is minus one, because sometime the edt does not send the user ranking par event
		// Same as GetRank: a missing event yields 0, which is returned as null.
		this.GetEventPointsToNextRankPositionByEventMap().TryGetValue(eventId, out eventPointsToNextRankPosition);
		return eventPointsToNextRankPosition == 0 || eventPointsToNextRankPosition == -1
			? null
			: (int?)eventPointsToNextRankPosition;
	}

	public string GetRankString(string eventId)
	{
		int? rank = this.GetRank(eventId);
		return !rank.HasValue 
			? "--"
			: rank.ToString();
	}

	public EventCheckpoint GetLastGainedEventCheckpoint(GameEvent gameEvent)
	{
		string eventCheckpointId;
		this.GetLastGainedEventCheckpointRewardsByEventMap().TryGetValue(gameEvent.Id, out eventCheckpointId);
		return eventCheckpointId == null 
			? null 
			: gameEvent.GetEventCheckpoint(eventCheckpointId);
	}

	//This method is suppouse to be called after call the method GetLastGainedEventCheckpoint
	public EventCheckpoint GetCheckpointAfter(EventCheckpoint checkpoint, GameEvent gameEvent)
	{
		// Returns the first checkpoint in list order with more points, so the result depends on
		// the order of EventCheckpoints.
		foreach (EventCheckpoint eventCheckpoint in gameEvent.EventCheckpoints)
		{
			if (eventCheckpoint.EventPoints > checkpoint.EventPoints)
			{
				return eventCheckpoint;
			}
		}

		return null;
	}

	/// <summary>
	/// The mode is 0 for any checkpoint, 1 for highlighted only, and 2 for non-highlighted only.
	/// Any other value never matches, so null is returned.
	/// </summary>
	public EventCheckpoint GetNextCheckpointFor(GameEvent gameEvent, int zeroForAll_OneForHighlightedOnly_TwoForNonHighlighted)
	{
		EventCheckpoint lastGainedEventCheckpoint = this.GetLastGainedEventCheckpoint(gameEvent);
		// With no gained checkpoint, any checkpoint above 0 points qualifies.
		int lastGainedEventPoints = lastGainedEventCheckpoint == null ? 0 : lastGainedEventCheckpoint.EventPoints;
		foreach (EventCheckpoint eventCheckpoint in gameEvent.EventCheckpoints)
		{
			if (eventCheckpoint.EventPoints > lastGainedEventPoints 
				&& (zeroForAll_OneForHighlightedOnly_TwoForNonHighlighted == 0
					|| (zeroForAll_OneForHighlightedOnly_TwoForNonHighlighted == 1 && eventCheckpoint.HighlightReward)
					|| (zeroForAll_OneForHighlightedOnly_TwoForNonHighlighted == 2 && !eventCheckpoint.HighlightReward)))
			{
				return eventCheckpoint;
			}
		}

		return null;
	}

	public string GetPointsForNextCheckpoint(GameEvent gameEvent)
	{
		EventCheckpoint nextEventCheckpoint = this.GetNextCheckpointFor(gameEvent, 0);
		return nextEventCheckpoint == null 
			? "--" 
			: (nextEventCheckpoint.EventPoints - this.GetEventPoints(gameEvent.Id)).ToString();
	}

	public bool HasWonLocation(string locationId)
	{
		// Scans every won location and does not stop at the first match.
		bool hasWon = false;
		foreach (Location location in WonLocations)
		{
			if (location.Id.Equals(locationId))
				hasWon = true;
		}
		return hasWon;
	}

    /// <summary>
    /// Gets the purchased qty per product to day. 
    /// The key is the product id, the value the qty this user had purchase this day
    /// </summary>
    /// <value>The qty of artiacle purchased by the user from the last reset.</value>
	private Dictionary<string, int> CurrentProductPurchasesToday
	{
		get 
		{ 
			return this.ObjectVar.GetStringIntDictionary("usrcppty", '^', '*'); ; 
		}
	}

	/// <summary>
    /// Gets the total qty purchases from product. 
    /// The key is the product id, the value the qty this user had purchase of all time.
 	/// </summary>
	/// <value>The product purchases of all time</value>
	private Dictionary<string, int> ProductPurchasesAllTimes
	{
		get 
		{ 
			return this.ObjectVar.GetStringIntDictionary("usrppfat", '^', '*');
		}
	}

	public bool CanShowProductForUser(Product product)
	{
		int userDayProductsPurchased = 0;
		
		this.CurrentProductPurchasesToday.TryGetValue(product.Id, out userDayProductsPurchased);
		// A limit of 0 or less means no limit. For example, with a daily max of 3 and 3 bought
		// today, the product is hidden; with 2 bought, it stays visible.
		if (product.MaxDailyUserPurchases > 0 && userDayProductsPurchased > 0 && userDayProductsPurchased >= product.MaxDailyUserPurchases)
		{
			return false;
		}

		int userProductsPurchased = 0;
		
		this.ProductPurchasesAllTimes.TryGetValue(product.Id, out userProductsPurchased);
		// The all-time limit works the same way; both limits must pass for the product to show.
		if (product.MaxTotalUserPurchases > 0 && userProductsPurchased > 0 && userProductsPurchased >= product.MaxTotalUserPurchases)
		{
			return false;
		}

		return true;
	}
	
	/// <summary>
	/// Returns the whole user profile to String.
	/// It should be used only for testing purpouses
	/// </summary>
	/// <returns>Returns the whole profile as a String</returns>
	public override string ToString()
	{
		StringBuilder sb = new StringBuilder(400);

		//Title
		sb.Append("Softcash: [" + SoftCurrency + "]\n");
		sb.Append("Hardcash: [" + HardCurrency + "]\n");
		sb.Append("timeselite: [" + TimesTopRanked + "]\n");
		sb.Append("victories: [" + PvpVictories + "]\n");
		sb.Append("defeats: [" + PvpDefeats + "]\n");
		sb.Append("energy: [" + Energy + "]\n");
		sb.Append("maxEnergy: [" + MaxEnergy + "]\n");

		//Cards
		sb.Append("CARDS\n");
		foreach (UserCard userCard in Cards)
		{
			sb.Append("User card id: [" + userCard.Id + "]\n");
			sb.Append("Level: [" + userCard.Level + "]\n");
		}
		
		
		//Unlocked Locations
		sb.Append("UNLOCKED LOCATIONS\n");
		foreach (Location location in UnlockedLocations)
		{
			sb.Append("Location id: [" + location.Id + "]\n");
		}

		//Unlocked Regions
		sb.Append("UNLOCKED REGIONS\n");
		foreach (Region region in UnlockedRegions)
		{
			sb.Append("Region id: [" + region.Id + "]\n");
		}

		//Potions for battle
		sb.Append("POTIONS\n");
		
		foreach (KeyValuePair<string, int> kvp in GetArticlesWithType(0))
		{
			sb.Append("Potion id: [" + kvp.Key + "]\n");
			sb.Append("Potion qty: [" + kvp.Value + "]\n");
		}

		return sb.ToString();
	}
}

/// <summary>
/// User profile extension. 
/// All property and method which we want to add to the Bean.UserProfile class 
/// </summary>
public static class UserProfileExtension
{
	/// <summary>
	/// Calculated for WhoPower
	/// </summary>
	/// <returns>The card.</returns>
	/// <param name="userProfile">User profile.</param>
	public static UserCard BestCard(this Bean.UserProfile userProfile)
	{
		// Builds the card from the profile's own data on each call, not from the user's card list.
		return new UserCard(userProfile);
	}


	/// <summary>
	/// Classification
	/// </summary>
	/// <returns>The classification.</returns>
	/// <param name="userProfile">User profile.</param>
    /// <param name="spriteId">Sprite identifier.</param>
    public static string Classification(this Bean.UserProfile userProfile, out string spriteId)
	{
		return ModelLocator.instance.EndGameService.GetChampionTitle(userProfile.TimesTopRanked, out spriteId);
	}

	public static int CardsCount(this Bean.UserProfile userProfile)
	{
		return userProfile.getNotNullInteger("cc");
	}
	
	/// <summary>
	/// Returns the profile as a String.
	/// </summary>
	/// <returns>The string.</returns>
	/// <param name="userProfile">User profile.</param>
	public static string toString(this Bean.UserProfile userProfile)
	{
        // The sprite id from Classification is discarded.
        string spriteId = null;
		StringBuilder sb = new StringBuilder(200);
		sb.Append(userProfile.ToString())
			.Append("\n BestCard [").Append(userProfile.BestCard()).Append("]\n")
			.Append(" Classification [").Append(userProfile.Classification(out spriteId)).Append("]\n")
			.Append(" CardsCount [").Append(userProfile.CardsCount());
		return sb.ToString();
	}
}
