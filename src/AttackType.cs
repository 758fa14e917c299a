/*
 * Wraps one attack record read from an ObjectVar and exposes name, animation and target through
 * short keys. Each instance passed through AddNewInstanceToModel is kept in a static container,
 * which ValueOf searches.
 */
using System;
using Net;
using System.Text;
using Memory;

public sealed class AttackType : AbstractGameData {
	private static DataContainer<AttackType> _attackTypes = new DataContainer<AttackType>();


	public const string TARGET_CHARACTER = "Character";
	public const string TARGET_SPECIAL = "Special";
		
	public AttackType(ObjectVar other) : base(other) { }
	
	public string Name {
		get { return getString("na"); }
	}
	
	public string Animation {
		get { return getString("ani"); }
	}
	
	public string Target {
		get { return getString("tar"); }
	}
	
	override public void AddNewInstanceToModel() {
		_attackTypes.Add(this);
	}
	
	override public string ToString() {
		StringBuilder sb = new StringBuilder(50);
		sb.Append("AttackType {");
		sb.Append("Id[").Append(this.Id).Append("],");
		sb.Append("Name[").Append(this.Name).Append("],");
		sb.Append("Animation[").Append(this.Animation).Append("],");
		sb.Append("Target[").Append(this.Target).Append("]");
		sb.Append("}");
		return sb.ToString();
	}

	/// <summary>
	/// Linear, case-insensitive search by Name over the registered instances. The first match in
	/// GetAll order wins, and no match throws.
	/// </summary>
	public static AttackType ValueOf(string attackName){
		foreach (AttackType attack in _attackTypes.GetAll()) {
				if(attack.Name.ToUpper() == attackName.ToUpper()){
					return attack;
				}
		}
		
		throw new Exception("No AttackType found with attack name [" + attackName + "]");
	}
	
}
