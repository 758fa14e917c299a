/*
 * Reads a special move from an ObjectVar: its localized name and description, whether it uses the
 * attack base, its animation speed and the attack types it carries. SpecialMoveTarget reads one
 * numbered target of a move from a flat ObjectVar, where each field key ends in "_" plus the
 * index. AddNewInstanceToModel registers the move in the SpecialMoves container.
 */
using System;
using System.Collections.Generic;
using Net;

public class SpecialMove : AbstractGameData
{
	
	public SpecialMove (Net.ObjectVar other) : base (other)
	{
	}
	public string Name {
		get {return Locale("na");}
	}
	public string Description {
		get {return Locale("de"); }
	}
	
	/// <summary>
	/// A missing "uab" reads as false.
	/// </summary>
	public bool UseAttackBase {
		get {
			return this.getBooleanNullIsFalse ("uab");
		}
	}	
	
	public int AnimationSpeed {
		get {
			return this.getNotNullInteger ("ans");
		}
	}
	
	public override void AddNewInstanceToModel ()
	{
		ModelLocator.instance.SpecialMoves.Add(this);
	}
	
	/// <summary>
	/// Splits "smatts" on '|' and maps each part with AttackType.ValueOf, in stored order; the list
	/// is rebuilt on every read.
	/// </summary>
	public List<AttackType> AttackTypes {
		get {
			List<AttackType> ret = new List<AttackType>();
			
			foreach(string s in this.GetStringList("smatts",'|'))
			{
				ret.Add (AttackType.ValueOf (s));
			}
			
			return ret;
		}
		
	}
	
}


public class SpecialMoveTarget {
	
	public string target;
	public int formula;
	public string targetAttributeMultiplier;
	public string affectedTarget;
	public int durationInRounds;
	public string state;
	public string typeFilter;
	public bool applyEachTurn;
	public bool isPercentage;

	/// <summary>
	/// Every key gets the index suffix, so index 2 reads "tg_2", "f_2", "dir_2" and so on. Numbers
	/// prefer a string value parsed with int.Parse, so "f_2" = "15" gives 15, and fall back to the
	/// integer getter when no string is stored; a non-numeric string throws.
	/// </summary>
	public SpecialMoveTarget (ObjectVar ov, int index)
	{
		this.target = ov.getString ("tg_" + index); 
		this.formula = ov.getString ("f_" + index) == null ? ov.getNotNullInteger ("f_" + index) : int.Parse (ov.getString ("f_" + index));
		this.targetAttributeMultiplier = ov.getString ("tam_" + index);
		this.affectedTarget = ov.getString ("at_" + index);
		this.durationInRounds = ov.getString ("dir_" + index) == null ? ov.getNotNullInteger ("dir_" + index) : int.Parse (ov.getString ("dir_" + index));
		this.state = ov.getString ("st_" + index);
		this.typeFilter = ov.getString ("tf_" + index);
		// A boolean stored as a string is true only for "true" in any case, so "TRUE" is true and
		// "1" is false; without a string the boolean getter is used, and a missing value gives
		// false.
		this.applyEachTurn = ov.getString ("aet_" + index) == null ? ov.getBooleanNullIsFalse ("aet_" + index) : "true".Equals (ov.getString ("aet_" + index).ToLower ());
		this.isPercentage = ov.getString ("ip_" + index) == null ? ov.getBooleanNullIsFalse ("ip_" + index) : "true".Equals (ov.getString ("ip_" + index).ToLower ());
	}
	
	/// <summary>
	/// Writes every field in label [value] form, for logging.
	/// </summary>
	public override string ToString ()
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder(100);
		
		sb.Append("target [").Append(this.target).
		Append("]formula [").Append(this.formula).
		Append("]targetAttributeMultiplier [").Append(this.targetAttributeMultiplier).
		Append("]affectedTarget [").Append(this.affectedTarget).
		Append("]durationInRounds [").Append(this.durationInRounds).
		Append("]state [").Append(this.state).
		Append("]TypeFilter: [").Append(typeFilter).
		Append("]applyEachTurn: [").Append(applyEachTurn).
		Append("]isPercentage: [").Append(isPercentage).
		Append("]");
		
		return sb.ToString();
		
	}
}
