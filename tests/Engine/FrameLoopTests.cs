/*
 * Advances EngineLoop's simulated time to check three things. A TimersManager wait must fire only
 * once its duration has passed. A Tk2dAlphaObject tween restarted partway must drop the first
 * tween's callback. A path lookup under an Instantiate copy must resolve inside the copy rather
 * than the template.
 */
using System;
using Commons;
using NUnit.Framework;
using RalvoNo;
using UnityEngine;

public class FrameLoopTests : SceneTest
{
	[Test]
	public void TimersManagerWaitFiresOnceItsDurationHasPassed()
	{
		var timers = new GameObject("timers").AddComponent<TimersManager>();
		bool fired = false;
		timers.Wait(TimeSpan.FromSeconds(0.5), () => fired = true);

		// 0.4 s is short of the 0.5 s wait, so the callback must not have run yet. The next 0.2 s
		// brings the total to 0.6 s, past the duration.
		EngineLoop.RunFor(0.4f);
		Assert.That(fired, Is.False);
		EngineLoop.RunFor(0.2f);
		Assert.That(fired, Is.True);
	}

	[Test]
	public void AlphaTweenStartedByNameEndsInItsCallbackAndARestartDropsTheFirst()
	{
		var fader = new GameObject("fader").AddComponent<Tk2dAlphaObject>();
		int first = 0, second = 0;
		fader.AlphaFromTo(0f, 1f, 0.5f, () => first++);
		EngineLoop.RunFor(0.2f);
		fader.AlphaFromTo(1f, 0f, 0.5f, () => second++);
		// The second tween starts at 0.2 s, while the first is still running. Running 1 s more
		// takes it well past its own 0.5 s, so it must have ended; the first, replaced, must never
		// call back.
		EngineLoop.RunFor(1f);

		Assert.That(first, Is.EqualTo(0));
		Assert.That(second, Is.EqualTo(1));
		Assert.That(fader.alpha, Is.LessThan(5));
	}

	[Test]
	public void FindByPathInAnInstantiatedCopyReachesTheCopyNotTheTemplate()
	{
		var template = new GameObject("Popup");
		var content = new GameObject("Content");
		content.transform.parent = template.transform;
		var label = new GameObject("Title");
		label.transform.parent = content.transform;
		label.AddComponent<TimersManager>();

		var copy = (GameObject)UnityEngine.Object.Instantiate(template);
		var found = AbstractComponent.Find<TimersManager>("Content/Title", copy);

		Assert.That(found, Is.Not.Null);
		Assert.That(found.transform.root, Is.SameAs(copy.transform));
	}

}
