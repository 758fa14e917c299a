/*
 * Picks an ad unit from a rules string of "weight,unit" entries split by '|', e.g. "70,a|30,b";
 * pairs go into a Probability that is finished before drawing.
 */
using System.Collections.Generic;

namespace Commons
{
	public sealed class AdsRulesHelper
	{
		public AdsRulesHelper()
		{}

		public static string GetAdUnit(string probabilitiesRules)
		{
			string[] values = probabilitiesRules.Split('|');

			List<int> probabilityValues = new List<int>();
			List<string> probabilityKeys = new List<string>();

			foreach (string value in values)
			{
				string[] valueKey = value.Split(',');
				// A non-integer weight makes int.Parse throw, and an entry without a comma fails
				// on valueKey[1].
				probabilityValues.Add(int.Parse(valueKey[0]));
				probabilityKeys.Add(valueKey[1]);
			}
			int probCount = probabilityValues.Count;

			var prob = new Probability<string>();
			for (int i = 0; i < probCount; i++)
			{
				prob.Add(probabilityKeys[i], probabilityValues[i]);
			}
			prob.Finish();

			return prob.GetRandom();
		}
	}
}
