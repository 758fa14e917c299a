using System;
using Net;
using NUnit.Framework;

/// <summary>
/// The game's generic popup where the running game opens it, for a player past the tutorial: asking before
/// leaving (the Facebook logout in the settings, the back key on the landing screen), a request that fails
/// and its retry, an event that has ended.
/// </summary>
public class PopupTests
{
	[Test]
	public void LogoutAndBackOnTheLandingScreenAskFirstNoStaysYesQuits()
	{
		using (var server = PlayerRun.PastTutorial(1, "1:1"))
		{
			server.Start();
			// The script first answers no to the Facebook logout, then returns to the landing
			// screen, where the back key opens the quit question: no once, then yes.
			string output = PlayerRun.Run(server, "wait 4\ntouch BtnSettings\nwait 1\ntouch BtnLogoutFacebook\nwait 1\nscreen\ntouch btnNoLogout\nwait 1\nscreen\n"
				+ "touch BtnBack\nwait 1\nback\nwait 1\nscreen\ntouch btnNoQuitApplication\nwait 1\nscreen\n"
				+ "back\nwait 1\ntouch btnYesQuitApplication\nwait 2\nscreen\n");

			string[] screens = PlayerRun.Screens(output);
			// Four dumps give five elements, counting the leading one; a length of five shows the
			// app quit before the fifth dump was answered.
			Assert.That(screens, Has.Length.EqualTo(5), "yes quits before the last screen is asked for");
			Assert.That(screens[1], Does.Contain("PopupGenerico(Clone)/LogoutFacebook").And.Contain("TxtTitle \"Log out\"")
				.And.Contain("TxtInfo \"Do you want to log out of Facebook?"));
			Assert.That(screens[2], Does.Not.Contain("PopupGenerico").And.Contain("SettingsScreen(Clone)"));
			Assert.That(screens[3], Does.Contain("PopupGenerico(Clone)/GenericQuitApplication")
				.And.Contain("TxtTitle \"Leaving?\"").And.Contain("TxtInfo \"Do you really want to quit the game?\""));
			Assert.That(screens[4], Does.Not.Contain("PopupGenerico").And.Contain("MainLandingScreen(Clone)"));
			// Only the text after the last logged screen command is searched, so the quit must
			// come from the final yes and not from an earlier step.
			Assert.That(output.Substring(output.LastIndexOf("[Player] screen")), Does.Contain("Application.Quit"));
			Assert.That(PlayerRun.Exceptions(output), Is.Empty);
		}
	}

	[Test]
	public void LogoutYesRemovesTheLocalUserAndQuitsSoTheNextStartIsANewDevice()
	{
		using (var server = PlayerRun.PastTutorial(1, "1:1"))
		{
			server.Start();
			// A fresh device is shared by both runs, so the second run starts from whatever the
			// logout left on that device.
			string device = PlayerRun.NewDevice();
			string output = PlayerRun.Run(server, "wait 4\ntouch BtnSettings\nwait 1\ntouch BtnLogoutFacebook\nwait 1\ntouch btnYesLogout\nwait 2\nscreen\n", device);
			// The session is read after the logout run so that the second login can be compared
			// against it.
			string session = server.Player.U.getString("usrt");

			Assert.That(PlayerRun.Screens(output), Has.Length.EqualTo(1), "yes quits before the screen is asked for");
			Assert.That(output, Does.Contain("Application.Quit"));
			Assert.That(PlayerRun.Exceptions(output), Is.Empty);
			PlayerRun.Run(server, "wait 3\nquit\n", device);
			// A login without the saved session is given a new one.
			Assert.That(server.Player.U.getString("usrt"), Is.Not.EqualTo(session));
			Assert.That(server.Player.Int("usrlct"), Is.EqualTo(2));
		}
	}

	[Test]
	public void AFailedRequestOpensTheNoConnectionPopupWhoseRetrySendsItAgain()
	{
		using (var server = PlayerRun.PastTutorial(1, "1:1"))
		{
			// The server is down for the first claim of a message, and back for the next.
			int claims = 0;
			// The counter only increments for the claim path, and only the first claim is refused,
			// so a count of two means exactly one retry reached the server.
			server.Unavailable = path => path == "/game/mumsrs" && ++claims == 1;
			server.Start();
			string output = PlayerRun.Run(server, "wait 4\ntouch Messages\nwait 1\ntouch BtnReceive\nwait 2\nscreen\nback\nwait 1\n"
				+ "touch btnRetry\nwait 2\nscreen\nquit\n");

			string[] screens = PlayerRun.Screens(output);
			Assert.That(screens[1], Does.Contain("PopupGenerico(Clone)/GenericConnection").And.Contain("TxtTitle \"No connection\"")
				.And.Contain("TxtInfo \"Check your connection and try again.\"").And.Contain("btnRetry").And.Not.Contain("btnNoRetry"));
			// The back key leaves this popup open, so the later touch still finds the retry
			// button.
			Assert.That(output, Does.Contain("picked PopupGenerico(Clone)/GenericConnection/btnRetry"), "back leaves the popup open");
			Assert.That(claims, Is.EqualTo(2));
			Assert.That(server.Player.Items("inbox"), Is.Empty);
			// The expected balance is 500 plus 200, which holds only if the retry paid out the
			// claim once.
			Assert.That(server.Player.Int("usrsc"), Is.EqualTo(500 + 200));
			Assert.That(screens[2], Does.Not.Contain("PopupGenerico").And.Not.Contain("COINS X 200").And.Contain("MessageCenterPopup(Clone)"));
			// The game logs the failure that it shows.
			Assert.That(PlayerRun.Exceptions(output), Is.EqualTo(new[] { "[Exception] System.Exception: 503 Service Unavailable" }));
		}
	}

	[Test]
	public void ExploringAnEventThatHasEndedSaysSoAndGoesToTheWorldMap()
	{
		using (var server = PlayerRun.PastTutorial(1, "9:20"))
		{
			// Ended an hour ago: still shown for a day after its end.
			ObjectVar gameEvent = server.Data.Get("ge", "ev1");
			// The end time is in Unix milliseconds and set one hour in the past, so the event has
			// ended but is still listed.
			gameEvent.set("ets", DateTimeOffset.UtcNow.AddHours(-1).ToUnixTimeMilliseconds());
			server.Data.Add(gameEvent);
			server.Start();
			string output = PlayerRun.Run(server, "wait 4\ntouch EventCollider\nwait 1.5\ntouch EasyCollider\nwait 1\ntouch BtnExplore\nwait 1\nscreen\n"
				+ "touch btnOnlyYes\nwait 2\nscreen\nquit\n");

			string[] screens = PlayerRun.Screens(output);
			Assert.That(screens[1], Does.Contain("PopupGenerico(Clone)/GenericNoImgOneButton").And.Contain("TxtTitle \"Event over\"")
				.And.Contain("TxtSubTitle \"This event has ended\""));
			Assert.That(screens[2], Does.Contain("WorldMap(Clone)").And.Not.Contain("PopupGenerico").And.Not.Contain("EnterEventChamberScreen"));
			Assert.That(server.Player.Items("game"), Is.Empty);
			// Energy still at 10 and no game record show that the refused explore neither spent
			// energy nor started a battle.
			Assert.That(server.Player.Int("usregy"), Is.EqualTo(10));
			Assert.That(PlayerRun.Exceptions(output), Is.Empty);
		}
	}
}
