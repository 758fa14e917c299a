using System;
using System.Linq;
using GameServer;
using NUnit.Framework;

/// <summary>
/// The shop in game currency (boosters, items) and the crown purchase, for a player past the tutorial
/// who has had today's daily reward.
/// </summary>
public class ShopTests
{
	[Test]
	public void BoosterAndPotionsBoughtWithCoins()
	{
		using (var server = PlayerRun.PastTutorial(1, "1:1"))
		{
			int coins = server.Player.Int("usrsc"), potions = server.Player.Article("0_pot1");
			var cards = server.Player.Items("usrc").Select(c => c.getString("_i")).ToList();
			server.Start();
			// The newest buy button of each tab is its first product's: the bronze booster, then the healing potions.
			string output = PlayerRun.Run(server, "wait 4\ntouch ShopCollider\nwait 2\ntouch BtnBuy\nwait 1\ntouch GroupComponent/BtnBuy\nwait 2\n"
				+ "touch SwipeCollider\nwait 2\nscreen\ntouch BtnNextCard\nwait 2\n"
				+ "touch BtnItems\nwait 1\ntouch BtnBuy\nwait 1\ntouch GroupComponent/BtnBuy\nwait 3\nscreen\nquit\n");

			var summoned = server.Player.Items("usrc").Where(c => !cards.Contains(c.getString("_i"))).ToList();
			Assert.That(summoned, Has.Count.EqualTo(1), output);
			Assert.That(server.Player.Int("usrsc"), Is.EqualTo(coins - 300 - 100));
			// The bought pack adds 3 potions to "0_pot1".
			Assert.That(server.Player.Article("0_pot1"), Is.EqualTo(potions + 3));
			// Looks only from the booster reveal screen onward, so the card name is matched in
			// that screen and not in an earlier one.
			string reveal = output.Substring(output.IndexOf("PostOpenBoosterScreen(Clone)"));
			// The reveal shows the summoned card's name from the server data's text "char" + card
			// id + ".name".
			Assert.That(reveal, Does.Contain("\"" + server.Data.Text("char" + summoned[0].getString("c") + ".name") + "\""));
			string shop = PlayerRun.Screens(output)[^1], coinsBar = shop.Substring(shop.IndexOf("scBar/"));
			Assert.That(shop, Does.Contain("ShopScreen(Clone)"));
			Assert.That(coinsBar.Substring(0, coinsBar.IndexOf("levelNumberLabel")), Does.Contain("\"" + (coins - 400) + "\""));
		}
	}

	[Test]
	public void CrownPurchaseEndsUnpaidWithTheErrorPopup()
	{
		using (var server = PlayerRun.PastTutorial(1, "1:1"))
		{
			int crowns = server.Player.Int("usrhc");
			server.Start();
			string output = PlayerRun.Run(server, "wait 4\ntouch BtnGasha\nwait 2\ntouch BtnCrowns\nwait 1\ntouch BtnBuy\nwait 1\n"
				+ "touch GroupComponent/BtnBuy\nwait 2\nscreen\ntouch BtnClose\nwait 1\nscreen\nquit\n");

			// Proves that the purchase reached the native market call.
			Assert.That(output, Does.Contain("Trying to do a native market purchase"));
			Assert.That(server.Player.Int("usrhc"), Is.EqualTo(crowns));
			// Screens()[0] is the text before the first "screen" command, so [1] is the dump taken
			// right after the buy.
			string popup = PlayerRun.Screens(output)[1];
			Assert.That(popup, Does.Contain("PurchaseErrorPopup(Clone)").And.Contain("\"Purchase failed\""), output);
			// The last dump follows BtnClose: the popup is gone and the shop is back.
			Assert.That(PlayerRun.Screens(output)[^1], Does.Not.Contain("PurchaseErrorPopup").And.Contain("ShopScreen(Clone)"));
		}
	}
}
