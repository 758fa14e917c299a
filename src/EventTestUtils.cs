/*
 * Builds composable setup actions for event test scenarios. Each factory captures its arguments
 * and returns a delegate which, when run, writes values into the user's ObjectVar or adds items to
 * the shared server parameters. The larger builders call the smaller ones and invoke their
 * delegates right away with the same user and parameters: an event with floors is built from
 * floors, waves, enemies, a region, the event itself and its featured units. Scenarios chain these
 * delegates, so data from later delegates is added on top of data from earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Net;

using IxvoDex.Commons;
using IxvoDex.Tests;

public static class EventTestUtils {

	/// <summary>
	/// Reward strings made of a type name, a semicolon and a value; GetAllRewardTypes returns all
	/// ten of them.
	/// </summary>
	public static string CARD_REWARD_STRING    = "Card;84_1";
	public static string COIN_REWARD_STRING    = "Coin;100";
	public static string CROWN_REWARD_STRING   = "Crown;100";
	public static string POTION_1_REWARD_STRING = "Potion;pot1_3";
	public static string POTION_2_REWARD_STRING = "Potion;pot2_3";
	public static string POTION_3_REWARD_STRING = "Potion;pot3_3";
	public static string POTION_4_REWARD_STRING = "Potion;pot4_3";
	public static string POTION_5_REWARD_STRING = "Potion;pot5_3";
	public static string FREE_RECALL     = "FreeRecall;2";
	public static string PREMIUM_RECALL  = "PremiumRecall;2";


	/// <summary>
	/// Stores a one-entry dictionary under "usrgecrw" that maps the event id to the id followed by
	/// the points, so "evn1" with 10 gives "evn110". GetListOfCheckpointsReceived builds each entry
	/// the same way.
	/// </summary>
	public static Action<UserInfo, SharedObject> SetLastGainedCheckpoint(string gameEventId, int eventPoints){
		return delegate(UserInfo user, SharedObject serverParameters) {
			Dictionary<string, string> lastGainedCheckpoint = new Dictionary<string, string> ();
			lastGainedCheckpoint [gameEventId] = gameEventId + eventPoints;
			user.ObjectVar.SetDictionary ("usrgecrw", '^', '*', lastGainedCheckpoint);
		};
	}

	public static Action<UserInfo, SharedObject> SetRankPositionOfUser(string gameEventId, int rankPosition){
		return delegate(UserInfo user, SharedObject serverParameters) {
			Dictionary<string, int> eventRank = new Dictionary<string, int> ();
			eventRank[gameEventId] = rankPosition;
			user.ObjectVar.SetDictionary("usrevtrnk", '^', '*', eventRank);
		};
	}

	public static Action<UserInfo, SharedObject> SetEventPointsToUser(string gameEventId, int eventPoints){
		return delegate(UserInfo user, SharedObject serverParameters) {
			Dictionary<string, int> userEventPotions = new Dictionary<string, int> ();
			userEventPotions[gameEventId] = eventPoints;
			user.ObjectVar.SetDictionary("usrevtpot", '^', '*', userEventPotions);
		};
	}

	public static Action<UserInfo, SharedObject> SetFinishedEventRewards(string gameEventId, int minInclusiveRank, int maxInclusiveRank, string rewardStringObject){
		return delegate(UserInfo user, SharedObject serverParameters) {
			serverParameters.addItem(FinishedEventRewards.NewFinishedEventRewards(gameEventId, minInclusiveRank, maxInclusiveRank, rewardStringObject));
		}; 
	}

	/// <summary>
	/// Joins the units with "|" and drops the trailing separator, so "a","b" gives "a|b". An empty
	/// array gives an empty string, and so does a single empty string: "|" has length 1 and
	/// Substring(0, 0) is empty. The result is stored as a localization string, so it replaces any
	/// earlier value for the same event.
	/// </summary>
	public static Action<UserInfo, SharedObject> SetFeaturedUnits(string gameEventId, params string[] featuredUnitsArray){
		return delegate(UserInfo user, SharedObject serverParameters) {
			string featuredUnits = string.Empty;
			foreach (string unit in featuredUnitsArray) {featuredUnits += unit + "|";}
			featuredUnits = featuredUnits.Length > 0 ? featuredUnits.Substring(0, featuredUnits.Length-1) : string.Empty;
			TestUtils.AddLocalizationString(serverParameters, "GameEvent.FeaturedUnits." + gameEventId, featuredUnits);
		}; 
	}
	
	/// <summary>
	/// Adds one floor with id "fl" plus its number, its wave, and four enemies on that wave. The
	/// enemies use consecutive card ids starting at enemyCardId, so 111 gives "111" to "114", with
	/// orders 1 to 4 and the same captured EP. An unlocked floor is also marked as won.
	/// </summary>
	public static Action<UserInfo, SharedObject> AddFloorWithWaveAndEnemy(string gameEventId, GameEventDifficulty gameEventDifficulty, int floorNumber, string waveId, int clearFloorEP, int enemyCardId, int capturedEP, bool isUnlocked) {
		return delegate(UserInfo user, SharedObject serverParameters) {
			string floorId = "fl" + floorNumber;
			EventFloor floor1 = EventFloor.NewEventFloor(floorId, gameEventId, floorNumber, 10, clearFloorEP, gameEventDifficulty, waveId);
			LocationWave wave = LocationWave.NewWave (waveId);

			serverParameters.addItem(floor1);
			serverParameters.addItem(wave);

			int enemyOrder = 1;
			serverParameters.addItem(LocationEnemy.NewLocationEnemy (waveId, enemyCardId++ + "", capturedEP, enemyOrder++));
			serverParameters.addItem(LocationEnemy.NewLocationEnemy (waveId, enemyCardId++ + "", capturedEP, enemyOrder++));
			serverParameters.addItem(LocationEnemy.NewLocationEnemy (waveId, enemyCardId++ + "", capturedEP, enemyOrder++));
			serverParameters.addItem(LocationEnemy.NewLocationEnemy (waveId, enemyCardId++ + "", capturedEP, enemyOrder));

			if (isUnlocked) {
				TestUtils.UnlockLocation(user, floor1);
				TestUtils.WonLocation (user, floor1);
			}
		};
	}
	
	/// <summary>
	/// Uses a window from ten days ago to five days from now, measured when this method is called,
	/// so the event is running while the test sets up.
	/// </summary>
	public static Action<UserInfo, SharedObject> AddEventWithFloorQty(
		string gameEventId, GameEventDifficulty gameEventDifficulty, int floorQty, int unlockedFloorQty) {

		return AddEventWithFloorQty (gameEventId, gameEventDifficulty, DateTime.Now.AddDays(-10), DateTime.Now.AddDays(5), floorQty, unlockedFloorQty);
	}

	public static Action<UserInfo, SharedObject> AddEventWithFloorQty(
		string gameEventId, GameEventDifficulty gameEventDifficulty, DateTime startTime, DateTime endTime, 
		int floorQty, int unlockedFloorQty) {

		return delegate (UserInfo user, SharedObject serverParameters) {
			var eventTitleKey = "regionEvent" + gameEventId + ".title";
			var eventDescritionKey = "regionEvent" + gameEventId + ".description";
			StringBuilder floors = new StringBuilder ();
			string waveId = "wv1";
			// Floors 1 to floorQty are created, and a floor is unlocked when its number is at most
			// unlockedFloorQty. For example, floorQty 3 with unlockedFloorQty 1 unlocks fl1 only.
			// Every floor uses wave "wv1", 100 EP for clearing, enemy cards from 111 and 10 EP per
			// capture.
			for (int i = 1; i <= floorQty; i++) {
				bool isUnlocked = i <= unlockedFloorQty;
				AddFloorWithWaveAndEnemy(gameEventId, gameEventDifficulty, i, waveId, 100, 111, 10, isUnlocked).Invoke(user, serverParameters);
				floors.Append("fl"+i).Append(",");
			}
			// Removes the final comma, so three floors give "fl1,fl2,fl3". With zero floors the
			// region gets an empty list.
			var floorsString = floors.Length == 0 ? string.Empty : floors.Remove(floors.Length - 1, 1).ToString();
			serverParameters.addItem (Region.NewRegion (gameEventId, gameEventDifficulty, eventTitleKey, eventDescritionKey, floorsString));
			serverParameters.addItem (GameEvent.NewGameEvent(gameEventId, startTime, endTime, GameEventType.DUNGEON));
			SetFeaturedUnits(gameEventId, string.Empty).Invoke(user, serverParameters);
		};
	}
	
	/// <summary>
	/// Adds checkpoints at initialEventPoint, initialEventPoint + increment, and so on, each with a
	/// reward picked by GetRandom. The loop counts down the captured quantity itself, so a second
	/// run of the same delegate adds nothing; a quantity of zero or less adds none.
	/// </summary>
	public static Action<UserInfo, SharedObject> AddCheckpoints(string gameEventId, int initialEventPoint, int increment, int quantity) {
		return delegate(UserInfo user, SharedObject serverParameters) {
			List<string> rewards = GetAllRewardTypes();
			int ep = initialEventPoint;
			while (quantity-- > 0) {
				serverParameters.addItem(EventCheckpoint.NewEventCheckpoint(gameEventId, ep, rewards.GetRandom (), false));
				ep += increment;
			}
		};
	}
	
	/// <summary>
	/// Puts the user at 10 event points with the 10-point checkpoint as the last one gained, then
	/// adds checkpoints at 10 and 15 that carry the same reward. This makes the 15-point checkpoint
	/// the next one.
	/// </summary>
	public static Action<UserInfo, SharedObject> SetNextCheckpointRewardOfUser (string gameEventId, string boosterRewardString) {
		return delegate(UserInfo user, SharedObject serverParameters) {	
			EventTestUtils.SetEventPointsToUser(gameEventId, 10).Invoke(user, serverParameters);
			EventTestUtils.SetLastGainedCheckpoint(gameEventId, 10).Invoke(user, serverParameters);
			serverParameters.addItem(EventCheckpoint.NewEventCheckpoint(gameEventId, 10, boosterRewardString, false));
			serverParameters.addItem(EventCheckpoint.NewEventCheckpoint(gameEventId, 15, boosterRewardString, true));
		};
	}
	
	/// <summary>
	/// Adds one checkpoint per reward type, spaced by increment. The captured start value is
	/// advanced inside the loop, so with start 0 and increment 5 the first run uses 0 to 45 and a
	/// second run of the same delegate goes on from 50.
	/// </summary>
	public static Action<UserInfo, SharedObject> AddAllTypeOfCheckpoint (string gameEventId, int initialCheckpointEP, int increment) {
		return delegate(UserInfo user, SharedObject serverParameters) {
			foreach(var rewardType in GetAllRewardTypes()) {
				serverParameters.addItem(EventCheckpoint.NewEventCheckpoint(gameEventId, initialCheckpointEP, rewardType, false));
				initialCheckpointEP += increment;
			}
		};
	}
	
	/// <summary>
	/// Prefixes each checkpoint with the event id and joins them with "|", so "evn1" with "10","15"
	/// gives "evn110|evn115". With no checkpoints it returns an empty string.
	/// </summary>
	public static string GetListOfCheckpointsReceived(string eventId, params string[] checkpoints) {
		StringBuilder sb = new StringBuilder ();
		foreach (string checkpoint in checkpoints) {
			sb.Append (eventId).Append (checkpoint).Append ("|");
		}
		return sb.Length == 0 ? string.Empty : sb.Remove(sb.Length - 1, 1).ToString();
	}

	/// <summary>
	/// Returns a new list on each call, so callers can change it without affecting other calls.
	/// </summary>
	public static List<string> GetAllRewardTypes() {
		return new List<string>() { 
			CARD_REWARD_STRING,
			COIN_REWARD_STRING,
			CROWN_REWARD_STRING,
			POTION_1_REWARD_STRING,
			POTION_2_REWARD_STRING,
			POTION_3_REWARD_STRING,
			POTION_4_REWARD_STRING,
			POTION_5_REWARD_STRING,
			FREE_RECALL,
			PREMIUM_RECALL
		};
	}
}
