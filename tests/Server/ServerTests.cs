using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using Net;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// The game's own services over loopback HTTP against the server's stand-in, logged in once as
/// EntryPoint logs in.
/// </summary>
public class ServerTests
{
	GameServerStandIn _server;

	[OneTimeSetUp]
	public void LogIn()
	{
		_server = new GameServerStandIn();
		_server.Start();
		_server.Player.AddCard(_server.Data, "4", 1);
		GameLogin.LogIn(_server);
	}

	[OneTimeTearDown]
	public void StopServer()
	{
		_server.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
	}

	[Test]
	public void LoginFillsTheGameDataAndTheUser()
	{
		var model = ModelLocator.instance;
		Assert.That(model.InitService.dataVerWasParsed, Is.True);
		Assert.That(model.Regions.Get("tutorial").GetLocations().Select(l => l.Id), Does.Contain("tut0"));
		Assert.That(model.Cards.GetAll(), Is.Not.Empty);
		Assert.That(model.UserInfo.Id, Is.Not.Null);
		Assert.That(model.UserInfo.Level, Is.GreaterThan(0));
	}

	[Test]
	public void SaleRemovesTheCardAndPays()
	{
		var user = ModelLocator.instance.UserInfo;
		// First throws if every card sits in the deck team, so the sale test needs a spare card
		// outside the deck.
		UserCard spare = user.Cards.First(c => !user.DeckCardTeam.ContainsValue(c));
		// The price and the coin balance are read before selling, so a card worth 30 on a balance
		// of 100 must leave exactly 130.
		int price = ModelLocator.instance.PurchaseProductService.SellPrice(new List<UserCard> { spare });
		int coins = user.SoftCurrency;
		bool sold = false;

		ModelLocator.instance.PurchaseProductService.Sell(new List<UserCard> { spare }, () => sold = true);
		EngineLoop.RunUntil(() => sold, 10f);

		Assert.That(sold, Is.True);
		Assert.That(user.Cards.Select(c => c.Id), Does.Not.Contain(spare.Id));
		Assert.That(user.SoftCurrency, Is.EqualTo(coins + price));
	}

	[Test]
	public void ErrorReplyReachesTheCallersErrorHandler()
	{
		var request = new SharedObject();
		request.ObjectVar.set("_i", "no-such-operation");
		Exception problem = null;
		bool answered = false;

		ServiceProvider.Instance.getRemoteService().Call(request, "ccs",
			(result, p) => answered = true, (r, e, p) => problem = e, null, true, true, 10, 0);
		// The wait ends on either callback, so a wrong success reply fails on the answered
		// assertion instead of timing out.
		EngineLoop.RunUntil(() => answered || problem != null, 10f);

		Assert.That(answered, Is.False);
		Assert.That(problem, Is.Not.Null);
	}
}
