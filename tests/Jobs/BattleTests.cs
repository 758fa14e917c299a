using System.Linq;
using System.Text;
using GameServer;
using NUnit.Framework;

/// <summary>
/// A single-player battle and the basic tutorial, as a new player plays them: the hero chosen on the tutorial's
/// first screen, its battles (tut0, then tut1 of the hero's element) won by tapping an enemy and the hero's tile,
/// their results sent to the server, and the world map at the end.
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
	public void BasicTutorialWithTheHerosSpecialMoveEndsOnTheWorldMapAndIsSavedDone()
	{
		using (var server = new GameServerStandIn())
		{
			server.Start();
			string output = PlayerRun.Run(server, ChooseHeroAndTarget + Attacks(80, true)
				+ "wait 2\nscreen\ntouch PopUp/BtnContinue\nwait 2\nscreen\nquit\n");

			Assert.That(server.Player.Item("usrwl", "ulid", "tut0"), Is.Not.Null, output);
			Assert.That(server.Player.Item("usrwl", "ulid", "tut1fire"), Is.Not.Null);
			Assert.That(output, Does.Contain("[special: card:[user pos:0] mod:hitPoints value:-60"));
			Assert.That(server.Player.Int("usrl"), Is.EqualTo(2));
			Assert.That(server.Player.HasTutorial("basic"), Is.True);
			string map = output.Substring(output.LastIndexOf("[Player] screen"));
			string tutorial = output.Substring(0, output.LastIndexOf("[Player] screen")).Substring(output.IndexOf("[Player] screen"));
			Assert.That(tutorial, Does.Contain("WorldMap(Clone)").And.Contain("\"" + server.Data.Text("Tutorials.b4.basic.text") + "\""));
			Assert.That(map, Does.Contain("WorldMap(Clone)").And.Not.Contain("TutorialScreen"));
		}
	}
}
