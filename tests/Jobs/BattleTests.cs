using System.Linq;
using System.Text;
using GameServer;
using NUnit.Framework;

/// <summary>
/// A single-player battle and the basic tutorial, as a new player plays them: the hero chosen on the tutorial's
/// first screen, its battles (tut0, then tut1 of the hero's element) won by tapping an enemy and the hero's tile,
/// their results sent to the server, then the world map, region 1 and its first location, whose battle ends the tutorial.
/// </summary>
public class BattleTests
{
	const string ChooseHeroAndTarget = "wait 4\ntouch Character0/Selector\nwait 8\ntouch RightSide/Pos0/Character(Clone)\n";

	// Taps the hero's tile every half second for the given time: each tap that comes while the hero waits for
	// input is its attack on the target (the others find no tile or a locked HUD). With specials, each tap
	// follows a long press on the tile dragged onto the enemy, which is the special move once its bar is full.
	static string Attacks(int seconds, bool specials = false)
	{
		var commands = new StringBuilder();
		for (int i = 0; i < seconds * 2; i++)
			commands.Append((specials ? "hold BtnAction RightSide/Pos0/Character(Clone)\n" : "") + "touch BtnAction\nwait 0.5\n");
		return commands.ToString();
	}

	[Test]
	public void WonBattleGivesTheLocationsXPAndRewards()
	{
		using (var server = new GameServerStandIn())
		{
			server.Start();
			string output = PlayerRun.Run(server, ChooseHeroAndTarget + Attacks(45) + "quit\n");

			Assert.That(output, Does.Contain("opening Prefabs/SinglePlayer/GameOver/PopupWinLose"), output);
			Assert.That(output, Does.Contain("Reward Soft: 50"));
			Assert.That(server.Player.Item("usrwl", "ulid", "tut0"), Is.Not.Null);
			Assert.That(server.Player.Item("usrul", "ulid", "tut1fire"), Is.Not.Null);
			Assert.That(server.Player.Int("usrxp"), Is.EqualTo(5));
			Assert.That(server.Player.Items("usrdc").Select(s => server.Player.Card(s.getString("dc")).getString("c")), Is.EqualTo(new[] { "1" }));
		}
	}

	[Test]
	public void BasicTutorialWithTheHerosSpecialMoveLeadsIntoRegionOnesFirstBattleAndIsSavedDone()
	{
		using (var server = new GameServerStandIn())
		{
			server.Start();
			string output = PlayerRun.Run(server, ChooseHeroAndTarget + Attacks(80, true)
				+ "wait 2\nscreen\ntouch PopUp/BtnContinue\nwait 1\nscreen\ntouch BtnRegion1\nwait 3\nscreen\ntouch loc1\nwait 3\nscreen\n"
				+ "touch PopupLocationWave(Clone)/BtnContinue\nwait 3\ntouch BtnSkip\nwait 8\nscreen\nquit\n");

			Assert.That(server.Player.Item("usrwl", "ulid", "tut0"), Is.Not.Null, output);
			Assert.That(server.Player.Item("usrwl", "ulid", "tut1fire"), Is.Not.Null);
			Assert.That(output, Does.Contain("[special: card:[user pos:0] mod:hitPoints value:-60"));
			Assert.That(server.Player.Int("usrl"), Is.EqualTo(2));
			string[] steps = { "25", "38", "39", "40" };
			string[] screens = { "WorldMap(Clone)", "WorldMap(Clone)", "region1(Clone)", "PopupLocationWave(Clone)" };
			for (int i = 0; i < steps.Length; i++)
			{
				string screen = PlayerRun.Screens(output)[i + 1];
				Assert.That(screen, Does.Contain(screens[i]).And.Contain("\"" + server.Data.Text("Tutorials." + steps[i] + ".basic.text") + "\""), screen);
			}
			Assert.That(server.Player.Items("game").Select(g => g.getString("loc")), Is.EqualTo(new[] { "loc1" }), "region 1's first battle started");
			Assert.That(output.IndexOf("[TUT] End"), Is.GreaterThan(output.IndexOf("[stageStart] key: [loc] value: [loc1]")));
			Assert.That(server.Player.HasTutorial("basic"), Is.True);
			Assert.That(PlayerRun.Screens(output)[^1], Does.Contain("IngameSection(Clone)").And.Not.Contain("TutorialScreen"));
			Assert.That(output, Does.Not.Contain("clientError"));
		}
	}
}
