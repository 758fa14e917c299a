/*
 * An AlphaObject fade of 0.5 s has not called back after 0.3 s of frames, and has after 0.6 s.
 */
using NUnit.Framework;
using UnityEngine;

public class TweenTests : SceneTest
{
	[Test]
	public void AlphaObjectFadeEndsInItsCallbackWhenTheTweenCompletes()
	{
		var go = new GameObject("faded");
		go.SetActive(false);
		var fader = go.AddComponent<AlphaObject>();
		fader.meshfilter = go.AddComponent<MeshFilter>();
		go.SetActive(true);
		bool ended = false;
		fader.AlphaFromTo(0, 255, 0.5f, () => ended = true);

		EngineLoop.RunFor(0.3f);
		Assert.That(ended, Is.False);
		EngineLoop.RunFor(0.3f);
		Assert.That(ended, Is.True);
	}
}
