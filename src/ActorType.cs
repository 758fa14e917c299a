/*
 * Defines a closed set of actor kinds as shared static instances. Callers compare them with
 * Equals, which is reference equality here, and ValueOf maps a string back to the same instance.
 */
using System;

public class  ActorType {
	private readonly string name;
	
	private ActorType(string name) {
		this.name = name;
	}
	
	public static readonly ActorType  UNKNOWN  = new ActorType("unknown");
	public static readonly ActorType  CARD     = new ActorType("card");
	public static readonly ActorType  ENEMY    = new ActorType("enemy");
	public static readonly ActorType  PLAYER   = new ActorType("player");
	public static readonly ActorType  BEST     = new ActorType("best");
	public static readonly ActorType  SECOND   = new ActorType("second");
	public static readonly ActorType  THIRD    = new ActorType("third");
	public static readonly ActorType  WORST    = new ActorType("worst");
	public override string ToString() { return name; }
	/// <summary>
	/// Matching ignores case, so "PLAYER" and "player" both return PLAYER. Any other text throws
	/// instead of returning UNKNOWN.
	/// </summary>
	public static ActorType ValueOf(string s) { 
		switch (s.ToLower()) {
			case "unknown": return UNKNOWN;
			case "card": return CARD;
			case "enemy": return ENEMY;
			case "player": return PLAYER;
			case "best": return BEST;
			case "second": return SECOND;
			case "third": return THIRD;
			case "worst": return WORST;
			default: throw new Exception("Invalid Actor Type [" + s + "]."); 
		}
	}
}
