/*
 * Location record read from a server object, holding energy cost, XP, background, battle end rule,
 * event points and an ordered '|'-separated list of wave ids. Localized texts, unlock and win
 * state, parent, region and cinematics are looked up in ModelLocator on each access. Waves is
 * built once from the wave model and cached. Ids containing "hiddenP" mark hidden passages, whose
 * type is parsed from the Id.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Commons;
using DorviLor;
using IxvoDex.Commons;
using Net;

public class Location : AbstractGameData {
	private List<LocationWave> _waves;

	public Location(ObjectVar other) : base(other) { }
	
	public Location Clone() {
		return new Location(this);
    }
	
	# region Factory
	
	/// <summary>
	/// Sets fixed defaults for background, battle end and XP 100. waveIds is the '|'-separated
	/// string that WaveIds splits.
	/// </summary>
	public static Location NewLocation(int energyCost, string waveIds, int clearFloorEventPoints) {
		ObjectVar ov = new ObjectVar();
        ov.set("ec", energyCost);
        ov.set("wi", waveIds);
		ov.set("bn", "Region1Background2");
		ov.set("be", BattleEndType.DEATH.ToString());
		ov.set("xp", 100);
		ov.set("evp", clearFloorEventPoints);
		
		return new Location(ov);
	}

	#endregion

	public string Name {
		get { return ModelLocator.instance.localizationManager.GetText("LocName." + Id); }
	}
	
	public string Description {
		get { return ModelLocator.instance.localizationManager.GetText("LocDesc." + Id); }
	}

	/// <summary>
	/// Linear scan of the user's unlocked locations, comparing Id values; isWon below does the same
	/// over won locations.
	/// </summary>
	public bool isUnlocked {
		get {
            string id = Id;
			foreach (Location aUnlockedLocation in ModelLocator.instance.UserInfo.UnlockedLocations) {
				if (aUnlockedLocation.Id.Equals(id)) {
					return true;
				}
			}
			return false;
		}
	}
	
	public bool isWon {
		get {
            string id = Id;
			foreach (Location aWonLocation in ModelLocator.instance.UserInfo.WonLocations) {
				if (aWonLocation.Id.Equals(id)) {
					return true;
				}
			}
			return false;
		}
	}

	public bool IsHiddenPassage {
		get {
			return Id.Contains("hiddenP");
		}
	}

	public HiddenPassageType HiddenPassageType {
        get {
            int hiddenPassageStringPosition = Id.IndexOf("hiddenP");

            // Takes the text from the marker up to the next underscore. For example,
            // "r2_hiddenPHardCash_1" gives "hiddenPHardCash" and so HARD_CASH. An Id with no
            // underscore after the marker gives Substring a negative length, which throws, and an
            // unknown name yields null.
            if (hiddenPassageStringPosition >= 0) {
                return global::HiddenPassageType.GetFrom(Id.Substring(hiddenPassageStringPosition, Id.IndexOf("_", hiddenPassageStringPosition) - hiddenPassageStringPosition), true);
            }

            return null;
        }
	}

	public Location Parent {
		get {
			Location location;
			// Returns null when the "pa" id is not found in the location model.
			if (ModelLocator.instance.Locations.TryGet(getString("pa"), out location)) {
				return location;
			}
			else {
				return null;
			}
		}
	}
	
	public int XP {
		get { return getNotNullInteger("xp"); }
	}
	
	public string CinematicName {
		get { return getString("cmn"); }
	}

	public string BackgroundName {
		get { return getString("bn"); }
	}
	
	public BattleEndType BattleEnd {
		get { return BattleEndType.ValueOf(getString("be")); }
	}
	
	private List<string> WaveIds {
		get { return base.GetStringList("wi", '|'); }
	}

	public LocationWave GetWaveById(string id) {
		foreach (LocationWave aWave in Waves) {
			if (aWave.Id.Equals(id)) {
				return aWave;
			}
		}
		return null;
	} 
	
	public List<LocationWave> Waves {
		get {
			// Built on first access only, so later changes to "wi" are not picked up. Each wave
			// wraps the model wave in a new LocationWave with its own enemy container, cleared so
			// the wave starts with no enemies.
			if (_waves == null) {
				this._waves = new List<LocationWave>();
				foreach (string waveId in WaveIds) {
					LocationWave lw = new LocationWave(ModelLocator.instance.LocationWaves.Get(waveId));
					lw.ClearAllEnemies();
					this._waves.Add(lw);
				}
			}
			return _waves;
		}
	}

	public int EnergyToConsume {
		get { return getNotNullInteger("ec"); }
	}

	public virtual bool IsEventLocation () {
		return false;
	}
	
	public int EventPoints {
		get { return getIntegerNullIsZero("evp"); }
	}

	/// <summary>
	/// Returns the first region whose location list contains this location, or null, which ToString
	/// handles.
	/// </summary>
	public virtual Region GetRegion() {
		List<Region> regions = ModelLocator.instance.Regions.GetAll();
		foreach (Region region in regions) {
			if (region.GetLocations().Contains(this)) {
				return region;
			}
		}
		
		return null;
	}

	public List<Cinematic> GetCinematicsForTime(CinematicTime when) {
		List<Cinematic> cinematics = new List<Cinematic>();
		string cinematicName = CinematicName;
		foreach (Cinematic aCinematic in ModelLocator.instance.Cinematics.GetAll()) {
			// A cinematic matches when its Location equals either CinematicName or Id and its Time
			// equals when. The else branch ensures each cinematic is added at most once.
			if (aCinematic.Location.Equals(cinematicName) && aCinematic.Time.Equals(when)) {
				cinematics.Add(aCinematic);
			}
			else if (aCinematic.Location.Equals(Id) && aCinematic.Time.Equals(when)) {
				cinematics.Add(aCinematic);
			}
		}
		
		// Returns null, not an empty list, when nothing matches.
		if (cinematics.Count == 0) {
			return null;
		}
		
		return cinematics;
	}

	public override string ToString() {
		StringBuilder sb = new StringBuilder(100);
		sb.Append("LocationId: [").Append(Id).Append("]\n");
		sb.Append("Name: [").Append(Name).Append("]\n");
		sb.Append("Description: [").Append(Description).Append("]\n");		
		if (Parent != null) {
			sb.Append("ParentId: [").Append(Parent.Id).Append("]\n");
		}
		// Omitted when the location belongs to no region.
		Region region = GetRegion();
		if (region != null) {
			sb.Append("Region [").Append(region.Id).Append("]\n");
		}
		return sb.ToString();
	}

	public override void AddNewInstanceToModel() {
		ModelLocator.instance.Locations.Add(this);
	}
}
