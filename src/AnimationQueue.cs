/*
 * Plays one BoneAnimation clip and starts a timer set to the clip's length divided by its speed.
 * When the timer ends, it invokes the callback and removes this component. OnDestroy disposes the
 * timer so it cannot fire afterwards.
 */
using System;
using UnityEngine;
using Commons;
using SmoothMoves;

public class AnimationQueue : MonoBehaviour {
	public Action callback; 
	public string animationName; 
	public BoneAnimation boneAnimation;

	protected SimpleTimer _timer;

	public void Play(string animationName, Action callback, TimersManager timersManager) {
		this.callback = callback;
		this.animationName = animationName;

		var anim = boneAnimation.animation[animationName];
		boneAnimation.Play(animationName);


		_timer = timersManager.CreateTimer();
		_timer.onEnded = tweenOnCompleteCallBack;
		_timer.Start(TimeSpan.FromSeconds(anim.length / anim.speed));
	}

	private void tweenOnCompleteCallBack() {
		if (callback != null) {
			callback();
		}

		Destroy(this);
	}

	private void OnDestroy() {
		if (_timer != null) {
			_timer.Dispose();
			_timer = null;
		}
	}
}
