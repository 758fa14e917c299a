/*
 * Represents a map region read from an ObjectVar, with a localized name and description, an
 * optional event id and a comma-separated list of location ids. NewRegion builds an event region
 * in memory whose Id joins the event id to a difficulty name, and the GameEventDifficulty property
 * reads that suffix back. GetLocations resolves the ids through the Locations container, and
 * WasFinish uses it to check progress.
 */
using System;
using System.Collections.Generic;
using Net;

public class Region : AbstractGameData {
	
	public Region (Net.ObjectVar other) : base (other)
	{
	}

	public string Name {
		get {return Locale("na");}
	}
	public string Description {
		get {return Locale("de"); }
	}
	
	public string EventId {
		get {return this.getString ("ev");}
		
	}	
	
	/// <summary>
	/// A region is an event region exactly when "ev" is present.
	/// </summary>
	public bool IsEvent {
		get {return this.EventId != null;}
		
	}	
	
	/// <summary>
	/// The Id is eventId + "_" + the difficulty name, so "ev1" with NOVICE gives "ev1_" followed by
	/// NOVICE's name; the GameEventDifficulty property depends on this suffix. The name and
	/// description fields hold locale keys, and "locs" uses the comma-separated form that
	/// GetLocations reads.
	/// </summary>
	public static Region NewRegion (string eventId, GameEventDifficulty gameEventDifficulty, string nameLocaleKey, string descriptionLocaleKey, string locationIds)
	{
		ObjectVar ov = new ObjectVar ();
		ov.set ("_i", eventId + "_" + gameEventDifficulty.Name);

		ov.set ("_t", "reg");
		ov.set ("na", nameLocaleKey);
		ov.set ("de", descriptionLocaleKey);
		
		ov.set ("ev", eventId);
		ov.set ("locs", locationIds);
		
		return new Region (ov);	
	}	
	
	
	public override void AddNewInstanceToModel ()
	{
		ModelLocator.instance.Regions.Add(this);
	}
	
	
	/// <summary>
	/// Checks the end of the Id against NOVICE, MEDIUM and HARD in that order and returns the first
	/// match; a region without such a suffix gives null.
	/// </summary>
	public GameEventDifficulty GameEventDifficulty {
		get {
			string id = this.Id;
			
			if (id.EndsWith(global::GameEventDifficulty.NOVICE.Name)) {
				return global::GameEventDifficulty.NOVICE;
			}
			
			if (id.EndsWith(global::GameEventDifficulty.MEDIUM.Name)) {
				return global::GameEventDifficulty.MEDIUM;
			}
			
			if (id.EndsWith(global::GameEventDifficulty.HARD.Name)) {
				return global::GameEventDifficulty.HARD;
			}
			
			return null;
			
		}
		
	}
	
	
	public bool WasOpenedBefore {
		get {return ModelLocator.instance.UserInfo.containsOpenedRegion (this);}
	}
	
	
	/// <summary>
	/// Resolves each id in "locs", split on ',', in stored order, so "l1,l2" gives location l1 then
	/// l2.
	/// </summary>
	public List<Location> GetLocations ()
	{
		List<Location> ret = new List<Location> ();
		
		Memory.DataContainer<Location> allLocations = ModelLocator.instance.Locations;
		foreach(string id in GetStringList ("locs", ','))
		{
			ret.Add (allLocations.Get (id));
		}
		
		return ret;
	}
	
	/// <summary>
	/// True only if every location is won, stopping at the first one that is not; a region with no
	/// locations counts as finished.
	/// </summary>
	public bool WasFinish ()
	{
		bool wasFinish = true;
		List<Location> regLocations = GetLocations();
		foreach(Location location in regLocations) {
			if (!location.isWon) {
				wasFinish = false;
				break;
			}
		}
		
		return wasFinish;
	}

}
