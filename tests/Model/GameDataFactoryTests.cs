/*
 * GameDataFactory.Build turns items tagged by "_t" into model records in ModelLocator.instance and
 * into texts keyed by language. The first test builds a region, its location, a text and an
 * unknown tag from one SharedObject. The second checks that dot-decimal ratios read the same under
 * a comma culture.
 */
using System.Collections.Generic;
using System.Globalization;
using Net;
using NUnit.Framework;

public class GameDataFactoryTests
{
	/// <summary>
	/// Takes keyValues in pairs of key then value and stores each value as a string.
	/// </summary>
	static ObjectVar Record(string tag, params string[] keyValues)
	{
		var ov = new ObjectVar();
		ov.set("_t", tag);
		for (int i = 0; i < keyValues.Length; i += 2)
			ov.set(keyValues[i], keyValues[i + 1]);
		return ov;
	}

	[Test]
	public void TaggedItemsBecomeModelRecordsAndTexts()
	{
		var blob = new SharedObject();
		blob.addItem(Record("reg", "_i", "gdf-region", "locs", "gdf-loc1"));
		blob.addItem(Record("lcn", "_i", "gdf-loc1"));
		// "k" holds "language|key", so "en|Greeting.hello" lands in texts["en"]["Greeting.hello"].
		blob.addItem(Record("loc", "k", "en|Greeting.hello", "v", "Hello"));
		// An unknown tag goes through Build without failing the test.
		blob.addItem(Record("unknown-tag", "_i", "ignored"));
		var texts = new Dictionary<string, Dictionary<string, string>>();

		foreach (ObjectVar item in blob.Items)
			GameDataFactory.Build(item, texts);

		Location location = ModelLocator.instance.Locations.Get("gdf-loc1");
		// The location knows its region through the region's "locs" list.
		Assert.That(location.GetRegion().Id, Is.EqualTo("gdf-region"));
		Assert.That(texts["en"]["Greeting.hello"], Is.EqualTo("Hello"));
	}

	/// <summary>
	/// The server writes its ratios with a dot; a device set to a comma culture reads the same numbers.
	/// </summary>
	[Test]
	public void RatiosFromTheServerReadTheSameUnderACommaCulture()
	{
		// The culture is restored in finally, so later tests never run under de-DE, even when an
		// assertion fails.
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			Assert.That(new ElementsRelation(Record("etsr", "dr", "1.5")).DamageRatio, Is.EqualTo(1.5f));
			// "res" is "element:ratio".
			Assert.That(new Card(Record("crd", "res", "fire:0.25")).Resistence["fire"], Is.EqualTo(0.25f));
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}
}
