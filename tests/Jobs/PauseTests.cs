using GameServer;
using NUnit.Framework;

/// <summary>
/// In an event battle (the pause and info buttons are hidden only in the tutorial), for a player past the
/// tutorial: the pause with its resume, sound switches, help and quit, and the fighters' and potions' info.
/// </summary>
public class PauseTests
{
	const string ToEventBattle = "wait 4\ntouch EventCollider\nwait 1.5\ntouch EasyCollider\nwait 1\ntouch BtnExplore\nwait 6\n";
	const string Target = "touch RightSide/Pos0/Character(Clone)\n";
	const string HeroAttacks = "baseAttack: card:[user pos:0]";

	/// <summary>The player with one card in the team and the potions for battle (one healing potion); started.</summary>
	static GameServerStandIn Player(string potions = "pot1")
	{
		var server = PlayerRun.PastTutorial(1, "9:20");
		server.Player.U.set("usriinvty", potions);
		server.Start();
		return server;
	}

	/// <summary>
	/// Paused, the hero doesn't attack; resumed, it does. The switches turn music and effects off, saved on
	/// resume, with the player's lefty mode as it was; help opens the tips over the pause. Quit asks first, then
	/// ends the battle as a loss and goes back to the event's landing.
	/// </summary>
	[Test]
	public void PausedBattleResumesSavesTheSoundAndQuitsAsALoss()
	{
		using (var server = Player())
		{
			server.Player.U.set("usrlmo", true);
			int xp = server.Player.Int("usrxp");
			string output = PlayerRun.Run(server, ToEventBattle + Target + "touch btnPause\nwait 1\ntouch BtnAction\nwait 2\nscreen\n"
				+ "touch BtnResume\nwait 1\ntouch BtnAction\nwait 4\n"
				+ "touch btnPause\nwait 1\ntouch BtnSonidos\ntouch BtnEffects\ntouch BtnHelp\nwait 1\nscreen\nback\nwait 1\ntouch BtnResume\nwait 2\n"
				+ "touch btnPause\nwait 1\ntouch BtnQuit\nwait 1\nscreen\ntouch quitButton\nwait 4\nscreen\nquit\n");

			string[] screens = PlayerRun.Screens(output);
			int resumed = output.IndexOf("[Player] touch BtnResume");
			Assert.That(screens[1], Does.Contain("PopupPause(Clone)"), output);
			Assert.That(output.Substring(0, resumed), Does.Not.Contain(HeroAttacks), "no attack while paused");
			Assert.That(output.Substring(resumed, output.IndexOf("[Player] touch BtnSonidos") - resumed), Does.Contain(HeroAttacks));
			Assert.That(screens[2], Does.Contain("PopUpTips(Clone)").And.Contain("\"" + server.Data.Text("TileTipsPopup.TxtTip0") + "\""));
			Assert.That(server.Player.U.getBoolean("usrimo"), Is.False, "music off");
			Assert.That(server.Player.U.getBoolean("usrifo"), Is.False, "effects off");
			Assert.That(server.Player.U.getBoolean("usrlmo"), Is.True, "lefty mode kept");
			Assert.That(screens[3], Does.Contain("QuitGameplayPopup(Clone)").And.Contain("\"" + server.Data.Text("QuitGameplayPopup.title") + "\""));
			Assert.That(server.Requests, Does.Contain("POST /game/espgs"));
			Assert.That(server.Player.Items("game"), Is.Empty, "the battle is ended");
			Assert.That(server.Player.Item("usrwl", "ulid", "ev1novice1"), Is.Null, "and not won");
			Assert.That(server.Player.Int("usrxp"), Is.EqualTo(xp));
			Assert.That(screens[4], Does.Contain("Event2LandingScreen(Clone)").And.Not.Contain("World(Clone)"));
			Assert.That(PlayerRun.Exceptions(output), Is.Empty);
		}
	}

	/// <summary>
	/// The info button: a tap on an enemy shows its card, on the hero its own, on the potion its name and text;
	/// the back key closes it and the battle goes on.
	/// </summary>
	[Test]
	public void CharacterInfoShowsTheFightersAndThePotion()
	{
		const string Stat = "LabelStatNumber/LabelComponent/LabelComponent ";
		using (var server = Player())
		{
			string output = PlayerRun.Run(server, ToEventBattle + "touch btnInfo\nwait 1\ntouch RightSide/Pos0/Character(Clone)\nwait 1\nscreen\n"
				+ "touch LeftSide/Pos0/Character(Clone)\nwait 1\nscreen\ntouch BattlePotionTile(Clone)/Container@Healing Potion\nwait 1\nscreen\n"
				+ "back\nwait 1\nscreen\n" + Target + "touch BtnAction\nwait 4\nquit\n");

			string[] screens = PlayerRun.Screens(output);
			Assert.That(screens[1], Does.Contain("\"Cinder Imp\"").And.Contain("\"LV 1\"").And.Contain(Stat + "\"50\"").And.Contain(Stat + "\"220\"")
				.And.Contain("\"FLAME BURST\"").And.Contain("\"Scorches every enemy.\""), output);
			Assert.That(screens[2], Does.Contain("\"Hollow Blade\"").And.Contain("\"LV 20\"").And.Contain(Stat + "\"219\"").And.Contain(Stat + "\"878\"")
				.And.Contain("\"VOID REND\"").And.Contain("\"Tears the target and strengthens itself.\""));
			Assert.That(screens[3], Does.Contain("TxtPotionName \"Healing Potion\"").And.Contain("\"Restores the health of an ally.\"").And.Not.Contain("Hollow Blade"));
			Assert.That(screens[4], Does.Not.Contain("CharacterInfoPopUp"));
			Assert.That(output.Substring(output.LastIndexOf("[Player] screen")), Does.Contain(HeroAttacks), "the battle goes on");
			Assert.That(PlayerRun.Exceptions(output), Is.Empty);
		}
	}

	/// <summary>
	/// Six potions for battle, one more than the HUD's slots: the potion's info and a potion used on the hero
	/// go through without a fault.
	/// </summary>
	[Test]
	public void MorePotionsThanSlotsShowTheirInfoAndOneIsUsedOnTheHero()
	{
		using (var server = Player("pot1|pot1|pot1|pot1|pot1|pot1"))
		{
			string output = PlayerRun.Run(server, ToEventBattle + "touch btnInfo\nwait 1\ntouch BattlePotionTile(Clone)/Container@Healing Potion\nwait 1\nscreen\n"
				+ "back\nwait 1\ntouch BattlePotionTile(Clone)/BtnSelect\nwait 0.5\ntouch LeftSide/Pos0/Character(Clone)\nwait 2\nquit\n");

			Assert.That(PlayerRun.Screens(output)[1], Does.Contain("TxtPotionName \"Healing Potion\""), output);
			Assert.That(output, Does.Contain("PotionTarget: [user pos:0]"));
			Assert.That(PlayerRun.Exceptions(output), Is.Empty);
		}
	}
}
