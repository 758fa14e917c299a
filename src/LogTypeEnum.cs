/*
 * Fixed set of two log types keyed by the wire codes "0" and "1", each with a display name that
 * ToString returns.
 */
using System;

public class LogTypeEnum
{
	public static readonly LogTypeEnum ATTACK = new LogTypeEnum("0", "Attack log");
	
	public static readonly LogTypeEnum DEFENSE = new LogTypeEnum("1", "Defense log");
	
	/// <summary>
	/// Returns the shared static instances, so reference comparison works; any other code, null
	/// included, throws.
	/// </summary>
	public static LogTypeEnum valueOf(string s)
	{
		switch (s)
		{
		case "0": return ATTACK;
		case "1": return DEFENSE;
		}
		throw new Exception("Invalid LogTypeEnum for string [" + s + "]");
	}
	
	#region Implemenation
	
	private LogTypeEnum(string type, string name)
	{
		this.type = type;
		this.name = name;
	}
	
	private readonly string name;
	
	/// <summary>
	/// 0 - attack
	/// 1 - defense
	/// </summary>
	private readonly string type;
	
	#endregion // Implemenation

	public override string ToString() 
	{
		return name;
	}
}
