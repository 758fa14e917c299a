/*
 * Turns EasyTouch gestures into IUIInput events. The constructor subscribes handlers to
 * EasyTouch's static events. Each handler resolves the picked object to a button and raises its
 * event only when a button was found and the event has listeners. Only one long tap is reported
 * per touch, because the flag set by the first long tap is cleared only on touch up.
 */
using System;

using UnityEngine;

using DorviLor;

public class UIInput : IUIInput
{
	public event Action<DorviLor.IButton, Vector2, Camera> OnTap;
	public event Action<DorviLor.IButton, Vector2, Camera> OnDoubleTap;
	public event Action<DorviLor.IButton, Vector2, Camera> OnLongTap;
	public event Action<DorviLor.IButton, Vector2, Camera> OnLongTapEnd;
	public event Action<DorviLor.IButton, Vector2, Camera> OnRollOver;
	public event Action<DorviLor.IButton> OnTouchStart;
	public event Action<DorviLor.IButton> OnTouchEnd;
	
	/// <summary>
	/// Flag to say that the finger/mouse already done a long tap, so, dont send multiple callbacks
	/// </summary>
	private bool _wasLong;
	
	public UIInput()
	{
		AddListeners();
		
		_wasLong = false;
	}
	
	private void AddListeners()
	{
		EasyTouch.On_SimpleTap += Tap;
		EasyTouch.On_DoubleTap += Tap;
		EasyTouch.On_LongTap += LongTap;
		EasyTouch.On_TouchUp += LongTapEnd;
		EasyTouch.On_Drag += RollOver;
		EasyTouch.On_TouchStart += TouchStart;
		// Added after LongTapEnd on the same touch-up event, so LongTapEnd still sees _wasLong set
		// before TouchEnd clears it.
		EasyTouch.On_TouchUp += TouchEnd;
	}
	
	private DorviLor.IButton TryGetButton(Gesture source)
	{
		if(source.pickObject != null)
		{
			var hitArea = source.pickObject.GetComponent<ButtonHitArea>();
			// A ButtonHitArea stands in for its button. Otherwise the picked object must carry a
			// ButtonBase itself, or null is returned.
			return hitArea != null ? hitArea.button : source.pickObject.GetComponent<ButtonBase>();
		}
		return null;
	}
	
	#region Detectors
	
	private void Tap(Gesture source)
	{
		DorviLor.IButton button = TryGetButton(source);
		if(button != null && OnTap != null)
		{
			OnTap(button, source.position, EasyTouch.GetCamera());
		}
	}
	
	private void DoubleTap(Gesture source)
	{
		DorviLor.IButton button = TryGetButton(source);
		if(button != null && OnDoubleTap != null)
		{
			OnDoubleTap(button, source.position, EasyTouch.GetCamera());
		}
	}
	
	private void RollOver(Gesture source)
	{
		DorviLor.IButton button = TryGetButton(source);
		if(button != null && OnRollOver != null)
		{
			OnRollOver(button, source.position, EasyTouch.GetCamera());
		}
	}
	
	private void LongTapEnd(Gesture source)
	{
		DorviLor.IButton button = TryGetButton(source);
		if(_wasLong && button != null && OnLongTapEnd != null)
		{
			OnLongTapEnd(button, source.position, EasyTouch.GetCamera());
		}
	}
	
	private void LongTap(Gesture source)
	{
		// _wasLong flag is just to dont send multiple callbacks
		if(_wasLong) { return; }
		// The flag is set even when no button is picked, so later long taps in the same touch stay
		// silent.
		_wasLong = true;
		
		DorviLor.IButton button = TryGetButton(source);
		if(button != null && OnLongTap != null)
		{
			OnLongTap(button, source.position, EasyTouch.GetCamera());
		}
	}
	
	private void TouchStart(Gesture source)
	{
		DorviLor.IButton button = TryGetButton(source);
		if(button != null && OnTouchStart != null)
		{
			OnTouchStart(button);
		}
	}
	
	private void TouchEnd(Gesture source)
	{
		// Cleared before the button check, so the next touch can report a long tap even if this
		// one ended off any button.
		_wasLong = false;
		
		DorviLor.IButton button = TryGetButton(source);
		
		if (button != null && OnTouchEnd != null)
		{
			OnTouchEnd(button);
		}
	}
	
	#endregion
}
