/*
 * Tracks which locations are unlocked and which are won, so that later calls can report the ones
 * that changed since a snapshot. UpdateLocations records the last played id and rebuilds both id
 * lists from loc.Locations.GetAll(). GetNewWonLocations and GetNewUnlockedLocations compare the
 * current model against those lists. Clear resets the lists and the flag, so the comparison starts
 * over with the next UpdateLocations.
 */
using Commons;
using Ninjas.BusinessLogic.BusinessLogic.Datatypes;
using System.Collections.Generic;

public class ContentTester
{

	/// <summary>
	/// Ids that were unlocked at the last UpdateLocations; GetNewUnlockedLocations reports only ids
	/// that are missing from this list.
	/// </summary>
	public List<string> unlockedLocations = new List<string>();
	public List<string> wonLocations = new List<string>();
	/// <summary>
	/// Stays true until UpdateLocations runs, and becomes true again after Clear. While it is true,
	/// both GetNew methods return an empty list instead of reporting every location as new.
	/// </summary>
	public bool neverCalled = true;

	protected List<Location> allLocations;
	protected string lastPlayedLocationId;
	public List<Location> unlockedLocationsTemp = new List<Location>();
	public string unlockedRegionId;

	private ModelLocator loc{ get { return ModelLocator.instance; } }

	public string GetLastLocationId()
	{
		return lastPlayedLocationId;
	}

	protected GameResultType _lastResult;
	public GameResultType lastResult
	{
		get { return _lastResult;}
		set {_lastResult = value;}
	}

	public void ClearLastLocation ()
	{
		lastPlayedLocationId = null;
	}

	public void UpdateLocations (string lastPlayed)
	{
		lastPlayedLocationId = lastPlayed;

		neverCalled = false;

		unlockedLocations.Clear ();
		wonLocations.Clear ();

		// Both snapshots are rebuilt from scratch, so a location that lost its unlocked or won
		// state drops out of them.
		allLocations = loc.Locations.GetAll ();
		foreach (Location location in allLocations)
		{
			if (location.isUnlocked)
				unlockedLocations.Add (location.Id);
			if (location.isWon)
				wonLocations.Add (location.Id);
		}
	}

	public List<string> GetNewWonLocations ()
	{
		List<string> locationIDs = new List<string>();

		if (neverCalled)
			return locationIDs;

		allLocations = loc.Locations.GetAll ();

		foreach (Location location in allLocations)
		{
			// Example: the snapshot holds A and B as won, and the model now has A, B and C won, so
			// only C is returned. The snapshot is not updated here, so C keeps being returned
			// until UpdateLocations runs.
			if (location.isWon && !wonLocations.Contains (location.Id))
			{
				locationIDs.Add (location.Id);
			}
		}

		return locationIDs;
	}

	public List<string> GetNewUnlockedLocations ()
	{
		List<string> locationIDs = new List<string>();

		if (neverCalled)
			return locationIDs;

		allLocations = loc.Locations.GetAll ();

		foreach (Location location in allLocations)
		{
			if (location.isUnlocked && !unlockedLocations.Contains (location.Id))
			{
				locationIDs.Add (location.Id);
			}
		}

		return locationIDs;
	}

	/// <summary>
	/// Returns the ids in the region that are unlocked but not yet won, in the region's order. When
	/// there are none it returns null instead of an empty list, so callers must check for null.
	/// </summary>
	public List<string> GetUnlockedLocationsIn (string regionID)
	{
		List<Location> locations = loc.Regions.Get (regionID).GetLocations ();
		List<string> result = new List<string> ();

		System.Text.StringBuilder finalText = new System.Text.StringBuilder ();

		foreach (Location location in locations)
		{
			finalText.Append ("[");
			finalText.Append (location.Id);
			finalText.Append (": unlocked=");
			finalText.Append (location.isUnlocked);
			finalText.Append (" won=");
			finalText.Append (location.isWon);
			finalText.Append ("]");

			if (location.isUnlocked && !location.isWon)
				result.Add (location.Id);
		}

		if (result.Count > 0)
			return result;

		return null;
	}

	public void Clear()
	{
		// The lists are replaced, not cleared, so any caller that kept a reference to the old
		// lists still sees their old contents.
		unlockedLocations = new System.Collections.Generic.List<string>();
		wonLocations = new System.Collections.Generic.List<string>();
		neverCalled = true;
	}

}
