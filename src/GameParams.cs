/*
 * String key/value store, filled from server objects through Add and read with typed getters. A
 * missing key throws KeyNotFoundException, and adding the same key twice throws ArgumentException.
 * GetInt throws on non-numeric text, and GetBool is true only for "true" in any letter case.
 */
using System;
using System.Collections.Generic;
using Net;

public sealed class GameParams {
	private readonly Dictionary<string, string> parameters = new Dictionary<string, string>();

	public GameParams() { }

	public string GetString(string key) {
		return parameters[key];
	}

	public int GetInt(string key) {
		return Int32.Parse(parameters[key]);
	}

	public bool GetBool(string key) {
		return "true".Equals (parameters [key].ToLower());
	}
	
	public void Add(ObjectVar objectVar) {
		parameters.Add(objectVar.getString("k"), objectVar.getString("v"));
	}
}
