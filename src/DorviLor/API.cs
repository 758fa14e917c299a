/*
 * Declares UI contracts: screens switched by section id, buttons that react to touch gestures, and
 * an input source that raises one event per gesture for the button it hit.
 */
using System;
using UnityEngine;

namespace DorviLor {
	public interface IScreen {
		void GoToSection(string id);
		/// <summary>
		/// Overload that also passes an arbitrary payload to the target section.
		/// </summary>
		void GoToSection(string id, System.Object data);
	}

	public enum ButtonStates {NORMAL, PRESSED};
	
	public interface IButton
	{
		void ChangeState(ButtonStates state);
		void Tap(Vector2 position, Camera rayCamera);
		void DoubleTap(Vector2 position, Camera rayCamera);
		void LongTap(Vector2 position, Camera rayCamera);
		void LongTapEnd(Vector2 position, Camera rayCamera);
		void RollOver(Vector2 position, Camera rayCamera);
		bool buttonEnabled {get;set;}
		bool locked {get;set;}
		void Show ();
		void Hide ();
	}
	
	public interface IUIInput
	{
		event Action<IButton, Vector2, Camera> OnTap;
		event Action<IButton, Vector2, Camera> OnDoubleTap;
		event Action<IButton, Vector2, Camera> OnLongTap;
		event Action<IButton, Vector2, Camera> OnLongTapEnd;
		event Action<IButton, Vector2, Camera> OnRollOver;
		/// <summary>
		/// Touch start and end carry only the button, with no position or camera.
		/// </summary>
		event Action<IButton> OnTouchStart;
		event Action<IButton> OnTouchEnd;
	}
}
