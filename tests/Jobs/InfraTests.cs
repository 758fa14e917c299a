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
			string device = Path.Combine(TestSetup.DataPath, "device-" + Guid.NewGuid().ToString("N"));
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
	/// Runs one scenario of the game's own in-game tests as their runner does: the test class's scenarios are
	/// registered, the scenario gets the path its screen opens from, and Prepare sets the game up and opens it.
	/// What the scenario replaces in the game (the user, the managers, the service provider) is put back after.
	/// </summary>
	[Test]
	public void ShopScenarioOfTheInGameTestsOpensTheShop()
	{
		// The captured game data that the scenarios read as the server's parameters.
		Memory.Database<SharedObject>.Instance.PutBinaryData("serverParamsForTest", new GameServerStandIn().Data.Blob, false);
		Type testClass = ReflectionUtils.GetAllClasesOf(typeof(TestClass<UserInfo>))["ShopScreenTest"];
		var scenarios = new List<TestScenario<UserInfo>>();
		((TestClass<UserInfo>)Activator.CreateInstance(testClass)).RegisterScenarios(scenarios);
		TestScenario<UserInfo> scenario = scenarios.Single(sc => sc.Name == "Shop");
		scenario.PrefabPath = RalvoNo.NavigationManager.DEFAULT_PATH + testClass.BaseType.GetGenericArguments()[0].Name;

		ModelLocator loc = ModelLocator.instance;
		var kept = typeof(ModelLocator).GetFields(BindingFlags.Instance | BindingFlags.Public).ToDictionary(f => f, f => f.GetValue(loc));
		var provider = typeof(ServiceProvider).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic);
		object keptProvider = provider.GetValue(null);
		EngineLoop.Reset();
		new GameObject("background");
		try
		{
			scenario.Prepare();
			EngineLoop.RunFrames(30);
			string screen = Player.ScreenText();

			Assert.That(screen, Does.Contain("TestScreen/ShopScreen(Clone)"));
			Assert.That(screen, Does.Contain("\"4790\""), "the mocked user's coins");
			Assert.That(loc.localizationManager.GetText("NShopScreen.BtnBoosters"), Is.EqualTo("Booster packs"));
		}
		finally
		{
			foreach (var field in kept)
				field.Key.SetValue(loc, field.Value);
			provider.SetValue(null, keptProvider);
			EngineLoop.Reset();
		}
	}
}
