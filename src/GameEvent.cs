/*
 * Wraps a server data object that describes a timed game event and derives everything else from it
 * on each access. Its schedule state comes from the "sts" and "ets" millisecond timestamps, and
 * its texts and featured units come from localization keys built from Id. Its checkpoints, end
 * rewards, regions and floors come from filtering the shared ModelLocator collections by this Id.
 * Its images use sprite names and an "Events/" bundle path built from Id. The class has no fields,
 * so every property reads the current model and clock again.
 */
using System;
using System.Collections.Generic;
using Commons;
using UnityEngine;
using DorviLor;
using IxvoDex.Commons;
using Net;

public class GameEvent : AbstractGameData {
	private const string EVENT_HEADER_SPRITE_ID = "EventHeader_";
	private const string EVENT_BACKGROUND_SPRITE_ID = "EventBackground_";
	private const string EVENT_TINY_SPRITE_ID = "EventTiny_";
	private const string EVENT_TINY_WITH_DEGRADATION_SPRITE_ID = "EventTinyDegrade_";
	
	public GameEvent(ObjectVar ov) : base(ov) { }

	public string TimeLeftForStartEventString {
		get {
			return TimeUtils.ConvertDateToString(StartTimestamp);
		}
	}
	
	public string TimeLeftForEndEventString {
		get {
			return TimeUtils.ConvertDateToString(EndTimestamp);
		}
	}

	public string TimeLeftForEndEventStringWithoutSeconds {
		get {
			return TimeUtils.ConvertDateToString(EndTimestamp, false);
		}
	}

	private long StartTimestamp {
		get { return getNotNullLong("sts"); }
	}
	
	private long EndTimestamp {
		get { return getNotNullLong("ets"); }
	}

	/// <summary>
	/// Reads a '|'-separated id list from the localization key "GameEvent.FeaturedUnits.&lt;Id&gt;"
	/// and resolves each id through the card model. Empty segments are skipped, so "u1||u2|" yields
	/// two cards, and a null or blank text yields an empty list.
	/// </summary>
	public List<Card> FeaturedUnits {
		get {
			List<Card> toReturn = new List<Card>();
			
			ModelLocator ml = ModelLocator.instance;
			
			string featuredUnits = ml.localizationManager.GetText("GameEvent.FeaturedUnits." + this.Id);
			if (featuredUnits != null && featuredUnits.Trim().Length > 0) {
				string[] unitIds = featuredUnits.Split(new char[] { '|' });
				if (unitIds != null && unitIds.Length > 0) {
					foreach (string unitId in unitIds) {
						if (!string.IsNullOrEmpty(unitId)) {
							toReturn.Add(ml.Cards.Get(unitId));
						}
					}
				}
			}
			
			return toReturn;
		}
	}

	/// <summary>
	/// Returns the first event in the model whose IsActive holds, which includes an event that
	/// ended less than 24 hours ago.
	/// </summary>
	public static GameEvent GetCurrentEvent() {
		return ModelLocator.instance.GameEvents.GetAll().First(delegate(GameEvent gameEvent) {
			return gameEvent.IsActive;
		});
	}
	
	public GameEventType Type {
		get {return GameEventType.GetFrom(getString("t")); }
	}
	
	/// <summary>
	/// An event that has ended stays active only inside the 24-hour window of
	/// VisibleInAnnouncementsButClosed. An event that has not ended is active once it is no longer
	/// coming soon.
	/// </summary>
	public bool IsActive {
		get {
			if (IsFinished) {
				return VisibleInAnnouncementsButClosed;
			}
			
			return !IsComingSoon;
		}
	}
	
	public bool IsComingSoon {
		get {
			// Coming soon while the span to the start timestamp is positive. At exactly zero the
			// event already counts as started.
			double timeToStart = TimeUtils.TimeSpanForServerMillisTime(StartTimestamp).TotalMilliseconds;
			return timeToStart > 0;
		}
	}

