/*
 * Holds the state of one single-player battle: the location id, an optional event and difficulty,
 * the player's and enemy's card arrays, rewards and cinematic data. This sits on top of a
 * SharedObject whose items come from the server. The Location property clones the static location
 * once and replays serialized enemy and reward items onto the clone; MergeWithServerData merges
 * server items and rebuilds that cache. The reward totals and the event landing screen read the
 * rewards filled by that rebuild, and the static AddCard and RemoveCard helpers replace the card
 * arrays with new ones.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Net;
using System.Xml.Serialization;
using Utility;
using System.Linq;

public sealed class SinglePlayerGameData : SharedObject {
	
	/// <summary>
	/// Built lazily by Location; null means it must be rebuilt from the current items.
	/// </summary>
	private Location _cachedLocation;
	
	public EndGameData EndGameData;
	public List<Reward> _rewards = new List<Reward> (); 
	
	public UserCard[] hiddenCards;

	public SinglePlayerGameData PreviousSinglePlayerGameData;

	public string prevPvPScreen;
	public object prevPvPScreenData;
	
	public List<Cinematic> cinematicData;
	
	public UserCard[] playerCards;
	public UserCard[] enemyCards;
	
	public bool shouldPlayCinematic = false;
	
	public CinematicTime cinematicTime;
	
	public GameEvent gameEvent;
	
	public GameEventDifficulty gameEventDifficulty;
	
	public string locationId;
	

	
	public SinglePlayerGameData () : base ()
	{
		
	}
	
	/// <summary>
	/// Places each team card at its dictionary key, so keys must run from 0 to Count-1; a key of 3
	/// in a two-card team throws IndexOutOfRangeException.
	/// </summary>
	public SinglePlayerGameData (string _locationId, GameEvent gameEvent = null, GameEventDifficulty gameEventDifficulty = null) {
		locationId = _locationId;
		this.gameEvent = gameEvent;
		this.gameEventDifficulty = gameEventDifficulty;
		Dictionary<int, UserCard> teamCards = ModelLocator.instance.UserInfo.DeckCardTeam;
		playerCards = new UserCard[teamCards.Count];
		foreach (var kvp in teamCards) {
			playerCards[kvp.Key] = kvp.Value;
		}
	}
	
	/// <summary>
	/// Clearing the cache and then reading Location rebuilds the clone, its added enemies and its
	/// rewards from the merged items straight away.
	/// </summary>
	public void MergeWithServerData (SinglePlayerGameData _serverData)
	{
		this.mergeWith (_serverData);
		this._cachedLocation = null;
		Location current = this.Location;
		
	}
	
	
    /// <summary>
    /// Returns a copy and leaves the caller's list untouched. List.Remove drops only the first
    /// equal entry for each hidden card, and a null hiddenCards returns a plain copy.
    /// </summary>
    public List<UserCard> QuitHiddenCards(List<UserCard> cards)
    {
        List<UserCard> newCards = new List<UserCard>(cards);
        if (hiddenCards != null)
        {
            for (int i = 0; i < hiddenCards.Length; i++)
            {
                newCards.Remove(hiddenCards[i]);
            }
        }
        return newCards;
    }
	
		
	
	/// <summary>
	/// The "locRew" rewards reach _rewards here, so the totals below include them only once
	/// Location has been read.
	/// </summary>
	public Location Location {
		get {
			if (this._cachedLocation == null) {
				//clono a location para que ela guarde localmente o que muda durante o combate
				_cachedLocation = ModelLocator.instance.Locations.Get(locationId).Clone(); 
				
				//pega os inimigos adicionados na location serializada
				foreach (ObjectVar ov in this.Items) {
					
					// Each "locen" item names its wave by "waveId" and becomes an enemy on that
					// wave of the clone, which leaves the shared location unchanged.
					if ("locen".Equals(ov.getString("_t"))) {
						LocationWave wave = _cachedLocation.GetWaveById(ov.getString("waveId"));
						wave.AddEnemy(new LocationEnemy(ov));
					}
					
					//recria as rewards a partir dos resultados dele antes
					if ("locRew".Equals(ov.getString("_t"))) {
						this._rewards.Add(new Reward(ov.getString ("rewstr")));
					}
				}

			}
			
			return this._cachedLocation;
		}
		
	}
	
	/// <summary>
	/// Opens the event landing screen and sets its event. Only on a WIN does it add this battle's
	/// rewards, checkpoints and event points, plus those of PreviousSinglePlayerGameData when that
	/// is set; other results pass no rewards.
	/// </summary>
	public void GoToEventLandingScreen (GameResultType gameResult)
	{
		ModelLocator.instance.navigationManager.OpenSection<Event2LandingScreen> (delegate (Event2LandingScreen eventLandingScreen) {
			eventLandingScreen.gameEvent = this.gameEvent;
			if (gameResult == GameResultType.WIN) {
				eventLandingScreen.BattleRewards.AddRange (this._rewards);
				if (this.EndGameData != null)
				{ 
					eventLandingScreen.BattleEventCheckpoints.AddRange (this.EndGameData.EventCheckpoints);
					eventLandingScreen.BattleWonCheckpoints += this.Location.EventPoints;
				}
				if (PreviousSinglePlayerGameData != null) {
					eventLandingScreen.BattleRewards.AddRange (PreviousSinglePlayerGameData._rewards);
					eventLandingScreen.BattleEventCheckpoints.AddRange (PreviousSinglePlayerGameData.EndGameData.EventCheckpoints);
					eventLandingScreen.BattleWonCheckpoints += PreviousSinglePlayerGameData.Location.EventPoints;
				}
			}
		}, true);
	}
	

	public string HiddenPassageLocationId {
		get {return this.ObjectVar.getString ("hidPLocId");}
		
	}
	
	
	/// <summary>
	/// Sums Quantity over SoftCash rewards, so rewards of 50 and 20 give 70; RewardHard does the
	/// same for HardCash.
	/// </summary>
	public int RewardSoft {
		get {
			
			int qty = 0;
			foreach (Reward reward in this._rewards)
			{
				if (reward.IsSoftCash)
				{
					qty += reward.Quantity;
				}
			}				
			return qty;
		}
		
	}
	public int RewardHard { 
		
		get {
			
			int qty = 0;
			foreach (Reward reward in this._rewards)
			{
				if (reward.IsHardCash)
				{
					qty += reward.Quantity;
				}
			}			
			return qty;
		}
		
	}	
	
	/// <summary>
	/// Counts card rewards per card id and ignores Quantity: two rewards of card c1 give c1 → 2,
	/// whatever their quantities.
	/// </summary>
	public Dictionary<string,int> RewardCardsMaps {
		get {
			Dictionary<string, int> cards = new Dictionary<string, int> ();
			foreach (Reward reward in this._rewards)
			{
				if (reward.IsCard)
				{
					
					int qty = 0;
					cards.TryGetValue (reward.Card.Id, out qty);
					qty++;
					cards[reward.Card.Id] = qty;
				}
			}
			return cards;
		}
		
	}		
	
	
	public int ResurrectionCost {
		get { return ObjectVar.getNotNullInteger ("hcn");}
		
	}
	
	public string GameplayId {
		get {return ObjectVar.getString("gpyid"); }
		
	}
	
	
	/// <summary>
	/// Short-circuits, so a null locationId or an event battle never reaches the region lookup;
	/// otherwise the location's region must have Id "tutorial".
	/// </summary>
	public bool isTutorialBattle {
		get {
			return locationId != null && !IsGameEvent && ModelLocator.instance.Locations.Get (locationId).GetRegion().Id == "tutorial";
		}
		
	}
	
	public bool IsGameEvent {
		get {return this.gameEvent != null;}
		
	}
	
	public static void AddCard (SinglePlayerGameData data, UserCard card) {
		AddCard(data, card, false);
	}
	
	public static void AddCard (SinglePlayerGameData data, UserCard card, bool setEnemies) {
		if (setEnemies) {
			AddUserCard(ref data.enemyCards, card);
		}
		else {
			AddUserCard(ref data.playerCards, card);
		}
	}
	
	/// <summary>
	/// Copies into an array one element longer and replaces the caller's field through ref, so [a,
	/// b] plus c becomes a new [a, b, c]; a null field becomes a one-element array.
	/// </summary>
	private static void AddUserCard(ref UserCard[] list, UserCard card) {
		if (list != null) {
			UserCard[] cards = new UserCard[list.Length + 1];
			
			int i = 0;
			for (;i < list.Length; i++) {
				cards[i] = list[i];
			}
			cards[i] = card;
			
			list = cards;
		} else {
			list = new UserCard[] {card};
		}
	}
	
	public static void RemoveCard (SinglePlayerGameData data, UserCard card) {
		RemoveCard(data, card, false);
	}
	
	public static void RemoveCard (SinglePlayerGameData data, UserCard card, bool setEnemies) {
		if (setEnemies) {
			RemoveUserCard(ref data.enemyCards, card);
		}
		else {
			RemoveUserCard(ref data.playerCards, card);
		}
	}
	
	/// <summary>
	/// Keeps only entries that are != card, so every copy of that card is removed. When nothing is
	/// left, the field becomes null rather than an empty array, and AddUserCard accepts that null
	/// again.
	/// </summary>
	private static void RemoveUserCard(ref UserCard[] list, UserCard card) {
		if (list == null) {
			return;
		}
		
		List<UserCard> userCards = new List<UserCard>();
		
		for (int i = 0; i < list.Length; i++) {
			if (list[i] != card) {
				userCards.Add(list[i]);
			}
		}
		
		if (userCards.Count <= 0) {
			list = null;
		} else {
			list = new UserCard[userCards.Count];
			for (int i = 0; i < userCards.Count; i++) {
				list[i] = userCards[i];
			}			
		}
	}
}
