/*
 * Plays BoneAnimation clips one after another from a first-in, first-out list, using a single
 * timer to tell when the running clip is over. Create enqueues an entry and tries to start it.
 * PlayNextAnim starts the head entry only while the timer is idle. The timer's end handler fires
 * that entry's callback and moves on to the next one. Init must run before anything else, since
 * every path uses the timer it creates.
 */
using System;
using System.Collections.Generic;
using Commons;
using SmoothMoves;
using UnityEngine;

public class AnimationQueueManager : MonoBehaviour {
	public class AnimData {
		public string name;
		public Action callback;
		public bool useCrossFade;
		public float scale;
	}

	protected SimpleTimer _timer;
	public BoneAnimation anims;
	public AnimData currentAnimation;
	public string lastAnimation = string.Empty;

	public List<AnimData> animationQueue = new List<AnimData>();

	public void Init(TimersManager timersManager) {
		_timer = timersManager.CreateTimer();
	}

	public void Create( string animationName ) {
		Create(animationName, null);
	}

	public void Create( string animationName, Action callback ) {
		Create(animationName, callback, 1f);
	}

	public void Create( string animationName, Action callback, float scale ) {
		Create(animationName, callback, false, scale);
	}

	public void Create( string animationName, Action callback, bool useCrossFade ) {
		Create(animationName, callback, useCrossFade, 1f);
	}
	public void Create( string animationName, Action callback, bool useCrossFade, float scale ) {
		AnimData aaData = new AnimData();
		aaData.callback = callback;
		aaData.name = animationName;
		aaData.useCrossFade = useCrossFade;
		aaData.scale = scale;
		
		animationQueue.Add( aaData );
		PlayNextAnim();
	}

	protected void PlayNextAnim() {
		// The timer doubles as the busy flag, so while it runs new entries just wait in the list.
		if (!_timer.isPlaying && animationQueue.Count > 0) {
			currentAnimation = animationQueue[0];
			animationQueue.RemoveAt(0);
			
			Play();
			lastAnimation = currentAnimation.name;
		}
	}

	protected void Play() {
		
		var anim = anims.animation[currentAnimation.name];

		anims[currentAnimation.name].speed = currentAnimation.scale;
		
		if (currentAnimation.useCrossFade) {
			anims.CrossFade( currentAnimation.name );
		}
		else {
			anims.Play( currentAnimation.name );
		}

		_timer.onEnded = EndedCurrentAnimation; 
		// The timer lasts the clip length over its speed; for example, a 1.2 s clip at speed 2
		// holds the queue for 0.6 s.
		_timer.Start(TimeSpan.FromSeconds(anim.length / anim.speed));
	}

	protected void EndedCurrentAnimation() {
		// The callback is detached before it runs, so the same entry can never notify twice.
		Action callback = currentAnimation.callback;
		currentAnimation.callback = null;
		currentAnimation = null;

		if (callback != null) {
			callback();
		}

		PlayNextAnim();
	}

	public void ClearQueue() {
		foreach (AnimData aa in animationQueue) {
			aa.callback = null;
		}
		animationQueue.Clear();
		_timer.Stop();
	}

	private void OnDestroy() {
		if (_timer != null) {
			_timer.Stop();
		}
		animationQueue.Clear();
		animationQueue = null;
	}
}