	public bool VisibleInAnnouncementsButClosed {
		get {
			// Example: a span of -10 hours to the end passes the -24 check, so the event still
			// shows, but at -30 hours it does not. A span of 0 is not finished, so it is not
			// reported here either.
			double hoursFromEnd = TimeUtils.TimeSpanForServerMillisTime(EndTimestamp).TotalHours;
			return IsFinished && hoursFromEnd >= -24;
		}
	}
	
	public bool IsFinished {
		get {
			// Finished as soon as the span to the end timestamp drops below zero.
			double hoursFromEnd = TimeUtils.TimeSpanForServerMillisTime(EndTimestamp).TotalMilliseconds;
			return hoursFromEnd < 0;
		}
	}
	
	public List<EventCheckpoint> EventCheckpoints {
		get {
			List<EventCheckpoint> eventCheckpoints = ModelLocator.instance.EventCheckpoints.GetAll().Filter(delegate (EventCheckpoint eventCheckpoint) {
				return eventCheckpoint.EventId == this.Id;
			});
			// Sorts the filtered list in place by ascending EventPoints, so the lowest checkpoint
			// comes first.
			eventCheckpoints.Sort(delegate(EventCheckpoint eventCheckpoint1, EventCheckpoint eventCheckpoint2) {
				return eventCheckpoint1.EventPoints.CompareTo(eventCheckpoint2.EventPoints);
			});
			return eventCheckpoints;
		}
	}

	/// <summary>
	/// Returned in model order and not sorted, unlike EventCheckpoints.
	/// </summary>
	public List<FinishedEventRewards> FinishedEventRewards {
		get { 
			List<FinishedEventRewards> finishedEventRewards = ModelLocator.instance.FinishedEventRewards.GetAll().Filter(delegate (FinishedEventRewards finishedEventReward) {
				return finishedEventReward.EventId == this.Id;
			});
			return finishedEventRewards;
		}
	}
	
	public string Name {
		get {
			return ModelLocator.instance.localizationManager.GetText("GameEvent.Name." + Id);
		}
	}
	
	public string Lore {
		get {
			return ModelLocator.instance.localizationManager.GetText("GameEvent.Lore." + Id);
		}
	}
	
	public string RulesTitle {
		get {
			return ModelLocator.instance.localizationManager.GetText("GameEvent.RulesTitle." + Id);
		}
	}
	
	public string RulesBody {
		get {
			return ModelLocator.instance.localizationManager.GetText("GameEvent.RulesBody." + Id);
		}
	}
	
	/// <summary>
	/// Builds a client-side event with the keys that StartTimestamp, EndTimestamp and Type read
	/// back. The dates are converted to server milliseconds, and the type is stored by its code so
	/// GameEventType.GetFrom can restore it.
	/// </summary>
	public static GameEvent NewGameEvent(string id, DateTime startTs, DateTime endTs, GameEventType type) {
		ObjectVar ov = new ObjectVar();
		ov.set("_i", id);
		ov.set("_t", "ge");
		ov.set("sts", TimeUtils.DateTimeToServerMillisTime(startTs));
		ov.set("ets", TimeUtils.DateTimeToServerMillisTime(endTs));
		ov.set("t", type.Code);

		return new GameEvent(ov);
	}
	
	/// <summary>
	/// Uses the same IsActive rule as GetCurrentEvent.
	/// </summary>
	public static bool HasActiveEvents() {
		return GetCurrentEvent() != null;
	}

	public override void AddNewInstanceToModel() {
		ModelLocator.instance.GameEvents.Add(this);
	}

	public EventCheckpoint GetEventCheckpoint(string eventCheckpointId) {
		return ModelLocator.instance.EventCheckpoints.GetAll().First(delegate(EventCheckpoint eventCheckpoint) {
			return eventCheckpoint.EventId == this.Id && eventCheckpoint.Id == eventCheckpointId;
		});
	}

	public Region GetRegion(GameEventDifficulty gameEventDifficulty) {
		return ModelLocator.instance.Regions.GetAll().First(delegate(Region region) {
			return region.GameEventDifficulty == gameEventDifficulty && region.EventId == this.Id; 
		});
	}
	
