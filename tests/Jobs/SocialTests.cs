using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Bean;
using GameServer;
using Native;
using Net;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// Events and their ranking, the PvP, challenge and leaderboard services, Facebook and notifications, for a
/// player past the tutorial: on the landing screen as the player drives it, or through the game's services
/// after a login as EntryPoint's.
/// </summary>
public class SocialTests
{
	/// <summary>
	/// A player past the tutorial whose day's reward is given already, so no popup covers the landing screen.
	/// </summary>
	static GameServerStandIn PastTutorial()
	{
		var server = PlayerRun.PastTutorial(1, "9:20");
		server.Start();
		return server;
	}

	/// <summary>Calls a service and runs the frames until it answers.</summary>
	static T Answer<T>(Action<Action<T>> call) where T : class
	{
		T answer = null;
		call(a => answer = a);
		Assert.That(EngineLoop.RunUntil(() => answer != null, 10f), Is.True, "no answer");
		return answer;
	}

	[TearDown]
	public void ForgetServer()
	{
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
	}

	[Test]
	public void EventLandingShowsTheRankingAndItsChamberStartsAFloor()
	{
		using (var server = PastTutorial())
		{
			// 300 points, past the first checkpoint: fourth, 41 points behind the third (340).
			server.Player.U.set("usrevtpot", "ev1*300");
			server.Player.U.set("usrgecrw", "ev1*ev1_100");
			string output = PlayerRun.Run(server, "wait 4\ntouch EventCollider\nwait 1.5\nscreen\ntouch rankingButton\nwait 1.5\nscreen\ntouch BtnRewards\nwait 1\nscreen\nquit\n");

			string[] screens = PlayerRun.Screens(output);
			Assert.That(screens[1], Does.Contain("\"The Sunken Dungeon\"").And.Contain("\"Rank 4\"").And.Contain("\"300 EP\"").And.Contain("\"to reach position 3\""));
			Assert.That(screens[2], Does.Contain("LabelUserPosition/LabelComponent/LabelComponent \"4.\"").And.Contain("\"41 EP to position 3\""));
			Assert.That(new[] { "Kestrel", "Mira", "Rowan", "Player", "Bram" }.Select(n => screens[2].IndexOf("TxtUserName/LabelComponent/LabelComponent \"" + n + "\"")),
				Is.Ordered.And.All.GreaterThan(0));
			Assert.That(screens[3], Does.Contain("\"Rank 1-3\"").And.Contain("\"Crowns\"").And.Contain("\"Rank 4-10\""));

			output = PlayerRun.Run(server, "wait 4\ntouch EventCollider\nwait 1.5\ntouch EasyCollider\nwait 1\nscreen\ntouch BtnExplore\nwait 2\nquit\n");

			Assert.That(output, Does.Contain("\"Floor 1\"").And.Contain("\"Explore: 2 energy\"").And.Contain("opening Prefabs/IngameSection"));
			Assert.That(server.Player.Items("game").Select(g => g.getString("loc")), Is.EqualTo(new[] { "ev1novice1" }));
			Assert.That(server.Player.Int("usregy"), Is.EqualTo(8));
			ModelLocator model = GameLogin.LogIn(server);
			Assert.That(model.Locations.Get("ev1novice1").GetRegion().Id, Is.EqualTo("ev1_novice"), "a floor's region is its event's of its difficulty");
		}
	}

	[Test]
	public void PvpChallengesAndLeaderboardsRunAsTheChallengeDebugScreenCallsThem()
	{
		using (var server = PastTutorial())
		{
			ModelLocator model = GameLogin.LogIn(server);

			// "Smart match": three opponents, then a PvP game against the first with the team's card.
			List<ActiveUser> opponents = Answer<List<ActiveUser>>(done => model.ChallengeAPI.GetRandomChallengeOpponent(model.UserInfo.Language, 3, done));
			Assert.That(opponents, Has.Count.EqualTo(3));
			ActiveUser opponent = opponents[0];
			int revive = 0;
			List<UserCard> opponentCards = Answer<List<UserCard>>(done => model.StartGameService.StartPvpGame(opponent.Id, new List<UserCard> { model.UserInfo.Cards[0] },
				(cards, cost) => { revive = cost; done(cards); }));
			Assert.That(opponentCards.Select(c => c.Card.Id), Is.EqualTo(server.Data.Players.Find(p => p.getString("_i") == opponent.Id).GetStringList("cds", '|')));
			Assert.That(revive, Is.EqualTo(5));

			// A challenge to it is listed waiting by "Get challenges", and can be reminded.
			bool sent = false;
			model.ChallengeAPI.StartChallenge(opponent.Id, new GameplayData(new ObjectVar()), model.UserInfo.Language, () => sent = true);
			EngineLoop.RunUntil(() => sent, 10f);
			MiniChallengeMessage challenge = Answer<List<MiniChallengeMessage>>(done => model.ChallengeAPI.GetChallenges(done)).Single();
			Assert.That(challenge.State, Is.EqualTo(ChallengeState.WAITING));
			Assert.That(challenge.OpponentName, Is.EqualTo(opponent.ShowableName));
			bool? poked = null;
			model.ChallengeAPI.RemindChallenge(challenge.Id, p => poked = p);
			EngineLoop.RunUntil(() => poked != null, 10f);
			Assert.That(poked, Is.True);

			// The opponent is now a recent one, and the leaderboard ranks the player among the others.
			Assert.That(Answer<List<ActiveUser>>(done => model.RecentOpponentsAPI.GetRecentOpps(done)).Select(u => u.Id), Is.EqualTo(new[] { opponent.Id }));
			List<ActiveUser> top = Answer<List<ActiveUser>>(done => model.LeaderboardAPI.GetLeaderboard(10, 1, (allTop, allNear, weekTop, weekNear) => done(allTop)));
			Assert.That(top.Select(u => u.ShowableName), Is.EqualTo(new[] { "Kestrel", "Mira", "Bram", "Rowan", "Tamsin", "Odo", "Player" }));
		}
	}

