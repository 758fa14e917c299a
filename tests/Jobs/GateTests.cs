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
			server.Data.BuildVersion = "1.7.1";
			server.Start();
			string output = PlayerRun.Run(server, "wait 4\nscreen\ntouch BtnUpdate\nwait 1\nquit\n");

			Assert.That(output, Does.Contain("opening Prefabs/ForceUpdateScreen"), output);
			Assert.That(output, Does.Contain("ForceUpdateScreen(Clone)/BtnUpdate"));
			Assert.That(output, Does.Contain("Application.OpenURL: https://play.google.com/store/apps/details?id=com.valnelio.ldm"));
			Assert.That(output, Does.Not.Contain("[Exception]"));
		}
	}
}
