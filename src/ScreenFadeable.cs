/*
 * Wraps a screen's show and hide animations in fades from an optional ScreenTransitionManager,
 * running the base animation as the fade's completion callback. The base animation runs at once
 * when no manager is set or the fade is turned off. Showing dispatches "open", and going on or off
 * tells the tutorial manager about the section.
 */
using System;
using DorviLor;

public abstract class ScreenFadeable<StateData> : ScreenBase<StateData>
{
	public ScreenTransitionManager transitions;
	public bool doIn = true;
	public bool doOut = true;
	
	public enum Fades { In, Out }
	
	protected override void DoInAnimation()
	{
		EventDispatcher.Instance.DispatchEvents("open");
		TryPlayFade(Fades.In, base.DoInAnimation);
	}
	
	protected override void DoOutAnimation()
	{
		TryPlayFade(Fades.Out, base.DoOutAnimation);
	}
	
	protected void TryPlayFade(Fades type, Action onEnded)
	{
		if (transitions == null)
		{
			onEnded();
			return;
		}
		
		switch (type)
		{
			case Fades.In:
				if (doIn)
				{
					transitions.PlayFadeIn(onEnded);
				}
				else
				{
					onEnded();
				}
				break;
				
			case Fades.Out:
				if (doOut)
				{
					transitions.PlayFadeOut(onEnded);
				}
				else
				{
					onEnded();
				}
				break;
		}
	}

	protected override void GoOnState()
	{
		base.GoOnState();
		ModelLocator.instance.tutorialManager.ListenEvent("openSection");
	}

	protected override void GoOffState()
	{
		EventDispatcher.Instance.DispatchEvents("close");
		ModelLocator.instance.tutorialManager.ListenEvent("closeSection");
		base.GoOffState();
	}
}
