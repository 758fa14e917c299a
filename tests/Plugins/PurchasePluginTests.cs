/*
 * Buy drives the native purchase plugin for one product and records the callback's output and
 * error. The unpaid test runs as set up. The paid test first sets GoogleIAB's test switch so that
 * the next purchase succeeds.
 */
using System;
using Native;
using Net;
using NUnit.Framework;
using Prime31;
using UnityEngine;

public class PurchasePluginTests : SceneTest
{
	SharedObject _output;
	Exception _problems;
	bool _answered;

	void Buy(string productId)
	{
		NativeFactory.Instance.Purchase.Purchase(productId, new[] { productId }, "payload",
			(id, output, problems) => { _answered = true; _output = output; _problems = problems; });
		// RunUntil stops after 5 seconds even with no answer. The unpaid test's _answered check
		// catches that.
		EngineLoop.RunUntil(() => _answered, 5f);
	}

	[Test]
	public void PurchaseEndsUnpaidThroughItsCallback()
	{
		Buy("crowns_pack_1");

		Assert.That(_answered, Is.True);
		Assert.That(_output, Is.Null);
		Assert.That(_problems.Message, Does.Contain("OnPurchaseFailedEvent"));
	}

	[Test]
	public void PaidPurchaseIsConsumedAndHandsOnTheReceiptForTheServer()
	{
		GoogleIAB.SetNextPurchaseSucceedsForTest();
		Buy("crowns_pack_1");

		Assert.That(_problems, Is.Null);
		Assert.That(_output.ObjectVar.getString("svc"), Is.EqualTo("apsas"));
		Assert.That(_output.ObjectVar.getString("pp"), Is.EqualTo("[]"));
	}
}
