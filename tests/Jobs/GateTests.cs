using System;
using System.Linq;
using GameServer;
using NUnit.Framework;

/// <summary>
/// What the server lets a player past the tutorials through, from the start: an outdated build is asked to
/// update, and an event floor won offers its hidden passage.
/// </summary>
public class GateTests
{
	/// <summary>
	/// A player past the basic and fusion tutorials, whose day's reward is given already, with one card in
	/// the team. Not started yet.
	/// </summary>
	static GameServerStandIn PastTutorials()
	{
		var server = PlayerRun.PastTutorial(1, "9:20");
		server.Player.AddTutorial("fusion");
		return server;
	}

	[Test]
	public void OutdatedBuildIsAskedToUpdateAndTheButtonOpensTheStore()
	{
		using (var server = PastTutorials())
		{
			server.Data.MinimumBuildVersion = "1.7.1";
			server.Start();
			string output = PlayerRun.Run(server, "wait 4\nscreen\ntouch BtnUpdate\nwait 1\nquit\n");

			// The login's "ubv" runs the game's update callback, and the player's "usrgsvss" opens the popup.
			Assert.That(output, Does.Contain("onForceUpdate called after RetrieveLoginDataFromServer"), output);
			Assert.That(output, Does.Contain("opening Prefabs/ForceUpdateScreen").And.Contain("ForceUpdateScreen(Clone)/BtnUpdate"));
			Assert.That(output, Does.Contain("Application.OpenURL: https://play.google.com/store/apps/details?id=com.valnelio.ldm"));
			Assert.That(PlayerRun.Exceptions(output), Is.Empty);
		}
	}

	[Test]
	public void EventFloorWonOffersItsHiddenPassageWhoseExploreChecksTheEnergyAndStartsItsBattle()
	{
		using (var server = PastTutorials())
		{
			// Level 2 with 10 XP: the floor's 10 XP bring no level-up (so no refill); 4 energy pay the floor (2)
			// and leave too little for the passage (3) until the energy is bought.
			server.Player.U.set("usrl", 2);
			server.Player.U.set("usrxp", 10);
			server.Player.U.set("usregy", 4);
			server.Player.U.set("srvegyat", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
			server.Start();
			string output = PlayerRun.Run(server, "wait 4\ntouch EventCollider\nwait 1.5\ntouch EasyCollider\nwait 1\ntouch BtnExplore\nwait 8\n"
				+ "touch btnAutoBattle\nwait 50\nscreen\ntouch exploreButton\nwait 1\nscreen\ntouch BtnBuy\nwait 2\ntouch exploreButton\nwait 3\nquit\n");

			string[] screens = PlayerRun.Screens(output);
			Assert.That(screens[1], Does.Contain("HiddenPassageScreen(Clone)").And.Contain("\"Hidden Passage\"").And.Contain("\"Explore: 3 energy\""), output);
			Assert.That(screens[2], Does.Contain("PopupBuyEnergy(Clone)").And.Contain("\"You need 3 energy. Fill it up now?\""));
			Assert.That(server.Player.Item("usrwl", "ulid", "ev1novice1"), Is.Not.Null);
			Assert.That(server.Player.Items("game").Select(g => g.getString("loc")), Is.EqualTo(new[] { "ev1_hiddenPHardCash_1" }));
			Assert.That(server.Player.Int("usregy"), Is.EqualTo(10 - 3));
			Assert.That(output, Does.Not.Contain("ForceUpdateScreen").And.Not.Contain("onForceUpdate"));
			Assert.That(PlayerRun.Exceptions(output), Is.Empty);
			Assert.That(server.Player.U.getBoolean("usrgsvss"), Is.False);
		}
	}
}
