// Stand-in for EasyTouch (EasyTouch, its On_* events, Gesture): the player and tests deliver touches through Tap, DoubleTap, LongTap, LongTapDrag, Swipe and TapObject; the object under the finger is picked through the camera and the colliders.
using UnityEngine;

public class Gesture
{
	public int touchCount = 1;
	public Vector2 startPosition;
	public Vector2 position;
	public Vector2 deltaPosition;
	public EasyTouch.SwipeType swipe;
	public GameObject pickObject;

	/// <summary>The touch position as a world point at distance z from the camera (the name's spelling is EasyTouch's).</summary>
	public Vector3 GetTouchToWordlPoint(float z)
	{
		Camera cam = EasyTouch.GetCamera();
		return cam != null ? cam.ScreenToWorldPoint(new Vector3(position.x, position.y, z)) : new Vector3(position.x, position.y, z);
	}
}

/// <summary>
/// Input API (for the player and tests), each call raising the events in the order a finger makes them:
/// Tap(pos): TouchStart, SimpleTap, TouchUp. DoubleTap(pos): TouchStart, TouchUp, TouchStart, DoubleTap, TouchUp.
/// LongTap(pos): TouchStart, LongTap, TouchUp. Swipe(from, to, steps): TouchStart, DragStart, Drag per step, DragEnd, TouchUp.
/// LongTapDrag(from, to, steps): TouchStart, LongTap, then as Swipe from DragStart on.
/// TapObject(go): Tap at the screen point of go's collider centre. Positions are screen pixels; each gesture's
/// pickObject is the nearest collider's object under the finger, found by Physics.Raycast through GetCamera().
/// </summary>
public class EasyTouch : MonoBehaviour
{
	public enum SwipeType { None, Left, Right, Up, Down, Other }

	public delegate void GestureHandler(Gesture gesture);

	public static event GestureHandler On_TouchStart;
	public static event GestureHandler On_TouchUp;
	public static event GestureHandler On_SimpleTap;
	public static event GestureHandler On_DoubleTap;
	public static event GestureHandler On_LongTap;
	public static event GestureHandler On_DragStart;
	public static event GestureHandler On_Drag;
	public static event GestureHandler On_DragEnd;

	/// <summary>Test-only: removes every handler of the On_* events (they are static, so they outlive a test's scene).</summary>
	public static void ResetForTest()
	{
		On_TouchStart = On_TouchUp = On_SimpleTap = On_DoubleTap = On_LongTap = On_DragStart = On_Drag = On_DragEnd = null;
	}

	/// <summary>The camera touches are picked through: the main camera.</summary>
	public static Camera GetCamera() { return Camera.main; }

	/// <summary>The object under a screen point, or null.</summary>
	public static GameObject Pick(Vector2 screenPosition)
	{
		Camera cam = GetCamera();
		RaycastHit hit;
		if (cam != null && Physics.Raycast(cam.ScreenPointToRay(screenPosition), out hit)) return hit.collider.gameObject;
		return null;
	}

	public static void Tap(Vector2 position)
	{
		Raise(On_TouchStart, position, position);
		Raise(On_SimpleTap, position, position);
		Raise(On_TouchUp, position, position);
	}

	public static void DoubleTap(Vector2 position)
	{
		Raise(On_TouchStart, position, position);
		Raise(On_TouchUp, position, position);
		Raise(On_TouchStart, position, position);
		Raise(On_DoubleTap, position, position);
		Raise(On_TouchUp, position, position);
	}

	public static void LongTap(Vector2 position)
	{
		Raise(On_TouchStart, position, position);
		Raise(On_LongTap, position, position);
		Raise(On_TouchUp, position, position);
	}

	/// <summary>A long press at one screen point, then a drag to another in equal steps (at least one) and the release there.</summary>
	public static void LongTapDrag(Vector2 from, Vector2 to, int steps = 5) { Swipe(from, to, steps, true); }

	/// <summary>A drag from one screen point to another in equal steps (at least one), after a long press if asked.</summary>
	public static void Swipe(Vector2 from, Vector2 to, int steps = 5, bool longPress = false)
	{
		if (steps < 1) steps = 1;
		Vector2 step = (to - from) / steps, last = from;
		Raise(On_TouchStart, from, from);
		if (longPress) Raise(On_LongTap, from, from);
		for (int i = 1; i <= steps; i++)
		{
			Vector2 p = i == steps ? to : from + step * i;
			if (i == 1) Raise(On_DragStart, from, p, p - last);
			Raise(On_Drag, from, p, p - last);
			last = p;
		}
		Raise(On_DragEnd, from, to, step);
		Raise(On_TouchUp, from, to);
	}

	/// <summary>Taps the screen point of the object's collider centre; returns what was picked there (which may be an object in front).</summary>
	public static GameObject TapObject(GameObject target)
	{
		Camera cam = GetCamera();
		Collider col = target.collider;
		Vector3 centre = col != null ? col.bounds.center : target.transform.position;
		Vector2 screen = cam != null ? cam.WorldToScreenPoint(centre) : centre;
		GameObject picked = Pick(screen);
		Tap(screen);
		return picked;
	}

	private static SwipeType GetSwipe(Vector2 vector)
	{
		if (vector.sqrMagnitude == 0f) return SwipeType.None;
		if (Mathf.Abs(vector.x) > Mathf.Abs(vector.y)) return vector.x > 0 ? SwipeType.Right : SwipeType.Left;
		if (Mathf.Abs(vector.y) > Mathf.Abs(vector.x)) return vector.y > 0 ? SwipeType.Up : SwipeType.Down;
		return SwipeType.Other;
	}

	private static void Raise(GestureHandler handler, Vector2 start, Vector2 position, Vector2 delta = default(Vector2))
	{
		if (handler == null) return;
		var gesture = new Gesture {
			startPosition = start, position = position, deltaPosition = delta, swipe = GetSwipe(position - start), pickObject = Pick(position)
		};
		handler(gesture);
	}
}
