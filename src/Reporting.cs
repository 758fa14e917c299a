/*
 * Turns game actions into named analytics events with flat string-to-string parameter maps. Each
 * public method fixes an event name and lists alternating keys and values. Id and Ids reduce
 * records to their "_i" ids, and Log builds the dictionary from those pairs before handing it to
 * Commons.Metrics.LogEvent. StageEnded and EventStageEnded share LogStageEnded and differ only in
 * the event name.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Net;

/// <summary>
/// Game analytics events. Each one builds its parameters and goes through Commons.Metrics.LogEvent;
/// null parameters are left out.
/// </summary>
public static class Reporting
{
	public static void FacebookConnect(string facebookId) { Log("facebookConnect", "fbid", facebookId); }

	public static void PushNotification(string notificationType) { Log("pushNotification", "type", notificationType); }

	public static void StepTutorial(string step) { Log("tutorialStep", "step", step); }

	public static void GameRegister() { Log("register"); }

	public static void SceneNavigation(string fromSection, string toSection) { Log("navigation", "from", fromSection, "to", toSection); }

	public static void ClientError(string message, string detail) { Log("clientError", "msg", message, "detail", detail); }

	public static void UserRefillEnergy(string energyBefore, string hardCost) { Log("refillEnergy", "energy", energyBefore, "cost", hardCost); }

	public static void UserLevelUp(string level, string newLevel, string xp, string newXp)
	{
		Log("userLevelUp", "lvl", level, "newLvl", newLevel, "xp", xp, "newXp", newXp);
	}

	public static void DailyBonus(string rewardCode, int quantity, int day) { Log("dailyBonus", "reward", rewardCode, "qty", quantity, "day", day); }

	public static void StageStart(Location location) { Log("stageStart", "loc", Id(location)); }

	public static void EventStageStart(Location floor, string difficulty) { Log("eventStageStart", "loc", Id(floor), "diff", difficulty); }

	public static void EventStageStart(Location location, string difficulty, string fromLocationId)
	{
		Log("eventStageStart", "loc", Id(location), "diff", difficulty, "from", fromLocationId);
	}

	public static void StageEnded(SinglePlayerGameData data, int result, int enemiesKilled, bool firstTime, List<Potion> potions, int coins, int seconds, int resurrections)
	{
		LogStageEnded("stageEnded", data, result, enemiesKilled, firstTime, potions, coins, seconds, resurrections);
	}

	public static void EventStageEnded(SinglePlayerGameData data, int result, int enemiesKilled, bool firstTime, List<Potion> potions, int coins, int seconds, int resurrections)
	{
		LogStageEnded("eventStageEnded", data, result, enemiesKilled, firstTime, potions, coins, seconds, resurrections);
	}

	private static void LogStageEnded(string eventName, SinglePlayerGameData data, int result, int enemiesKilled, bool firstTime, List<Potion> potions, int coins, int seconds, int resurrections)
	{
		// A null potions list is logged as "potions" = "0" rather than dropped, so this key is
		// present on every stage-end event.
		Log(eventName, "loc", data.locationId, "res", result, "kills", enemiesKilled, "first", firstTime,
			"potions", potions == null ? 0 : potions.Count, "coins", coins, "secs", seconds, "resurrections", resurrections);
	}

	public static void BattleEnd(SinglePlayerGameData data, int waveIndex, BattleState battle) { Log("battleEnd", "loc", data.locationId, "wave", waveIndex); }

	public static void EventBattleEnd(SinglePlayerGameData data, int waveIndex, BattleState battle) { Log("eventBattleEnd", "loc", data.locationId, "wave", waveIndex); }

	public static void UsePotions(string potionId, Location location, int battle) { Log("usePotion", "potion", potionId, "loc", Id(location), "battle", battle); }

	public static void EventResurrectUse(Location location, int cost, int turn) { Log("eventResurrect", "loc", Id(location), "cost", cost, "turn", turn); }

	public static void StageUserResurrect(Location location, int turn, int cost, BattleState battle) { Log("stageResurrect", "loc", Id(location), "turn", turn, "cost", cost); }

	/// <summary>
	/// Both decks go through Ids, so a null deck drops its key while an empty deck is logged as an
	/// empty string.
	/// </summary>
	public static void ChangeDeckCards(UserCard[] previousDeck, UserCard[] newDeck) { Log("changeDeck", "from", Ids(previousDeck), "to", Ids(newDeck)); }

	public static void CardFusion(UserCard oldCard, UserCard fusedCard, UserCard[] sacrificedCards, int cost)
	{
		// The cast to object lets both branches share one type, so a null fusedCard yields a null
		// value and the "level" key is left out.
		Log("cardFusion", "card", Id(oldCard), "level", fusedCard == null ? (object)null : fusedCard.Level, "sacrificed", Ids(sacrificedCards), "cost", cost);
	}

	public static void BuyBooster(string boosterId, string price, string currencyKind, UserCard[] cards)
	{
		Log("buyBooster", "booster", boosterId, "price", price, "currency", currencyKind, "cards", Ids(cards));
	}

	public static void WorldList(ReadOnlyCollection<Region> regions) { Log("worldList", "regions", Ids(regions)); }

	public static void RegionClicked(Region region) { Log("regionClicked", "region", Id(region)); }

	/// <summary>
	/// A null record gives a null id, which makes Log leave the key out; a record whose "_i" is
	/// unset does the same.
	/// </summary>
	private static string Id(WithIdObjectVar item)
	{
		return item == null ? null : item.Id;
	}

	/// <summary>
	/// Arrays of UserCard and collections of Region are accepted here through interface covariance,
	/// so each element is read as a WithIdObjectVar.
	/// </summary>
	private static string Ids(IEnumerable<WithIdObjectVar> items)
	{
		// Ids are joined with "|", and string.Join writes a null element as empty, so ids "a",
		// null, "c" give "a||c". A null collection gives null and the key is dropped, but an empty
		// one gives "" and is kept.
		return items == null ? null : string.Join("|", items.Select(Id));
	}

	private static void Log(string eventName, params object[] keysAndValues)
	{
		var parameters = new Dictionary<string, string>();
		// Arguments are read in key-value pairs, so an odd trailing key with no value is ignored.
		// A repeated key keeps the last non-null value.
		for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
		{
			// Keys must be strings, or the cast throws; values are turned into text with their own
			// ToString, so true becomes "True".
			if (keysAndValues[i + 1] != null)
				parameters[(string)keysAndValues[i]] = keysAndValues[i + 1].ToString();
		}
		// An event with no non-null parameters, such as GameRegister, is still sent with an empty
		// dictionary.
		Commons.Metrics.LogEvent(eventName, parameters);
	}
}
