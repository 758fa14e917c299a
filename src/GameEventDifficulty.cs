/*
 * Fixed set of event difficulty levels, kept as three singleton instances behind a private
 * constructor so instances can be compared by reference. GetFrom maps a stored name back to its
 * instance.
 */
using System;
using System.Collections.Generic;
using Commons;

public class GameEventDifficulty {
	public static readonly GameEventDifficulty NOVICE = new GameEventDifficulty("novice");
	public static readonly GameEventDifficulty MEDIUM = new GameEventDifficulty("medium");
	public static readonly GameEventDifficulty HARD = new GameEventDifficulty("hard");

	
	public string Name { get; private set; }
	
	private GameEventDifficulty(string name) {
		this.Name = name;
	}
	
	/// <summary>
	/// Returns a new list on each call, in NOVICE, MEDIUM, HARD order.
	/// </summary>
	public static List<GameEventDifficulty> GetDifficulties() {
		return new List<GameEventDifficulty> { GameEventDifficulty.NOVICE, GameEventDifficulty.MEDIUM, GameEventDifficulty.HARD };
	}
	
	/// <summary>
	/// Matches Name case-sensitively; any other string, including null, throws.
	/// </summary>
	public static GameEventDifficulty GetFrom(string name) {
		foreach (GameEventDifficulty aEventDifficulty in GetDifficulties()) {
			if (aEventDifficulty.Name == name) {
				return aEventDifficulty;
			}
		}
		throw new Exception("Invalid GameEventDifficulty with name [" + name + "]");
	}

	public override string ToString() {
		return Name;
	}
}
