/*
 * Plays named fade-in and fade-out clips on the Animation component. When FadeInEnded or
 * FadeOutEnded is called at the clip's end, it waits 0.1 s on a timer and then invokes the
 * callback passed to the play call.
 */
using System;
using UnityEngine;
using Commons;

[RequireComponent(typeof(Animation))]
public class ScreenTransitionManager : MonoBehaviour
{
	public string fadeInName = "screenIn";
	public string fadeOutName = "screenOut";
	public AudioClip SoundIn;
	public AudioClip SoundOut;
	public AnimationClip AnimationIn;
	public AnimationClip AnimationOut;
	public bool strict;
	
	private Action _onEnded;
	private SimpleTimer _timer;
	
	public bool isAnimating { get { return animation.isPlaying; } }
	
	private ModelLocator loc { get { return ModelLocator.instance; } }
	
	private void Awake()
	{
		_timer = ModelLocator.instance.appTimerManager.CreateTimer(CallOnEnded);

		HasAnim(fadeInName);
		HasAnim(fadeOutName);
	}
	
	private void HasAnim(string name)
	{
		// Missing clips are tolerated unless strict is set.
		if (animation[name] == null && strict)
		{
			throw new Exception("No existe una animacion con el nombre \"" + name + "\"!");
		}
	}
	
	public void PlayFadeIn(Action onEnded = null)
	{
		PlayAnimation(fadeInName, onEnded);
		if ( SoundIn != null )
			ModelLocator.instance.audioManager.Play(SoundIn);
	}
	
	public void PlayFadeOut(Action onEnded)
	{
		PlayAnimation(fadeOutName, onEnded);
		if ( SoundOut != null )
			ModelLocator.instance.audioManager.Play(SoundOut);
	}
	
	protected void PlayAnimation(string name, Action onEnded)
	{
		// Stopping first and replacing _onEnded means that a fade started during another
		// transition cancels the previous callback.
		animation.Stop();
		_onEnded = onEnded;
		
		animation.Play(name);
	}
	
	// Called at end of animation
	public void FadeInEnded()
	{
		TryWait();
	}
	
	// Called at end of animation
	public void FadeOutEnded()
	{
		TryWait();
	}
	
	private void TryWait()
	{
		// After OnDestroy has disposed the timer, late animation events start nothing.
		if (!_timer.isDisposed)
			_timer.Start(TimeSpan.FromSeconds(0.1f));
	}
	
	private void CallOnEnded()
	{
		if (_onEnded != null)
			_onEnded();
	}
	
	private void OnDestroy()
	{
		_timer.Dispose();
	}
}
