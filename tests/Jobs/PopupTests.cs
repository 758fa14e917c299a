using System;
using GameServer;
using NUnit.Framework;

/// <summary>
/// The game's generic popup where the running game opens it: leaving the game from the landing screen, a lost
/// connection and its retry, a report that can't be mailed, an event that has ended.
/// </summary>
public class PopupTests
{
	[Test]
	public void BackOnTheLandingScreenAsksToQuitNoStaysYesQuits()
	{
		using (var server = PlayerRun.PastTutorial(1, "1:1"))
		{
			server.Start();
			string output = PlayerRun.Run(server, "wait 4\nback\nwait 1\nscreen\ntouch btnNoQuitApplication\nwait 1\nscreen\n"
				+ "back\nwait 1\ntouch btnYesQuitApplication\nwait 2\nscreen\n");

			string[] screens = output.Split("[Player] screen");
			Assert.That(screens, Has.Length.EqualTo(3), "yes quits before the last screen is asked for");
			Assert.That(screens[1], Does.Contain("PopupGenerico(Clone)/GenericQuitApplication")
				.And.Contain("TxtTitle \"Leaving?\"").And.Contain("TxtInfo \"Do you really want to quit the game?\""));
			Assert.That(screens[2].Remove(screens[2].IndexOf("\n[")), Does.Not.Contain("PopupGenerico").And.Contain("MainLandingScreen(Clone)"));
			Assert.That(screens[2], Does.Contain("Application.Quit"));
			Assert.That(output, Does.Not.Contain("[Exception]"));
		}
	}
}
