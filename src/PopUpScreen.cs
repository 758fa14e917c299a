/*
 * Adds optional sounds to a back-enabled screen's show and hide animations, each played after the
 * base animation starts; a missing clip is skipped.
 */
using UnityEngine;
using DorviLor;

public abstract class PopUpScreen<StateData> : ScreenWithBack<StateData>
{
	public AudioClip soundIn;
	public AudioClip soundOut;
	
	protected override void DoInAnimation()
	{
		base.DoInAnimation();
		if (soundIn != null)
			_audioManager.Play(soundIn);

	}
	
	protected override void DoOutAnimation()
	{
		base.DoOutAnimation();
		if (soundOut != null)
			_audioManager.Play(soundOut);
	}   
}
