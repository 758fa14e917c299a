using System.Linq;
using GameServer;
using Net;
using NUnit.Framework;

/// <summary>
/// The cinematic before a location's battle, as a player past the tutorials opens loc1 from region 1's map for the
/// first time: its lines with the speaking character's name, next and skip, then the battle.
/// </summary>
public class CinematicTests
{
	[Test]
	public void CinematicBeforeLoc1GoesOnWithNextAndSkipsToTheBattle()
	{
		using (var server = PlayerRun.PastTutorial(1, "1:5"))
		{
			server.Player.AddTutorial("fusion");
			server.Player.AddItem("usrul", "ulid", "loc1");
			server.Start();
			string output = PlayerRun.Run(server, "wait 4\ntouch MapCollider\nwait 2\ntouch BtnRegion1\nwait 3\ntouch loc1\nwait 3\ntouch BtnContinue\nwait 3\nscreen\n"
				+ "touch BtnNext\nwait 1\nscreen\ntouch BtnSkip\nwait 8\nscreen\nquit\n");

			string[] screens = PlayerRun.Screens(output);
			Assert.That(screens[1], Does.Contain("CinematicSection(Clone)").And.Contain("Region1Background1").And.Contain("txtName \"Cinder Imp\"")
				.And.Contain("\"" + server.Data.Text("Cinematics.loc1_1") + "\""), output);
			Assert.That(screens[2], Does.Contain("txtName \"Stone Golem\"").And.Contain("\"" + server.Data.Text("Cinematics.loc1_2") + "\""));
			Assert.That(output, Does.Not.Contain(server.Data.Text("Cinematics.loc1_3")), "skipped");
			Assert.That(screens[3], Does.Contain("IngameSection(Clone)").And.Not.Contain("CinematicSection"));
			Assert.That(server.Player.Items("game").Select(g => g.getString("loc")), Is.EqualTo(new[] { "loc1" }), "loc1's battle started");
			Assert.That(PlayerRun.Exceptions(output), Is.Empty);
		}
	}

	/// <summary>A line that names no actor keeps the speaker of the line before on screen, with its name.</summary>
	[Test]
	public void LineWithNoActorKeepsTheSpeakerOnScreen()
	{
		using (var server = PlayerRun.PastTutorial(1, "1:5"))
		{
			server.Player.AddTutorial("fusion");
			server.Player.AddItem("usrul", "ulid", "loc1");
			ObjectVar line = server.Data.Get("cin", "2");
			line.set("act", "");
			server.Data.Add(line);
			server.Start();
			string output = PlayerRun.Run(server, "wait 4\ntouch MapCollider\nwait 2\ntouch BtnRegion1\nwait 3\ntouch loc1\nwait 3\ntouch BtnContinue\nwait 3\n"
				+ "touch BtnNext\nwait 1\nscreen\nquit\n");

			string screen = PlayerRun.Screens(output)[1];
			Assert.That(screen, Does.Contain("\"" + server.Data.Text("Cinematics.loc1_2") + "\"").And.Contain("txtName \"Cinder Imp\""), output);
			Assert.That(screen, Does.Match(@"Character\n\s+Back"), "the speaker stays");
		}
	}
}
