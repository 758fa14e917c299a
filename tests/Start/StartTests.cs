using System;
using System.Diagnostics;
using System.IO;
using GameServer;
using NUnit.Framework;

/// <summary>
/// The start as the device runs it: the player program builds the scene and activates EntryPoint,
/// against the server's stand-in. One start a process, as on a device.
/// </summary>
public class StartTests
{
	static string Start(GameServerStandIn server, string commands)
	{
		var info = new ProcessStartInfo("dotnet", "\"" + typeof(Player).Assembly.Location + "\"")
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
		};
		info.Environment["GAME_SERVER_URL"] = server.Url;
		info.Environment["UNITY_DATA_PATH"] = Path.Combine(TestSetup.DataPath, "device-" + Guid.NewGuid().ToString("N"));
		using (var player = Process.Start(info))
		{
			player.StandardInput.Write(commands);
			player.StandardInput.Close();
			var error = player.StandardError.ReadToEndAsync();
			string output = player.StandardOutput.ReadToEnd();
			Assert.That(player.WaitForExit(60000), Is.True);
			Assert.That(player.ExitCode, Is.EqualTo(0), output + error.Result);
			return output;
		}
	}

	[Test]
	public void NewPlayerStartsOnTheTutorialsFirstScreen()
	{
		using (var server = new GameServerStandIn())
		{
			server.Start();
			string output = Start(server, "wait 4\nscreen\nquit\n");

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
			string output = Start(server, "wait 4\nscreen\nquit\n");

			Assert.That(output, Does.Contain("MainLandingScreen(Clone)"));
			Assert.That(output, Does.Not.Contain("SelectFirstCharacterScreen"));
		}
	}
}
