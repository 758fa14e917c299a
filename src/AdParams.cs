using System.Collections.Generic;
using Net;

/// <summary>
/// Ad placements from the "ads" game-data rows: "_i" names the placement and "r" holds its
/// weighted units, e.g. "70,a|30,b", as Commons.AdsRulesHelper reads them.
/// </summary>
public static class AdParams
{
	private static readonly Dictionary<string, string> _rules = new Dictionary<string, string>();

	public static void AddNewInstance(ObjectVar objectVar)
	{
		_rules[objectVar.getString("_i")] = objectVar.getString("r");
	}

	/// <summary>
	/// Picks one unit by weight; null when no row names the placement.
	/// </summary>
	public static string GetAdUnit(string placement)
	{
		string rules;
		return _rules.TryGetValue(placement, out rules) ? Commons.AdsRulesHelper.GetAdUnit(rules) : null;
	}
}