	/// <summary>
	/// With fewer other players than asked for, "smart match" answers with those the server has, each once.
	/// </summary>
	[Test]
	public void ChallengeOpponentsAreThoseTheServerHasWhenItHasFewerThanAsked()
	{
		using (var server = PastTutorial())
		{
			server.Data.Players.RemoveRange(2, server.Data.Players.Count - 2);
			ModelLocator model = GameLogin.LogIn(server);

			List<ActiveUser> opponents = Answer<List<ActiveUser>>(done => model.ChallengeAPI.GetRandomChallengeOpponent(model.UserInfo.Language, 3, done));
			Assert.That(opponents.Select(o => o.Id), Is.EqualTo(server.Data.Players.Select(p => p.getString("_i"))));
		}
	}
	[Test]
	public void FacebookConnectBringsTheFriendsAndTheLikeOpensThePage()
	{
		using (var server = PastTutorial())
		{
			ModelLocator model = GameLogin.LogIn(server);
			FB.SetTestUser("100042", "fb-token");
			try
			{
				// As RegionMapWrapper.ConnectToFacebook: the Facebook sign-in, then the game's login with it.
				string[] signedIn = Answer<string[]>(done => model.FacebookPlugin.Login(string.Empty, string.Empty, (id, token, problem) =>
				{
					Assert.That(problem, Is.Null);
					done(new[] { id, token });
				}, false));
				bool? existed = null;
				model.FriendsAPI.FacebookLogin(signedIn[0], signedIn[1], model.InitAPI, e => existed = e, model.InvalidateCaches);
				EngineLoop.RunUntil(() => existed != null && model.FriendsAPI.FriendsWithApp.Count > 0, 10f);

				Assert.That(existed, Is.False);
				Assert.That(server.Player.U.getString("usrfi"), Is.EqualTo("100042"));
				Assert.That(model.UserInfo.FacebookId, Is.EqualTo("100042"));
				Assert.That(model.FriendsAPI.FriendsWithApp.Select(f => f.ShowableName), Is.EqualTo(new[] { "Rowan", "Mira" }));
				Assert.That(model.FriendsAPI.FriendsWithOutApp.Select(f => f.ShowableName), Is.EqualTo(new[] { "Odo" }));
			}
			finally
			{
				FB.ResetForTest();
			}
		}
		using (var server = PastTutorial())
		{
			// The Facebook user removed, the game logs in again as a new device and takes the data that the server has.
			ModelLocator model = GameLogin.LogIn(server);
			server.Player.U.set("usrsc", 4321);
			model.FBuserRemove();
			EngineLoop.RunUntil(() => model.UserInfo.SoftCurrency == 4321, 10f);

			Assert.That(model.UserInfo.SoftCurrency, Is.EqualTo(4321));
		}
		using (var server = PastTutorial())
		{
			// A player linked to Facebook sees the like button on the landing screen.
			server.Player.U.set("usrfi", "100042");
			string output = PlayerRun.Run(server, "wait 4\ntouch btnLike\nwait 1\nquit\n");

			Assert.That(server.Player.U.getBoolean("usrfbl"), Is.False, "the like is no longer to do");
			Assert.That(output, Does.Contain("Application.OpenURL: https://www.facebook.com/cardbattle.example"));
		}
	}

	[Test]
	public void PushIsReceivedAndLeavingTheGameSchedulesTheEnergyNotification()
	{
		using (var server = PastTutorial())
		{
			GameLogin.LogIn(server);
			// The device calls back the receiver object that the Commons plug-in made at the login.
			var device = (AndroidIntegration)typeof(NativeImpl.CommonsPlugin).GetField("_androidIntegration", BindingFlags.NonPublic | BindingFlags.Instance)
				.GetValue(NativeFactory.Instance.Commons);
			device.MessageReceived("challenge|appVisible, fromFriend");

			Assert.That(Commons.PushNotificationHandler.isTypeOf("challenge"), Is.True);
			Assert.That(Commons.PushNotificationHandler.isAppVisible(), Is.True);
			Assert.That(GA.API.Design.Events.Select(e => e.Key), Does.Contain("pushNotification.received:challenge"));
			Commons.PushNotificationHandler.notificationHasBeenTreated();
		}
		using (var server = PastTutorial())
		{
			// Six units short of full, the last one due in 18 minutes.
			server.Player.U.set("usregy", 4);
			server.Player.U.set("srvegyat", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
			string output = PlayerRun.Run(server, "wait 4\npause\nquit\n");

			Assert.That(output, Does.Contain("NotificationUtils.cancelAllScheduledNotifications()"));
			Match scheduled = Regex.Match(output, @"NotificationUtils\.scheduleNotification\((\d+), Your energy is full!, Come back and battle\., icon\)");
			Assert.That(scheduled.Success, Is.True, output);
			Assert.That(int.Parse(scheduled.Groups[1].Value), Is.InRange(1060, 1080));
		}
	}
}
