using GameServer;
using NUnit.Framework;

/// <summary>
/// The start as the device runs it: the player program builds the scene and activates EntryPoint,
/// against the server's stand-in.
/// </summary>
public class StartTests
{
	[Test]
	public void NewPlayerStartsOnTheTutorialsFirstScreen()
	{
		using (var server = new GameServerStandIn())
		{
			server.Start();
			string output = PlayerRun.Run(server, "wait 4\nscreen\nquit\n");

			Assert.That(output, Does.Contain("game data parsed"));
			Assert.That(output, Does.Contain("opening Prefabs/Tutorial/SelectFirstCharacterScreen"));
			Assert.That(output, Does.Contain("SelectFirstCharacterScreen(Clone)"));
		}
	}

	[Test]
	public void PlayerWhoHasDoneTheTutorialStartsOnTheLandingScreen()
	{
		using (var server = new GameServerStandIn())
		{
			server.Player.AddTutorial("basic");
			server.Player.SetDeck(new[] { server.Player.AddCard(server.Data, "1", 1).getString("_i") });
			server.Start();
			string output = PlayerRun.Run(server, "wait 4\nscreen\nquit\n");

			Assert.That(output, Does.Contain("MainLandingScreen(Clone)"));
			Assert.That(output, Does.Not.Contain("SelectFirstCharacterScreen"));
		}
	}
}
