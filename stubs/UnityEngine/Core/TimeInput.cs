// Stand-in for the Unity engine's Time, Input and KeyCode (UnityEngine): the clock and the input of the frames that EngineLoop runs.
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine
{
	public sealed class Time
	{
		static readonly Stopwatch s_Clock = Stopwatch.StartNew();

		// Game time: advanced by EngineLoop.Tick by the ticked delta times timeScale.
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		// Kept for the code that reads it; Tick applies the delta it is given.
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
		// Wall-clock seconds since the process started.
		public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }

		internal static void BeginFrame(float delta)
		{
			frameCount++;
			deltaTime = delta * timeScale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			time = deltaTime = 0f;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			maximumDeltaTime = 1f / 3f;
		}
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
	}

	// Input that the player or a test gives: changes made between frames show in the next frame.
	// Press(key) is a tap: down and up in that one frame (the Android back key is Press(KeyCode.Escape)).
	public sealed class Input
	{
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
		static readonly List<KeyValuePair<KeyCode, bool>> s_Queued = new List<KeyValuePair<KeyCode, bool>>();

		public static Vector3 mousePosition { get; set; }

		public static bool GetKey(KeyCode key) { return s_Held.Contains(key) || s_Down.Contains(key) && s_Up.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		public static bool anyKey { get { return s_Held.Count > 0 || s_Down.Count > 0; } }
		public static bool anyKeyDown { get { return s_Down.Count > 0; } }

		public static void SetKey(KeyCode key, bool down) { lock (s_Queued) s_Queued.Add(new KeyValuePair<KeyCode, bool>(key, down)); }
		public static void Press(KeyCode key) { SetKey(key, true); SetKey(key, false); }
		public static void SetMouseButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }

		internal static void BeginFrame()
		{
			lock (s_Queued)
			{
				foreach (var p in s_Queued)
				{
					if (p.Value) { if (s_Held.Add(p.Key)) s_Down.Add(p.Key); }
					else if (s_Held.Remove(p.Key)) s_Up.Add(p.Key);
				}
				s_Queued.Clear();
			}
		}

		internal static void EndFrame() { s_Down.Clear(); s_Up.Clear(); }

		internal static void Reset()
		{
			lock (s_Queued) s_Queued.Clear();
			s_Held.Clear();
			EndFrame();
			mousePosition = new Vector3(0f, 0f, 0f);
		}
	}
}
