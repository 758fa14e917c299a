using System.Linq;
using System.Text;
using GameServer;
using NUnit.Framework;

/// <summary>
/// Single-player battles from the world map, for a player past the tutorials: region 1's map, a location's popup
/// with the team, the battle won or lost by the player's input, and what the region map shows after it.
/// </summary>
public class RegionMapTests
{
	const string ToRegion1 = "wait 4\ntouch MapCollider\nwait 2\ntouch BtnRegion1\nwait 3\n";

	/// <summary>The player with the cards given as "card:level" (the first "team" in the team), the locations given as won
	/// and the ones given as unlocked.</summary>
	static GameServerStandIn Player(string[] won, string[] unlocked, int team, params string[] cards)
	{
		var server = PlayerRun.PastTutorial(team, cards);
		server.Player.AddTutorial("fusion");
		foreach (string location in won)
			server.Player.AddItem("usrwl", "ulid", location);
		foreach (string location in unlocked)
			server.Player.AddItem("usrul", "ulid", location);
		return server;
	}

	// Once the battle has started (the enemy at the front is the target), taps the attack of the hero whose turn it is
	// every half second for the given time, and looks at the screen every two seconds (the result shows for a few).
	static string Battle(int seconds)
	{
		var commands = new StringBuilder("wait 8\ntouch RightSide/Pos0/Character(Clone)\n");
		for (int i = 1; i <= seconds * 2; i++)
			commands.Append("touch BtnAction\nwait 0.5\n" + (i % 4 == 0 ? "screen\n" : ""));
		return commands.ToString();
	}

	static string LastScreenWith(string output, string name)
	{
		string screen = PlayerRun.Screens(output).LastOrDefault(s => s.Contains(name));
		Assert.That(screen, Is.Not.Null, name + " never shown: " + output);
		return screen.Substring(screen.IndexOf(name));
	}

	static string Part(string screen, string name)
	{
		Assert.That(screen, Does.Contain(name));
		return screen.Substring(screen.IndexOf(name));
	}

	[Test]
	public void WonLocationShowsItsRewardsAndUnlocksTheNextOnTheRegionMap()
	{
		using (var server = Player(new[] { "tut0" }, new[] { "loc1" }, 3, "1:20", "2:20", "3:20"))
		{
			server.Player.U.set("usrl", 2);
			server.Player.U.set("usrxp", 10);
			server.Start();
			string output = PlayerRun.Run(server, ToRegion1 + "screen\ntouch loc1\nwait 3\nscreen\ntouch BtnContinue\nwait 3\ntouch BtnSkip\n" + Battle(45) + "wait 2\nscreen\nquit\n");

			string[] screens = PlayerRun.Screens(output);
			string map = Part(screens[1], "region1(Clone)");
			Assert.That(Part(map, "loc2"), Does.Contain("Locked").And.Not.Contain("Unlocked"), output);
			Assert.That(map.Substring(0, map.IndexOf("loc2")), Does.Contain("Unlocked"));
			string popup = Part(screens[2], "PopupLocationWave(Clone)");
			Assert.That(popup, Does.Contain("\"Forest Edge\"").And.Contain("\"Imps and golems guard the way.\"").And.Contain("\"Energy 2\""));
			Assert.That(popup, Does.Contain("\"Ember Knight\"").And.Contain("\"Tide Sage\"").And.Contain("\"Volt Striker\""));
			Assert.That(popup.Split("iconWave").Length - 1, Is.EqualTo(2), "loc1's two waves");
			string won = LastScreenWith(output, "PopupWinLose(Clone)");
			Assert.That(won, Does.Contain("\"Forest Edge cleared!\"").And.Contain("TxtLevel \"Lv 2\"").And.Contain("\"8 XP to the next level\""), output);
			Assert.That(Part(won, "RewardTile"), Does.Contain("TxtQuantity \"80\""));
			Assert.That(Part(won, "TilePicCard"), Does.Contain("TxtInfo \"x1\""), "the card won");
			Assert.That(server.Player.Int("usrxp"), Is.EqualTo(10 + 12));
			Assert.That(server.Player.Int("usregy"), Is.EqualTo(10 - 2));
			Assert.That(server.Player.Item("usrwl", "ulid", "loc1"), Is.Not.Null);
			Assert.That(server.Player.Item("usrul", "ulid", "loc2"), Is.Not.Null);
			string after = screens[^1];
			Assert.That(after, Does.Contain("\"8/10\""));
			Assert.That(Part(after, "loc2"), Does.Contain("Unlocked"));
			Assert.That(output, Does.Not.Contain("clientError"));
		}
	}

