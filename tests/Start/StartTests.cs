using System.IO;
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

	/// <summary>A device whose saved player can't be read (its write cut short) logs in as a new player.</summary>
	[Test]
	public void DeviceWithAnUnreadableSavedPlayerStartsAsANewOne()
	{
		using (var server = new GameServerStandIn())
		{
			server.Start();
			string device = PlayerRun.NewDevice();
			Directory.CreateDirectory(Path.Combine(device, "persistent"));
			File.WriteAllBytes(Path.Combine(device, "persistent", "db-c_usr"), new byte[] { 1, 2, 3 });
			string output = PlayerRun.Run(server, "wait 4\nscreen\nquit\n", device);

			Assert.That(output, Does.Contain("SelectFirstCharacterScreen(Clone)"), output);
		}
	}
}
