using UnityEngine;


/// Simple struct containing touch information
public struct tk2dUITouch
{
	public const int MOUSE_POINTER_FINGER_ID = 9999; // Just a value that is not used by Unity when it actually provide touch events.
	
	/// ultra simple constructor
	public tk2dUITouch(TouchPhase _phase, int _fingerId, Vector2 _position, Vector2 _deltaPosition, float _deltaTime) : this() {
		phase = _phase;
		fingerId = _fingerId;
		position = _position;
		deltaPosition = _deltaPosition;
		deltaTime = _deltaTime;
	}
	
	/// <summary>
	/// Both constructors chain to this() because a struct's auto-properties cannot be set until all
	/// of its backing fields are assigned.
	/// </summary>
	public tk2dUITouch(Touch touch) : this() {
		phase = touch.phase;
		fingerId = touch.fingerId;
		position = touch.position;
		deltaPosition = touch.deltaPosition;
		deltaTime = touch.deltaTime;
	}
	
	/// <summary>
	/// Setters are private, so a touch cannot be changed after it is built.
	/// </summary>
	public TouchPhase phase { get; private set; }
	/// <summary>
	/// Finger or Mouse identification number.
	/// When one mouse button is pressed, this value indicates which mouse button is being pressed:
	/// 	0 - left button
	/// 	1 - right button
	/// 	2 - wheel button
	/// 
	/// You sould not use tk2dUITouch.MOUSE_POINTER_FINGER_ID as the finger id value. It is used just as a constant value used
	/// by the tk2dui, but it is not supposed to be used by user's code. Even if you use MOUSE_POINTER_FINGER_ID to keep the same behaviour
	/// as when you are running the application on different platforms, this will cause incompatibility on the future when this library changes somehow
	/// causing difference on how the tk2d handles touches.
	/// </summary>
	public int fingerId { get; private set; }
	public Vector2 position { get; private set; }
	public Vector2 deltaPosition { get; private set; }
	public float deltaTime { get; private set; }
	
	public override string ToString() {
		// Field order is phase, finger id, position, delta position, delta time.
		return phase.ToString() + "," + fingerId + "," + position + "," + deltaPosition + "," + deltaTime;
	}
}
