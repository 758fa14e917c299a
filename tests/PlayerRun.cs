using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GameServer;
using NUnit.Framework;

/// <summary>
/// Runs the player program (the start as the device runs it) against a server stand-in, feeding it
/// the device's input as lines; returns what it printed: its output, then its errors (the warnings, errors
/// and exceptions logged). One start a process, as on a device.
/// </summary>
public static class PlayerRun
{
	/// <summary>
	/// A server whose player has done the basic tutorial, owns the cards given as "card:level" with the first
	/// "team" of them in the team, and has had today's daily reward unless told otherwise. Not started yet.
	/// </summary>
	public static GameServerStandIn PastTutorial(bool dailyRewardGiven, int team, params string[] cards)
	{
		var server = new GameServerStandIn();
		server.Player.AddTutorial("basic");
		if (dailyRewardGiven)
			server.Player.U.set("srvdrdate", DateTime.UtcNow.ToString("yyyy-MM-dd"));
		var ids = cards.Select(c => server.Player.AddCard(server.Data, c.Split(':')[0], int.Parse(c.Split(':')[1])).getString("_i")).ToList();
		server.Player.SetDeck(ids.Take(team).ToList());
		return server;
	}

	public static GameServerStandIn PastTutorial(int team, params string[] cards)
	{
		return PastTutorial(true, team, cards);
	}

	public static string Run(GameServerStandIn server, string commands, string device = null)
	{
		var info = new ProcessStartInfo("dotnet", "\"" + typeof(Player).Assembly.Location + "\"")
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
		};
		info.Environment["GAME_SERVER_URL"] = server.Url;
		info.Environment["UNITY_DATA_PATH"] = device ?? NewDevice();
		using (var player = Process.Start(info))
		{
			player.StandardInput.Write(commands);
			player.StandardInput.Close();
			var error = player.StandardError.ReadToEndAsync();
			string output = player.StandardOutput.ReadToEnd();
			Assert.That(player.WaitForExit(120000), Is.True);
			Assert.That(player.ExitCode, Is.EqualTo(0), output + error.Result);
			return output + error.Result;
		}
	}

	/// <summary>The storage of a device that the game has not run on yet; give it to two runs for a second start there.</summary>
	public static string NewDevice()
	{
		return Path.Combine(TestSetup.DataPath, "device-" + Guid.NewGuid().ToString("N"));
	}

	/// <summary>What each "screen" in the output printed, its indented lines only, from [1] on.</summary>
	public static string[] Screens(string output)
	{
		return output.Split("[Player] screen").Select(s => string.Join("\n", s.Split('\n').Skip(1).TakeWhile(l => l.StartsWith("  ")))).ToArray();
	}

	/// <summary>The "[Exception]" lines that the player logged.</summary>
	public static string[] Exceptions(string output)
	{
		return Regex.Matches(output, @"\[Exception\].*").Select(m => m.Value).ToArray();
	}
}
