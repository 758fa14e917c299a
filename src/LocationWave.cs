/*
 * One wave of a location. Its type, AI strategy name and reward card ids come from the server
 * object, while its enemies live in a per-instance container filled through AddEnemy. The nested
 * WaveType maps the stored one-letter code to Normal, MiniBoss or Boss.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Memory;
using Net;

public class LocationWave : AbstractGameData {
	/// <summary>
	/// Enemies are not read from the object var; each instance starts with its own empty container.
	/// </summary>
	private readonly DataContainer<LocationEnemy> _enemies = new DataContainer<LocationEnemy>();

	public LocationWave(ObjectVar ov) : base(ov) { }
	
	# region Factory
	
	/// <summary>
	/// Defaults to a normal wave ("n") using the "SpreadDamage" AI strategy.
	/// </summary>
	public static LocationWave NewWave(string waveId) {
		ObjectVar ov = new ObjectVar();
        ov.set("_i", waveId);
        ov.set("_t", "lcw");
		ov.set("rci", "111");
        ov.set("aist", "SpreadDamage");
		ov.set("wt", "n");
		
		return new LocationWave(ov); 
	}

	#endregion

	public List<LocationEnemy> Enemies {
		get { return _enemies.GetAll(); }
	}

	public string AIStrategy () {
		return getString ("aist");
	}

    public WaveType Type {
		get { return WaveType.ValueOf(getString("wt")); }
	}
	
	public void AddEnemy(LocationEnemy enemy) {
		_enemies.Add(enemy);
	}
	
	public void ClearAllEnemies() {
		_enemies.Clear();
	}
	
	/// <summary>
	/// Returns the first enemy at the position and throws when there is none, so callers must pass
	/// a position that is filled.
	/// </summary>
	public LocationEnemy GetEnemyAtPosition(int position) {
		foreach (LocationEnemy aEnemy in this.Enemies) {
			if (aEnemy.Position == position) {
				return aEnemy;
			}
		}
		throw new Exception("Enemy not found at position [" + position + "] for location wave [" + this.Id + "]");
	}

	public override string ToString() {
		StringBuilder sb = new StringBuilder(100);
		sb.Append("Location Wave Id: [").Append(Id).Append("] \n");
		sb.Append("RewardCardIds: [").Append(getString("rci")).Append("] \n");
		sb.Append("Type: [").Append(Type.ToString()).Append("]");
		return sb.ToString();
	}

	public override void AddNewInstanceToModel() {
		ModelLocator.instance.LocationWaves.Add(this);
	}
	
	/// <summary>
	/// Type-safe enum of three instances, each with a one-letter code and a display name; ToString
	/// gives the name.
	/// </summary>
	public class WaveType {
		public static readonly WaveType NORMAL = new WaveType("n", "Normal");
		public static readonly WaveType MINIBOSS = new WaveType("m", "MiniBoss");
		public static readonly WaveType BOSS = new WaveType("b", "Boss");
		
		private readonly string name;
		private readonly string code;
		
		private WaveType(string code, string name) {
			this.code = code;
			this.name = name;
		}
		
		public string GetCode() {
			return code;
		}

		public override string ToString() {
			return name;
		}
		
		/// <summary>
		/// Compares display names, so the check holds for any instance that carries the same name.
		/// </summary>
		public bool isNormal() {
			return ToString().Equals(NORMAL.ToString());
		}
		
		public bool isBoss() {
			return ToString().Equals(BOSS.ToString());
		}
		
		public bool isMiniBoss() {
			return ToString().Equals(MINIBOSS.ToString());
		}

		/// <summary>
		/// Case-insensitive: "B" and "b" both give BOSS, and any other code throws.
		/// </summary>
		public static WaveType ValueOf(string s) {
			switch (s.ToLower ()) {
				case "n" :
					return NORMAL;
				case "m" :
					return MINIBOSS;
				case "b" :
					return BOSS;
				default:
					throw new Exception("Invalid WaveType [" + s + "].");
			}
		}
	}
}
