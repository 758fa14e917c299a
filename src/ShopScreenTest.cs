/*
 * Defines one ShopScreen scenario, "Shop", and registers no plain tests. Its setup step adds the
 * English labels for the shop's back, booster, item and crown buttons to the server parameters,
 * and builds a local list of booster and currency sprites.
 */
using System.Collections.Generic;

using NUnit.Framework;
using Net;

using IxvoDex.Tests;
using IxvoDex.Commons;

using AppTracking;
using DorviLor;
using Junk;

public class ShopScreenTest : LittledomTestClass<ShopScreen> {

	public override void RegisterTests(List<IxvoDex.Tests.Test<UserInfo>> tests) {}
	public override void RegisterScenarios(List<IxvoDex.Tests.TestScenario<UserInfo>> testScenarios) {
		testScenarios.Add(
			new LittledomTestScenario("Shop")
				.ComposeWith(AddProducts)
				);
	}


	private void AddProducts (UserInfo user, SharedObject serverParameters) {
		// AddLocalizationString removes any earlier entry for the key first, so these labels
		// replace ones added before.
		TestUtils.AddLocalizationString (serverParameters, "NShopScreen.BtnBack", "Back");
		TestUtils.AddLocalizationString (serverParameters, "NShopScreen.BtnBoosters", "Booster packs");
		TestUtils.AddLocalizationString (serverParameters, "NShopScreen.BtnItems", "Items");
		TestUtils.AddLocalizationString (serverParameters, "NShopScreen.BtnCrowns", "Crowns");

		List<SpriteData> imageList = new List<SpriteData>();
		imageList.Add (Reward.IMG_BOOSTER);
		imageList.Add (Reward.IMG_HARD_CURRENCY);
		imageList.Add (Reward.IMG_SOFT_CURRENCY);
	}
}
