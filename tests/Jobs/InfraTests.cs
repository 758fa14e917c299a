using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using GameServer;
using IxvoDex.Tests;
using Net;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// The local save and load, the data-version refresh, the asset-bundle download and the in-game test scenarios.
/// </summary>
public class InfraTests
{
	[TearDown]
	public void ForgetServer()
	{
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
	}

	[Test]
	public void SavedPlayerLogsInWithItsSessionOnTheSecondStart()
	{
		using (var server = new GameServerStandIn())
		{
			server.Start();
			string device = PlayerRun.NewDevice();
			PlayerRun.Run(server, "wait 3\nquit\n", device);
			string session = server.Player.U.getString("usrt");
			string second = PlayerRun.Run(server, "wait 3\nquit\n", device);

			// A login without the saved session would have been given a new one.
			Assert.That(server.Player.U.getString("usrt"), Is.EqualTo(session));
			Assert.That(server.Player.Int("usrlct"), Is.EqualTo(2));
			Assert.That(second, Does.Not.Contain("[register]"));
			Assert.That(second, Does.Contain("---UserID=" + server.Player.U.getString("usrid")));
		}
	}

	[Test]
	public void UdverReplyMakesTheGameDownloadAndParseTheNewDataAndKeepTheUser()
	{
		using (var server = new GameServerStandIn())
		{
			server.Start();
			GameLogin.LogIn(server);
			var text = new ObjectVar();
			text.set("_t", "loc");
			text.set("k", "en|Infra.Refreshed");
			text.set("v", "refreshed");
			server.Data.Add(text);
			server.Player.Add("usrsc", 100);

			bool answered = false, parsedBefore = false;
			ServiceProvider.Instance.getRemoteService().Call(new SharedObject(), "eevvss", (reply, p) =>
			{
				answered = true;
				parsedBefore = ModelLocator.instance.localizationManager.GetText("Infra.Refreshed") == "refreshed";
			}, (request, e, p) => Assert.Fail(e.Message));
			EngineLoop.RunUntil(() => answered, 10f);
			EngineLoop.RunFrames(5);

			Assert.That(server.Requests.Last(), Is.EqualTo("GET /gamedata/" + server.Data.Version));
			Assert.That(parsedBefore, Is.True, "the new data is parsed before the caller goes on");
			Assert.That(ModelLocator.instance.UserInfo.SoftCurrency, Is.EqualTo(server.Player.Int("usrsc")));
			Assert.That(ModelLocator.instance.UserInfo.DataVerId, Is.EqualTo(server.Data.Version));
		}
	}

