using System.Linq;
using GameServer;
using NUnit.Framework;

/// <summary>
/// The fusion tutorial, which the landing screen starts once loc1 is won: its steps lead through the units
/// screen, a card's detail and the fuse screen to a fusion, and its last step saves it done.
/// </summary>
public class FusionTutorialTests
{
	[Test]
	public void AfterLoc1IsWonTheFusionTutorialLeadsToAFusionAndIsSavedDone()
	{
		using (var server = PlayerRun.PastTutorial(1, "4:3", "9:1", "5:2"))
		{
			server.Player.AddItem("usrwl", "ulid", "loc1");
			server.Start();
			string baseCard = server.Player.Items("usrc").Single(c => c.getString("c") == "9").getString("_i");
			string output = PlayerRun.Run(server, "wait 4\nscreen\ntouch BtnCollection\nwait 2\nscreen\ntouch BtnInfo@1\nwait 1\ntouch BtnFuse\nwait 1.5\nscreen\n"
				+ "touch CardCollider@2\nwait 0.5\nscreen\ntouch BtnFuse\nwait 2\nscreen\ntouch BtnContinue\nwait 1\nscreen\nquit\n");

			int[] steps = Enumerable.Range(1, 5).Select(n => output.IndexOf("\"" + server.Data.Text("Tutorials.f" + n + ".fusion.text") + "\"")).ToArray();
			Assert.That(steps, Is.All.GreaterThanOrEqualTo(0), output);
			Assert.That(steps, Is.Ordered, "each step shows after the one before it");
			Assert.That(server.Player.Items("usrc").Select(c => c.getString("c")), Is.EquivalentTo(new[] { "4", "9" }), "the sacrificed card is gone");
			Assert.That(server.Player.Card(baseCard).getIntegerNullIsZero("lvl"), Is.EqualTo(2));
			Assert.That(server.Player.HasTutorial("fusion"), Is.True);
			string[] screens = PlayerRun.Screens(output);
			Assert.That(screens[1], Does.Contain("MainLandingScreen"));
			Assert.That(screens[5], Does.Contain("TutorialScreen").And.Contain("CardEvolution(Clone)"));
			Assert.That(screens[6], Does.Not.Contain("TutorialScreen"));
			Assert.That(PlayerRun.Exceptions(output), Is.Empty);
		}
	}
}
