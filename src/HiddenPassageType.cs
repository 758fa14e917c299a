/*
 * Closed set of hidden passage kinds, each named with the "hiddenP" marker that Location searches
 * its Id for. GetFrom matches names case-sensitively and, for an unknown name, either throws or
 * returns null when asked to.
 */
using System;
using System.Collections.Generic;

public sealed class HiddenPassageType {
	public static readonly HiddenPassageType CHARACTERS = new HiddenPassageType("hiddenPCharacters");
	public static readonly HiddenPassageType EVENT_POINTS = new HiddenPassageType("hiddenPEventPoints");
	public static readonly HiddenPassageType HARD_CASH = new HiddenPassageType("hiddenPHardCash");

	public string Name { get; private set; }

	private HiddenPassageType(string name) {
		Name = name;
	}

	public static List<HiddenPassageType> GetTypes() {
		return new List<HiddenPassageType> { CHARACTERS, EVENT_POINTS, HARD_CASH };
	}

    public static HiddenPassageType GetFrom(string name) {
        return GetFrom(name, false);
    }

	/// <summary>
	/// Location calls this with nullIfNotFound true, so an unknown passage name there yields null
	/// instead of an exception.
	/// </summary>
	public static HiddenPassageType GetFrom(string name, bool nullIfNotFound) {
		foreach (HiddenPassageType aHiddenPassageType in GetTypes()) {
			if (aHiddenPassageType.Name == name) {
				return aHiddenPassageType;
			}
		}

        if (nullIfNotFound) {
            return null;
        }

		throw new Exception("Invalid HiddenPassageType with name [" + name + "]");
	}

	public override string ToString() {
		return Name;
	}
}
