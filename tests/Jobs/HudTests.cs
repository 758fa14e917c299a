using System;
using GameServer;
using NUnit.Framework;

/// <summary>
/// The HUD's jobs as a player past the tutorial does them from the landing screen: energy and its
/// refill, the daily reward, the message centre, settings with help and report a problem.
/// </summary>
public class HudTests
{
	[Test]
	public void EnergyShowsItsTimerAndRefillsForCrowns()
	{
		using (var server = PlayerRun.PastTutorial(1, "1:1"))
		{
			// Three of ten energy, with the energy clock set to now, so the HUD shows a countdown
			// that the asserts expect to start with "02:".
			server.Player.U.set("usregy", 3);
			server.Player.U.set("srvegyat", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
			server.Start();
			string output = PlayerRun.Run(server, "wait 4\nscreen\npause\nresume\ntouch moreEnergyButton\nwait 1\nscreen\n"
				+ "touch BtnBuy\nwait 2\nscreen\ntouch moreEnergyButton\nwait 1\nscreen\nquit\n");

			Assert.That(output, Does.Contain("\"3/10\"").And.Contain("\"more in 02:"));
			// The script's pause and resume come before these checks; a full-energy notification
			// is expected to have been scheduled in the run.
			Assert.That(output, Does.Contain("scheduleNotification(").And.Contain("Your energy is full!"));
			Assert.That(output, Does.Contain("Next energy in 02:").And.Contain("TxtPrice \"5\""));
			Assert.That(output, Does.Contain("\"10/10\"").And.Contain("Your energy is full."));
			Assert.That(server.Player.Int("usregy"), Is.EqualTo(10));
			// The popup showed a price of 5, so the crowns drop by 5 from the 10 this assert takes
			// the player to start with.
			Assert.That(server.Player.Int("usrhc"), Is.EqualTo(10 - 5));
		}
	}

	[Test]
	public void FirstLoginOfTheDayShowsTheDailyReward()
	{
		// Unlike the other tests here, this one passes false first, and the run is expected to
		// show the daily reward popup.
		using (var server = PlayerRun.PastTutorial(false, 1, "1:1"))
		{
			server.Start();
			string output = PlayerRun.Run(server, "wait 4\nscreen\ntouch BtnBack\nwait 1\nscreen\nquit\n");

			// Substring throws if the popup never appears, since IndexOf then gives -1.
			string popup = output.Substring(output.IndexOf("DailyRewardPopUp(Clone)"));
			Assert.That(popup, Does.Contain("\"Daily rewards\"").And.Contain("TxtTitle \"Today\"").And.Contain("TxtTitle \"Day 7\""));
			Assert.That(output, Does.Contain("picked DailyRewardPopUp(Clone)/BtnBack"));
			Assert.That(PlayerRun.Screens(output)[^1], Does.Not.Contain("DailyRewardPopUp"));
			// The day's reward of 100 coins on top of the 500 the player starts with.
			Assert.That(server.Player.Int("usrsc"), Is.EqualTo(500 + 100));
		}
	}

	[Test]
	public void MessageCentreClaimsAMessage()
	{
		using (var server = PlayerRun.PastTutorial(1, "1:1"))
		{
			server.Start();
			string output = PlayerRun.Run(server, "wait 4\ntouch Messages\nwait 1\nscreen\ntouch BtnReceive\nwait 2\nscreen\nquit\n");

			Assert.That(output, Does.Contain("LOG IN EVERY DAY FOR A DAILY REWARD!"));
			Assert.That(output, Does.Contain("\"COINS X 200\"").And.Contain("\"Thanks for playing! Here are some coins to start.\""));
			Assert.That(output, Does.Contain("picked MessageCenterPopup(Clone)/Scroll/Layer/Tiles/MessageCenterTile(Clone)/BtnReceive"));
			Assert.That(server.Player.Items("inbox"), Is.Empty);
			Assert.That(server.Player.Int("usrsc"), Is.EqualTo(500 + 200));
			// The header now shows 700, which is 500 plus the claimed 200.
			Assert.That(PlayerRun.Screens(output)[^1], Does.Not.Contain("COINS X 200").And.Contain("\"700\""));
		}
	}

	[Test]
	public void SettingsSaveMusicAndFxThenHelpReportsAProblem()
	{
		using (var server = PlayerRun.PastTutorial(1, "1:1"))
		{
			server.Start();
			string output = PlayerRun.Run(server, "wait 4\ntouch BtnSettings\nwait 1\ntouch BtnSonidos\ntouch BtnEffects\ntouch BtnFaq\nwait 2\nscreen\n"
				+ "touch BtnProblem\nwait 1\ntouch Reason1\ntouch BtnSend\nwait 1\nquit\n");

			// One touch each on BtnSonidos and BtnEffects must leave both saved flags false.
			Assert.That(server.Player.U.getBoolean("usrimo"), Is.False);
			Assert.That(server.Player.U.getBoolean("usrifo"), Is.False);
			Assert.That(output, Does.Contain("HelpScreen(Clone)").And.Contain("txtTitle \"Energy\""));
			// Reason1 chooses the subject; the mail is only checked through the logged Email
			// calls.
			Assert.That(output, Does.Contain("Email.setToAddress(support@game-studio.example)").And.Contain("Email.setSubject(Connection problem)"));
			Assert.That(output, Does.Contain("Email.showEmailComposer()"));
		}
	}
}