	/// <summary>
	/// Serves a bundle file, a zip of one picture, and adds its catalogue row ("asu") to the game data.
	/// </summary>
	static ObjectVar AddBundle(GameServerStandIn server)
	{
		var zip = new MemoryStream();
		using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
			using (Stream entry = archive.CreateEntry("EventBanner.png").Open())
				entry.Write(Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="));
		server.Bundles["pics"] = zip.ToArray();
		var row = new ObjectVar();
		row.set("_t", "asu");
		row.set("_i", "pics");
		row.set("p", "a");
		row.set("u", server.Url + "/bundles/pics");
		row.set("c", "EventBanner");
		server.Data.Add(row);
		return row;
	}

	[Test]
	public void BundleRowMakesTheStartDownloadItBeforeTheFirstScreen()
	{
		using (var server = new GameServerStandIn())
		{
			server.Start();
			AddBundle(server);
			string output = PlayerRun.Run(server, "wait 4\nscreen\nquit\n");

			int download = output.IndexOf("opening Prefabs/SinglePlayer/Loading/LoaderDownload");
			Assert.That(download, Is.GreaterThan(0));
			Assert.That(output.IndexOf("opening Prefabs/Tutorial/SelectFirstCharacterScreen"), Is.GreaterThan(download));
			Assert.That(output, Does.Contain("SelectFirstCharacterScreen(Clone)"));
			Assert.That(server.Requests, Does.Contain("GET /bundles/pics"));
		}
	}

	[Test]
	public void DownloadedBundlesAssetIsFoundThroughTheGamesStorage()
	{
		using (var server = new GameServerStandIn())
		{
			server.Start();
			EngineLoop.Reset();
			GameDataFactory.Build(AddBundle(server), new Dictionary<string, Dictionary<string, string>>());
			var bundles = new DorviLor.BundlesManager(DorviLor.AssetsStorage.Priority.ResourcesBundles);
			bool ended = false;
			bundles.DownloadLoadAllNecessaryAssets(() => ended = true);
			EngineLoop.RunUntil(() => ended, 10f);

			Assert.That(DorviLor.AssetPiece.AreAllAssetsBundlesAlreadyDownloaded(), Is.True);
			Assert.That(bundles.storage.GetObject<Texture2D>("EventBanner", "UI/Pics").name, Is.EqualTo("EventBanner"));
		}
	}

	/// <summary>
	/// Runs every scenario of the game's own in-game tests as their runner does: each test class's scenarios are
	/// registered, each scenario gets the path its screen opens from and Prepare sets the game up and opens it,
	/// one after the other in a fresh scene. What a scenario replaces in the game (the user, the managers, the
	/// service provider) is put back after it. Returns each scenario's screen and the exceptions of its frames.
	/// </summary>
	static Dictionary<string, string> RunScenarios()
	{
		// The captured game data that the scenarios read as the server's parameters.
		Memory.Database<SharedObject>.Instance.PutBinaryData("serverParamsForTest", new GameServerStandIn().Data.Blob, false);
		var screens = new Dictionary<string, string>();
		foreach (Type testClass in ReflectionUtils.GetAllClasesOf(typeof(TestClass<UserInfo>)).Values.Where(type => !type.IsAbstract))
		{
			var scenarios = new List<TestScenario<UserInfo>>();
			((TestClass<UserInfo>)Activator.CreateInstance(testClass)).RegisterScenarios(scenarios);
			Type screen = testClass.BaseType.GetGenericArguments()[0];
			string path = screen.IsSubclassOf(typeof(RalvoNo.Section)) ? RalvoNo.NavigationManager.DEFAULT_PATH + screen.Name : MainPrefabOf(screen);
			foreach (TestScenario<UserInfo> scenario in scenarios)
			{
				scenario.PrefabPath = path;
				InFreshGame(() =>
				{
					new GameObject("background");
					new GameObject("DefaultButtonConfig").AddComponent<DorviLor.DefaultButtonConfig>();
					scenario.Prepare();
					EngineLoop.RunFrames(30);
					screens[scenario.Name] = Player.ScreenText() + string.Join("\n", EngineLoop.Exceptions);
				});
			}
		}
		return screens;
	}

	/// <summary>
	/// The prefab of the definition that Main makes for a DorviLor screen: Main's navigation is built in a fresh
	/// scene set up as a scenario sets it, and the first of its prefabs that holds the screen is taken.
	/// </summary>
	static string MainPrefabOf(Type screen)
	{
		var prefabs = new List<string>();
		InFreshGame(() =>
		{
			typeof(LittledomTestScenario).GetMethod("SetUpScenario", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new LittledomTestScenario(), null);
			ModelLocator loc = ModelLocator.instance;
			var definitions = new Definitions(loc.localizationManager, loc.buttonsManager, loc.bundlesManager, loc.audioManager, loc.appTimerManager);
			new Main { StartFirstSectionDelegate = delegate { } }.InitializeNavigation(definitions);
			prefabs = definitions.Prefabs;
		});
		return prefabs.First(path => Resources.Load(path) is GameObject prefab && prefab.GetComponent(screen) != null);
	}

	/// <summary>
	/// Runs the action in a fresh scene with a new ModelLocator; the game's own and its service provider are put
	/// back after, and the mocked service replies are dropped.
	/// </summary>
	static void InFreshGame(Action action)
	{
		ModelLocator keptLocator = ModelLocator.instance;
		ServiceProvider keptProvider = ServiceProvider.Instance;
		EngineLoop.Reset();
		ReflectionUtils.ModifyStaticField(typeof(ModelLocator), "_instance", null);
		try
		{
			action();
		}
		finally
		{
			ReflectionUtils.ModifyStaticField(typeof(ModelLocator), "_instance", keptLocator);
			ReflectionUtils.ModifyStaticField(typeof(ServiceProvider), "_instance", keptProvider);
			((System.Collections.IDictionary)typeof(RemoteServiceMock).GetField("_mockImplementations", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
			EngineLoop.Reset();
		}
	}

	/// <summary>
	/// The scenarios' navigator, noting the prefab of each definition made.
	/// </summary>
	class Definitions : NavigationManagerMock
	{
		public readonly List<string> Prefabs = new List<string>();

		public Definitions(DorviLor.LocalizationManager localization, DorviLor.ButtonsManager buttons, DorviLor.BundlesManager bundles, DorviLor.AudioManager audio, Commons.TimersManager timers)
			: base(localization, buttons, bundles, audio, timers)
		{
		}

		public override DorviLor.SectionDefinition CreateDefinition(string id, string prefabPath, DorviLor.SectionDefinition.CreationType type, string loaderId, bool closePreviousSections, bool dontDestroyOnLoad)
		{
			Prefabs.Add(prefabPath);
			return base.CreateDefinition(id, prefabPath, type, loaderId, closePreviousSections, dontDestroyOnLoad);
		}
	}

	[Test]
	public void EveryInGameTestScenarioOpensItsScreenWithItsData()
	{
		Dictionary<string, string> screens = RunScenarios();

		Assert.That(screens.Keys, Has.Count.EqualTo(13).And.Contains("Shop").And.Contains("Event ends in 10 days"));
		Assert.That(screens.Values, Has.None.Contains("Exception"));
		Assert.That(screens["Shop"], Does.Contain("TestScreen/ShopScreen(Clone)").And.Contain("\"4790\""), "the mocked user's coins");
		Assert.That(screens["Doing TUT_BASIC from Step 25 (WorldMapScreen)"], Does.Contain("WorldMap(Clone)").And.Contain("txtInfo \"This is the world map."));
		Assert.That(screens["Doing TUT_BASIC from Step 38 (Play Region 1)"], Does.Contain("txtInfo \"Tap the Whispering Woods"));
		Assert.That(screens["Event ends in 10 days"], Does.Contain("InGameNoticeTile(Clone)").And.Contain("txtTime \"9d 23h 59m"));
		Assert.That(screens["Event ends in 10 seconds"], Does.Match("txtTime \"0d 0h 0m [0-9]s\""));
	}
}
