using UnityEngine;


/// Class that provides the current frame's delta time
/// It works like a proxy to provide a way to keep working even when the Application timescale is set to 0.
/// Do not use Time.deltaTime or Time.realtimeSinceStartup anywhere in a UI component, since it will not work
/// if the player pauses the game using 0 time scale.
/// IMPORTANT: To make sure this class always returns the current frame delta time, it must be updated at
/// least once per frame. It autometically updates whenever some touch happens on the screen, but the best
/// way is to reference the tk2dUIManager anywhere in a script. Do not reference the tk2dUITime, since
/// the tk2dUIManager is the one making sure this class keeps updating (the TUiManager will make sure it
/// will only happen if the user created some elements of tk2dui).
/// Having it updated just once per frame is enough. tk2dUIManager does it on LateUpdate
public static class tk2dUITime
{
	static double lastRealTime;
	/// <summary>
	/// Until Init or Update runs, a nominal 60 fps frame (about 0.0167 s) is reported.
	/// </summary>
	static float _deltaTime = 1/60.0f;
	public static float deltaTime { get { return _deltaTime; } }
	
	/// Initializes the time control. This method is called automatically when the first touch
	/// happens on the screen, but the system will not work if no touch happens at the first time
	/// this class is used (the only touch happens at a later time). In order to make it certain
	/// this method is called as soon as possible, it is called on the
	/// dfTouchManager.OnFirstFingerTouch, which will be the first method called when the first touch
	/// happens.
	public static void Init() {
		lastRealTime = Time.realtimeSinceStartup;
		// The first delta after Init is the engine's maximum step, not a measured one.
		_deltaTime = Time.maximumDeltaTime;
	}
	
	/// Method must be called at least once per frame.
	public static void Update() {
		// Real time is read once, so the paused branch and lastRealTime use the same sample. When
		// paused, the delta is real elapsed time capped at 1/15 s (about 0.067 s), so a long stall
		// counts as one short step.
		float totalTime = Time.realtimeSinceStartup;
		
		// Handling runtime application pause to avoid skipping animations
		if ( Time.timeScale < 0.001f ) {
			// Time Scale eqals to 0
			// Update the deltaTime using other methods, because Time.deltaTime will always return 0.0f when the time scale is 0.0f
			// The max time is used to make sure the mouse over and over out events will never be skipped even if the pause occurs
			// between frames, instead of being stopped at the middle of a frame.
			_deltaTime = Mathf.Min( 1.0f / 15.0f, (float)(totalTime - lastRealTime) );
			
		}
		else {
			// Dividing out the scale recovers unscaled frame time: at timeScale 0.5, a
			// Time.deltaTime of 0.008 gives 0.016.
			_deltaTime = Time.deltaTime / Time.timeScale; // If there's no time scale, nothing changes. When in use, timescale this division will return the value that was initially present on Time.deltaTime.
		}
		
		// Stored on every call, paused or not, so the first paused frame measures from the
		// previous frame rather than from Init.
		lastRealTime = totalTime;
	}
}
