/*
 * Turns EasyTouch gestures into button-level events. Each handler resolves the picked object to a
 * button, preferring a ButtonHitArea's button over a ButtonBase on the object itself. An event is
 * raised only when both a button and a listener exist. The _wasLong flag lets a long tap fire once
 * per touch and makes touch-up report a long-tap end only after a long tap.
 */
using System;
using UnityEngine;
using DorviLor;

namespace RalvoNo {
    
	public class UIInput : IUIInput {
		
		public event Action<IButton, Vector2, Camera>	OnTap;
		public event Action<IButton, Vector2, Camera>	OnDoubleTap;
		public event Action<IButton, Vector2, Camera>	OnLongTap;
		public event Action<IButton, Vector2, Camera>	OnLongTapEnd;
		public event Action<IButton, Vector2, Camera>	OnRollOver;
		public event Action<IButton>					OnTouchStart;
		public event Action<IButton>					OnTouchEnd;
		
		private bool _wasLong;

		public UIInput() {
			AddListeners();
			_wasLong = false;
		}
    	
		private void AddListeners() {
			EasyTouch.On_SimpleTap += Tap;
    		// Double taps are sent to Tap as well, so they raise OnTap.
    		EasyTouch.On_DoubleTap += Tap;
			EasyTouch.On_LongTap   += LongTap;
			// Two handlers share On_TouchUp. LongTapEnd is subscribed first, so it reads _wasLong
			// before TouchEnd clears it.
			EasyTouch.On_TouchUp   += LongTapEnd;
    		EasyTouch.On_Drag      += RollOver;
			EasyTouch.On_TouchStart+= TouchStart;
			EasyTouch.On_TouchUp   += TouchEnd;
		}
		
		private IButton TryGetButton(Gesture source) {
			if(source.pickObject != null) {
				ButtonHitArea b = source.pickObject.GetComponent<ButtonHitArea>();
				return (b != null ?
						b.button :
						source.pickObject.GetComponent<ButtonBase>());
			} else {
				// A touch that picks nothing resolves to null, and no event is raised.
				return null;
			}
		}

		private void Tap(Gesture source) {
			IButton button = TryGetButton(source);
			
			if(button != null && OnTap != null)
				OnTap(button, source.position, EasyTouch.GetCamera());
		}
		
		private void DoubleTap(Gesture source) {
			IButton button = TryGetButton(source);
			
			if(button != null && OnDoubleTap != null)
				OnDoubleTap(button, source.position, EasyTouch.GetCamera());
		}
		
		private void RollOver(Gesture source) {
			IButton button = TryGetButton(source);

			if(button != null && OnRollOver != null)
				OnRollOver(button, source.position, EasyTouch.GetCamera());
		}

		private void LongTapEnd(Gesture source) {
			IButton button = TryGetButton(source);
			
			if(_wasLong && button != null && OnLongTapEnd != null)
				OnLongTapEnd(button, source.position, EasyTouch.GetCamera());
		}
		
		private void LongTap(Gesture source)
		{
			// Later long-tap callbacks in the same touch are ignored until TouchEnd resets the
			// flag.
			if(_wasLong)
				return;
			_wasLong = true;
			IButton button = TryGetButton(source);
			
			if(button != null && OnLongTap != null)
				OnLongTap(button, source.position, EasyTouch.GetCamera());
		}
		
		private void TouchStart(Gesture source) {
			IButton button = TryGetButton(source);
			
			if(button != null && OnTouchStart != null)
				OnTouchStart(button);
		}
		
		private void TouchEnd(Gesture source) {
			_wasLong = false;
			IButton button = TryGetButton(source);
			
			if(button != null && OnTouchEnd != null)
				OnTouchEnd(button);
		}
	}

}
