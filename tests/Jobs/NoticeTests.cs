using Net;
using NUnit.Framework;

/// <summary>
/// The notices of events for a player past the tutorial: the world map's notice of the running event, the
/// notice page that the data can show at the start, and the way back from the event's leaderboard.
/// Every exception that the game logs is reported as a "clientError" metric, which these ways must not show.
/// </summary>
public class NoticeTests
{
	[Test]
	public void WorldMapShowsTheRunningEventsNoticeWhoseTapOpensTheEvent()
	{
		using (var server = PlayerRun.PastTutorial(1, "1:1"))
		{
			server.Start();
			// A tap in the middle of the notices lands on the tile of the page shown.
			string output = PlayerRun.Run(server, "wait 4\ntouch BtnMap\nwait 2\nscreen\ntouch InGameNoticeScreen(Clone)/Scroll\nwait 2\nscreen\nquit\n");

			string[] screens = PlayerRun.Screens(output);
			string notice = screens[1].Substring(screens[1].IndexOf("InGameNoticeScreen(Clone)"));
			Assert.That(notice, Does.Match("InGameNoticeTile\\(Clone\\)\\s+Image\\s+txtTime \"\\d+d \\d+h \\d+m \\d+s\"\\s+BtnEventClick \\[touch\\]"), output);
			Assert.That(output, Does.Contain("picked WorldMap(Clone)/Notices/InGameNoticeScreen(Clone)/Scroll/Tiles/InGameNoticeTile(Clone)/BtnEventClick"));
			Assert.That(screens[2], Does.Contain("Event2LandingScreen(Clone)").And.Contain("\"The Sunken Dungeon\"").And.Not.Contain("WorldMap(Clone)"));
			Assert.That(output, Does.Not.Contain("clientError"));
		}
	}

	[Test]
	public void NoticePageOpensAtTheStartWhenTheDataSaysSoAndItsCloseLeadsToTheLanding()
	{
		using (var server = PlayerRun.PastTutorial(1, "1:1"))
		{
			var show = new ObjectVar();
			show.set("_t", "loc");
			show.set("k", "en|NoticeScreen.Show");
			show.set("v", "true");
			server.Data.Records.RemoveAll(r => r.getString("k") == "en|NoticeScreen.Show");
			server.Data.Add(show);
			server.Start();
			string output = PlayerRun.Run(server, "wait 4\nscreen\nback\nwait 1\nscreen\npage closeBrowser\nwait 2\nscreen\nquit\n");

			string[] screens = PlayerRun.Screens(output);
			string page = "WebView \"" + server.Data.Text("NoticeScreen.EventsWebPage") + "\"";
			Assert.That(page, Does.Contain("https://"));
			for (int i = 1; i <= 2; i++)
				Assert.That(screens[i], Does.StartWith("  " + page).And.Not.Contain("MainLandingScreen(Clone)"), output);
			Assert.That(output, Does.Contain("[Player] page closeBrowser: posted"));
			Assert.That(screens[3], Does.Contain("MainLandingScreen(Clone)").And.Not.Contain("WebView"));
			Assert.That(output, Does.Not.Contain("clientError"));
		}
	}

	/// <summary>The leaderboard, the event's info and a chamber open over the event landing, so the back key on each shows the landing again with its bars on.</summary>
	[Test]
	public void BackFromTheEventScreensReturnsToTheLandingWithWorkingBars()
	{
		using (var server = PlayerRun.PastTutorial(1, "1:1"))
		{
			server.Start();
			string output = PlayerRun.Run(server, "wait 4\ntouch EventCollider\nwait 1.5\ntouch rankingButton\nwait 1.5\nback\nwait 2\nscreen\n"
				+ "touch eventInfoButton\nwait 1.5\nback\nwait 2\nscreen\ntouch EasyCollider\nwait 1.5\nback\nwait 2\nscreen\n"
				+ "touch BtnMap\nwait 2\nscreen\nquit\n");

			string[] screens = PlayerRun.Screens(output);
			foreach (string screen in new[] { "Event2LeaderboardScreen", "Event2InfoScreen", "EnterEventChamberScreen" })
				Assert.That(output, Does.Contain("Opening [" + RalvoNo.NavigationManager.DEFAULT_PATH + screen + "]"), output);
			for (int i = 1; i <= 3; i++)
				Assert.That(screens[i], Does.Contain("Event2LandingScreen(Clone)").And.Contain("\"The Sunken Dungeon\"")
					.And.Not.Contain("Event2LeaderboardScreen").And.Not.Contain("Event2InfoScreen").And.Not.Contain("EnterEventChamberScreen"), output);
			Assert.That(screens[4], Does.Contain("WorldMap(Clone)").And.Not.Contain("Event2LandingScreen"));
			Assert.That(output, Does.Not.Contain("clientError"));
		}
	}
}