	/// <summary>
	/// Each location of the matching region is wrapped in a new EventFloor on every call. When no
	/// region matches, an empty list is returned instead of null.
	/// </summary>
	public IList<EventFloor> GetFloors(GameEventDifficulty gameEventDifficulty) {
		Region gameEventRegion = GetRegion(gameEventDifficulty);
		if (gameEventRegion != null) {
			return gameEventRegion.GetLocations ().Transform (delegate(Location location) {
				return new EventFloor (location);
			});
		}
		else {
			return new List<EventFloor> (0);
		}
	}
	
	/// <summary>
	/// Finds the location by Id inside the region for the given difficulty and wraps it in a new
	/// EventFloor.
	/// </summary>
	public EventFloor GetFloor(GameEventDifficulty gameEventDifficulty, string locationId) {
		return new EventFloor(GetRegion(gameEventDifficulty).GetLocations().First(delegate(Location aLocation) {
			return aLocation.Id == locationId;
		}));
    }
	
	/// <summary>
	/// Linear search by Number over freshly built floors. Returns null when no floor has that door
	/// number or when the region is missing.
	/// </summary>
	public EventFloor GetFloor(GameEventDifficulty gameEventDifficulty, int doorNumber) {
		foreach(EventFloor eventLocation in GetFloors (gameEventDifficulty)) {
			if (eventLocation.Number == doorNumber) {
				return eventLocation;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Sprite names join a prefix with Id and are loaded from AssetBundlePath. For example, Id "e5"
	/// gives "EventTiny_e5" from "Events/e5".
	/// </summary>
	public void SetTinyImageTo(GameObject imgGameObject) {
		ModelLocator.instance.ChangePicture(imgGameObject, EVENT_TINY_SPRITE_ID + Id, AssetBundlePath, "_a");
	}
	
	public void SetTinyWithDegradationImageTo(GameObject imgGameObject) {
		ModelLocator.instance.ChangePicture(imgGameObject, EVENT_TINY_WITH_DEGRADATION_SPRITE_ID + Id, AssetBundlePath, "_a");
	}
	
	/// <summary>
	/// Uses the "GameEventSprite_" name instead of the EventTiny prefix.
	/// </summary>
	public void SetCommingSoonTinyImageTo (GameObject imgGameObject) {
		ModelLocator.instance.ChangePicture(imgGameObject, SpriteId, AssetBundlePath, "_a");
	}
	
	public void SetHeaderImageTo(GameObject imgGameObject) {
		ModelLocator.instance.ChangePicture(imgGameObject, EVENT_HEADER_SPRITE_ID + Id, AssetBundlePath, "_a");
	}
	
	/// <summary>
	/// Unlike the GameObject overload, this one builds the second sprite name explicitly by
	/// appending "_a" to the header name, and passes two power-of-two sizes.
	/// </summary>
	public void SetHeaderImageTo(AssetBundleComponent assetBundleComponent) {
		assetBundleComponent.SetAssetBundleImage(AssetBundlePath, EVENT_HEADER_SPRITE_ID + Id, EVENT_HEADER_SPRITE_ID + Id + "_a", AssetBundleComponentData.PowerOf2Size._1024, AssetBundleComponentData.PowerOf2Size._128);
	}
	
	public void SetImageBackgroundTo(GameObject imgGameObject) {
		ModelLocator.instance.ChangePicture(imgGameObject, EVENT_BACKGROUND_SPRITE_ID + Id, AssetBundlePath, "_a");
	}
	
	private string SpriteId {
		get {
			return "GameEventSprite_" + Id;
		}
	}

	private string AssetBundlePath {
		get {
			return "Events/" + Id;
		}	
	}
	
	/// <summary>
	/// The key is Id followed by "_HowToObtain", with the card id passed as an extra argument to
	/// the lookup.
	/// </summary>
	public string GetHowToObtainCardText(Card card) {
		return ModelLocator.instance.localizationManager.GetText(Id + "_HowToObtain", card.Id);
	}
}
