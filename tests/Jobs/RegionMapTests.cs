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
		string screen = output.Split("[Player] screen").LastOrDefault(s => s.Contains(name));
		Assert.That(screen, Is.Not.Null, name + " never shown: " + output);
		return screen.Substring(screen.IndexOf(name));
	}

	static string Screen(string output, int index)
	{
		string[] screens = output.Split("[Player] screen");
		return screens[index < 0 ? screens.Length + index : index];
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

			string map = Part(Screen(output, 1), "region1(Clone)");
			Assert.That(Part(map, "loc2"), Does.Contain("Locked").And.Not.Contain("Unlocked"), output);
			Assert.That(map.Substring(0, map.IndexOf("loc2")), Does.Contain("Unlocked"));
			string popup = Part(Screen(output, 2), "PopupLocationWave(Clone)");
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
			string after = Screen(output, -1);
			Assert.That(after, Does.Contain("\"8/10\""));
			Assert.That(Part(after, "loc2"), Does.Contain("Unlocked"));
			Assert.That(output.Substring(output.IndexOf("touch BtnRegion1")), Does.Not.Contain("clientError"));
		}
	}
}
