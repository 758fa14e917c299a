using System;
using GameServer;
using Net;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// Logs in in-process through the game's InitService against a server stand-in, as EntryPoint does
/// (its localization manager first, its language after).
/// </summary>
public static class GameLogin
{
	public static ModelLocator LogIn(GameServerStandIn server)
	{
		EngineLoop.Reset();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
		ModelLocator.instance.localizationManager = new DorviLor.LocalizationManager();
		var input = new SharedObject();
		MobageAPI.AddDeviceTo(input.ObjectVar);
		bool loggedIn = false;
		Exception problem = null;
		ModelLocator.instance.InitService.InitSequence(input, () => loggedIn = true, (request, e, p) => problem = e);
		EngineLoop.RunUntil(() => loggedIn || problem != null, 30f);
		Assert.That(problem, Is.Null);
		Assert.That(loggedIn, Is.True);
		ModelLocator.instance.localizationManager.ChangeLanguage(ModelLocator.instance.UserInfo.Language);
		return ModelLocator.instance;
	}
}
