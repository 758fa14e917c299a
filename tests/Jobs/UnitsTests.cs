using System;
using System.Linq;
using GameServer;
using NUnit.Framework;

/// <summary>
/// The card collection, fusion, sale, team and battle potions, from the units button of the bottom bar, for a
/// player past the tutorial who has had today's daily reward. Tiles show the card's level, so "@LEVEL" picks one.
/// </summary>
public class UnitsTests
{
	/// <summary>The player with the cards given as "card:level", the first "team" of them in the team.</summary>
	static GameServerStandIn Player(int team, params string[] cards)
	{
		var server = PlayerRun.PastTutorial(team, cards);
		server.Start();
		return server;
	}

	static string Card(GameServerStandIn server, string cardId)
	{
		return server.Player.Items("usrc").Where(c => c.getString("c") == cardId).Select(c => c.getString("_i")).SingleOrDefault();
	}

	[Test]
	public void CollectionSortedByLevelAndACardsDetail()
	{
		using (var server = Player(1, "1:5", "4:1", "9:3", "5:2"))
		{
			string output = PlayerRun.Run(server, "wait 4\ntouch BtnCollection\nwait 2\ntouch BtnSort\nwait 1\ntouch BtnShowLevel\nwait 1\nscreen\n"
				+ "touch BtnInfo@LV 3\nwait 1\nscreen\nquit\n");

			string[] screens = PlayerRun.Screens(output);
			string units = screens[1];
			Assert.That(units, Does.Contain("\"Units 4/50\"").And.Contain("\"By Level\""), output);
			string tiles = units.Substring(units.IndexOf("Scroll/TilesHolder"));
			int[] order = new[] { "LV 1", "LV 2", "LV 3", "LV 5" }.Select(l => tiles.IndexOf("\"" + l + "\"")).ToArray();
			Assert.That(order, Is.All.GreaterThanOrEqualTo(0), tiles);
			// Left to right the levels ascend; the screen lists the tiles from the right, as the container lays out
			// its last tile first, at the left.
			Assert.That(order, Is.Ordered.Descending, tiles);
			string detail = screens[2];
			detail = detail.Substring(detail.IndexOf("CardDetailsPopUp(Clone)"));
			Assert.That(detail, Does.Contain("\"Hollow Blade\"").And.Contain("\"Level 3/25\"").And.Contain("\"VOID REND\""));
			Assert.That(detail, Does.Contain("\"370\""), "the sale price: level 3 x 40 + 250");
		}
	}

	/// <summary>Level 1 to 2: the skip button starts the new level's stats, which count from the old values
	/// (attack 85, HP 340) to the new ones; the back key then leaves for the units.</summary>
	[Test]
	public void FusionGivesTheSacrificedCardsExperience()
	{
		using (var server = Player(1, "4:3", "9:1", "5:2"))
		{
			string baseCard = Card(server, "9");
			int coins = server.Player.Int("usrsc");
			string output = PlayerRun.Run(server, "wait 4\ntouch BtnCollection\nwait 2\ntouch BtnInfo@1\nwait 1\ntouch BtnFuse\nwait 1.5\n"
				+ "touch CardCollider@2\nwait 0.5\nscreen\ntouch BtnFuse\nwait 2\ntouch BtnBackBig\nwait 1.5\nscreen\nwait 1\nscreen\nback\nwait 2\nscreen\nquit\n");

			string[] screens = PlayerRun.Screens(output);
			string preview = screens[1];
			preview = preview.Substring(preview.IndexOf("FuseUnitsScreen(Clone)"));
			Assert.That(preview, Does.Contain("\"2/25\"").And.Contain("\"30\""), output);
			Assert.That(Card(server, "5"), Is.Null, "the sacrificed card is gone");
			var fused = server.Player.Card(baseCard);
			Assert.That(fused.getIntegerNullIsZero("xp"), Is.EqualTo(2 * 2 + 2));
			Assert.That(fused.getIntegerNullIsZero("lvl"), Is.EqualTo(2));
			Assert.That(server.Player.Int("usrsc"), Is.EqualTo(coins - (1 + 2) * 10));
			Func<string, string, int> stat = (screen, name) => int.Parse(System.Text.RegularExpressions.Regex.Match(screen, name + " \"(\\d+)\"").Groups[1].Value);
			string counting = screens[2], stats = screens[3];
			Assert.That(stat(counting, "Attack"), Is.InRange(85, 91), counting);
			Assert.That(stat(counting, "HP"), Is.InRange(340, 367), counting);
			Assert.That(stats, Does.Contain("TxtTitleNewLevel").And.Contain("Arrows").And.Contain("Attack \"92\"").And.Contain("HP \"368\""), stats);
			Assert.That(screens[^1], Does.Contain("UnitsScreen(Clone)").And.Contain("\"Units 2/50\"").And.Not.Contain("CardEvolution"));
		}
	}

	[Test]
	public void SaleOfARareAndACommonCardAfterConfirming()
	{
		using (var server = Player(1, "4:1", "1:2", "5:3"))
		{
			int coins = server.Player.Int("usrsc");
			string output = PlayerRun.Run(server, "wait 4\ntouch BtnCollection\nwait 2\ntouch BtnSell\nwait 1.5\n"
				+ "touch CardCollider@2\ntouch CardCollider@3\nwait 0.5\nscreen\ntouch BtnSell\nwait 1\ntouch BtnConfirm\nwait 2\nscreen\nquit\n");

			string[] screens = PlayerRun.Screens(output);
			string selling = screens[1];
			Assert.That(selling.Substring(selling.IndexOf("SellUnitsScreen(Clone)")), Does.Contain("\"175\""), output);
			Assert.That(server.Player.Int("usrsc"), Is.EqualTo(coins + (2 * 20 + 100) + (3 * 5 + 20)));
			Assert.That(server.Player.Items("usrc").Select(c => c.getString("c")), Is.EqualTo(new[] { "4" }));
			Assert.That(screens[^1], Does.Contain("\"Units 1/50\"").And.Not.Contain("SellUnitsScreen"));
		}
	}

	[Test]
	public void TeamAndBattlePotionsAreSaved()
	{
		using (var server = Player(2, "1:1", "4:2", "9:3"))
		{
			string item = "SelectableItemTile/SelectableItem/SelectableItemComponent/SelectableItemComponent/FilledSlot/ItemCollider";
			PlayerRun.Run(server, "wait 4\ntouch BtnCollection\nwait 2\ntouch SelectableUnitComponent/CardCollider@3\n"
				+ "touch TeamUnit1/TeamUnitComponent/TeamUnitComponent/CardCollider\ntouch BtnInventory\nwait 1.5\n"
				+ "touch " + item + "\ntouch " + item + "\ntouch " + item + "\ntouch BtnManage\nwait 1.5\nquit\n");

			var team = server.Player.Items("usrdc").OrderBy(s => s.getIntegerNullIsZero("pos")).Select(s => s.getString("dc"));
			Assert.That(team, Is.EqualTo(new[] { Card(server, "4"), Card(server, "9") }));
			Assert.That(server.Player.U.getString("usriinvty"), Is.EqualTo("pot1|pot1"), "no more potions than the two the player has");
		}
	}
}