	/// <summary>
	/// After a loss the region map suggests, at random, fusing the weakest member of the team or summoning in the shop;
	/// whichever shows, its button leads on.
	/// </summary>
	[Test]
	public void LostBattleEndsOnTheRegionMapWithASuggestionThatLeadsOn()
	{
		using (var server = Player(new[] { "tut0", "loc1", "loc2" }, new[] { "loc1", "loc2", "loc3" }, 1, "5:1"))
		{
			server.Start();
			string output = PlayerRun.Run(server, ToRegion1 + "touch loc3\nwait 3\ntouch BtnContinue\n" + Battle(20)
				+ "touch BtnClose\nwait 6\nscreen\ntouch BtnEvolve\nwait 2\ntouch BtnGoToStore\nwait 3\nscreen\nquit\n");

			string[] screens = PlayerRun.Screens(output);
			Assert.That(output, Does.Contain("opening Prefabs/SinglePlayer/GameOver/FeedbackFailed"), output);
			Assert.That(server.Player.Item("usrwl", "ulid", "loc3"), Is.Null);
			bool fuse = output.Contains("opening Prefabs/Market/RecommdedFusePopUp");
			Assert.That(fuse, Is.Not.EqualTo(output.Contains("opening Prefabs/GachaReminder")), "one suggestion");
			string suggestion = screens[^2];
			Assert.That(suggestion, Does.Contain("region1(Clone)"));
			if (fuse)
			{
				Assert.That(Part(suggestion, "RecommdedFusePopUp(Clone)"), Does.Contain("TxtName \"Cinder Imp\"").And.Contain("\"1 / 10\""));
				Assert.That(screens[^1], Does.Contain("FuseUnitsScreen(Clone)").And.Not.Contain("RecommdedFusePopUp"));
			}
			else
			{
				Assert.That(suggestion, Does.Contain("GachaReminder(Clone)"));
				Assert.That(screens[^1], Does.Contain("ShopScreen(Clone)").And.Not.Contain("GachaReminder"));
			}
			Assert.That(output, Does.Not.Contain("clientError"));
		}
	}

	/// <summary>
	/// A tap on a location with too little energy offers the refill; with enough, a player at the cards cap gets the
	/// cap's popup, whose button leads to the units. With a third region unlocked the map asks for a rating first.
	/// </summary>
	[Test]
	public void ALocationChecksTheEnergyAndTheCardsCap()
	{
		using (var server = Player(new[] { "tut0", "loc1", "loc2", "loc3" }, new[] { "loc1", "loc2", "loc3", "loc4" }, 1,
			Enumerable.Repeat("4:1", GameServer.Player.CARDS_LIMIT).ToArray()))
		{
			server.Player.U.set("usregy", 3);
			server.Player.U.set("srvegyat", System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
			server.Start();
			string output = PlayerRun.Run(server, ToRegion1 + "wait 1\nscreen\ntouch BtnRateUs\nwait 1\ntouch loc3\nwait 2\nscreen\n"
				+ "touch BtnBack\nwait 1\ntouch loc2\nwait 3\ntouch loc2\nwait 2\nscreen\ntouch BtnUnits\nwait 2\nscreen\nquit\n");

			string[] screens = PlayerRun.Screens(output);
			Assert.That(screens[1], Does.Contain("PopupRateUs(Clone)").And.Contain("\"Enjoying the game? Rate it!\""), output);
			Assert.That(output, Does.Contain("GooglePlay.OpenGooglePlay()"));
			Assert.That(Part(screens[2], "PopupBuyEnergy(Clone)"), Does.Contain("You need 4 energy."));
			Assert.That(Part(screens[3], "CardsCapPopUp(Clone)"), Does.Contain("BtnUnits"));
			Assert.That(screens[4], Does.Contain("\"Units 50/50\"").And.Not.Contain("CardsCapPopUp"));
			Assert.That(server.Player.Items("game"), Is.Empty, "no battle started");
			Assert.That(output, Does.Not.Contain("clientError"));
		}
	}

	[Test]
	public void ALockedRegionAndALockedLocationOpenTheLockedPopup()
	{
		using (var server = Player(new[] { "tut0" }, new[] { "loc1" }, 1, "1:1"))
		{
			server.Start();
			string output = PlayerRun.Run(server, "wait 4\ntouch MapCollider\nwait 2\ntouch BtnRegion2\nwait 1\nscreen\ntouch btnOnlyYes\nwait 1\n"
				+ "touch BtnRegion1\nwait 3\ntouch loc2\nwait 1\nscreen\ntouch btnYesImage\nwait 1\nscreen\nquit\n");

			string[] screens = PlayerRun.Screens(output);
			Assert.That(Part(screens[1], "PopupGenerico(Clone)"), Does.Contain("\"" + server.Data.Text("RegionLocked.info") + "\""), output);
			Assert.That(screens[1], Does.Contain("WorldMap(Clone)"));
			string locked = screens[2];
			Assert.That(Part(locked, "PopupGenerico(Clone)"), Does.Contain("\"" + server.Data.Text("LocationLocked.title") + "\""));
			Assert.That(locked, Does.Contain("region1(Clone)"));
			Assert.That(screens[3], Does.Contain("region1(Clone)").And.Not.Contain("PopupGenerico"));
			Assert.That(output, Does.Not.Contain("opening Prefabs/Energy/PopupLocationWave").And.Not.Contain("clientError"));
		}
	}
}
