/*
 * Event type with one known value. GetFrom maps the code "dungeon" to DUNGEON and throws for any
 * other code, including null.
 */
using System;
using Commons;

public class GameEventType {
	public static readonly GameEventType DUNGEON = new GameEventType("dungeon");
		
	public string Code { get; private set; }

	private GameEventType(string code) {
		this.Code = code;
	}

	public static GameEventType GetFrom(string code) {
		switch (code) {
		case "dungeon": return DUNGEON;
		default: throw new Exception("Invalid GameEventType with code [" + code + "]");
		}
	}
}
