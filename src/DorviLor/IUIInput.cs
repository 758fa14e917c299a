/*
 * Input source contract: each event passes the touched button, and the positional events also give
 * the pointer position and the camera in use.
 */
using System;

using UnityEngine;

namespace DorviLor
{
	public interface IUIInput
	{
		event Action<DorviLor.IButton, Vector2, Camera> OnTap;
		event Action<DorviLor.IButton, Vector2, Camera> OnDoubleTap;
		event Action<DorviLor.IButton, Vector2, Camera> OnLongTap;
		event Action<DorviLor.IButton, Vector2, Camera> OnLongTapEnd;
		event Action<DorviLor.IButton, Vector2, Camera> OnRollOver;
		event Action<DorviLor.IButton> OnTouchStart;
		event Action<DorviLor.IButton> OnTouchEnd;
	}
}
