// Stand-in for the Unity player loop (UnityEngine): the frame loop, the messages sent by reflection and the coroutine scheduler.
//
// EngineLoop is what the player program and the tests drive in place of the Unity player:
//   EngineLoop.Tick(dt)                  one frame: pending Start, Update, coroutines (null, WaitForSeconds, a Coroutine,
//                                        a WWW), LateUpdate, deferred Destroy, WaitForEndOfFrame coroutines, Destroy again.
//                                        Time.time advances by dt * Time.timeScale; Time.frameCount by one.
//   EngineLoop.RunUntil(cond, maxSeconds[, dt])  ticks frames until cond() holds or maxSeconds of real time pass
//                                        (sleeping 1 ms between frames, so real HTTP can answer); returns cond().
//   EngineLoop.RunFrames(n[, dt]), EngineLoop.RunFor(gameSeconds[, dt])
//   EngineLoop.Reset()                   destroys every live object and clears the engine's static state
//                                        (coroutines, time, input, log callback, caches), for a fresh scene.
//   EngineLoop.Quit()                    sends OnApplicationQuit; EngineLoop.Pause(bool) sends OnApplicationPause.
//   EngineLoop.Exceptions                exceptions thrown by game code run from the loop (they are also logged, as in Unity).
//   EngineLoop.QuitRequested, EngineLoop.OpenedUrls   what Application.Quit and Application.OpenURL were asked for.
//   EngineLoop.LogToConsole              whether Debug.Log* also writes to the console (default true).
// Messages are found by name with reflection (private and inherited ones too) and cached per type:
// Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationPause(bool), OnApplicationQuit.
// Reset is never sent.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class EngineLoop
	{
		public const float DefaultDeltaTime = 1f / 30f;
		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static readonly List<string> OpenedUrls = new List<string>();
		public static bool QuitRequested { get; internal set; }
		public static bool LogToConsole = true;

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<Component> s_Components = new List<Component>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
		static bool s_InTick, s_InEndOfFrame;

		// ---- driving ----

		public static void Tick(float deltaSeconds)
		{
			if (s_InTick) throw new InvalidOperationException("EngineLoop.Tick is not re-entrant");
			s_InTick = true;
			try
			{
				Time.BeginFrame(deltaSeconds);
				Input.BeginFrame();
				Component[] frame = s_Components.ToArray();
				foreach (Component c in frame)
					if (!c.started && Runs(c)) { c.started = true; Send(c, "Start"); }
				foreach (Component c in frame) if (c.started && Runs(c)) Send(c, "Update");
				RunCoroutines();
				foreach (Component c in frame) if (c.started && Runs(c)) Send(c, "LateUpdate");
				ProcessDestroys();
				s_InEndOfFrame = true;
				RunCoroutines();
				s_InEndOfFrame = false;
				ProcessDestroys();
				s_Objects.RemoveAll(o => o.destroyed);
				s_Components.RemoveAll(c => c.destroyed);
			}
			finally
			{
				s_InTick = s_InEndOfFrame = false;
				Input.EndFrame();
			}
		}

		public static bool RunUntil(Func<bool> condition, float maxRealSeconds, float deltaSeconds = DefaultDeltaTime)
		{
			var clock = Stopwatch.StartNew();
			while (!condition())
			{
				if (clock.Elapsed.TotalSeconds > maxRealSeconds) return false;
				Tick(deltaSeconds);
				Thread.Sleep(1);
			}
			return true;
		}

		public static void RunFrames(int frames, float deltaSeconds = DefaultDeltaTime)
		{
			for (int i = 0; i < frames; i++) Tick(deltaSeconds);
		}

		public static void RunFor(float gameSeconds, float deltaSeconds = DefaultDeltaTime)
		{
			float end = Time.time + gameSeconds;
			while (Time.time < end) Tick(deltaSeconds);
		}

		public static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.destroyed && go.transform.parent == null) DestroyGameObject(go);
			s_Objects.Clear();
			s_Components.Clear();
			s_Coroutines.Clear();
			s_Destroys.Clear();
			Exceptions.Clear();
			OpenedUrls.Clear();
			QuitRequested = false;
			Time.Reset();
			Input.Reset();
			Application.ResetState();
			Resources.ClearCache();
			PlayerPrefs.Reload();
		}

		public static void Quit()
		{
			foreach (Component c in s_Components.ToArray()) if (Alive(c) && c.awoken) Send(c, "OnApplicationQuit");
		}

		public static void Pause(bool paused)
		{
			foreach (Component c in s_Components.ToArray()) if (Alive(c) && c.awoken) Send(c, "OnApplicationPause", paused);
		}

		// ---- lifecycle ----

		static bool Alive(Component c) { return !c.destroyed && c.m_GameObject.live && c.m_GameObject.activeInHierarchy; }
		static bool Enabled(Component c) { return !(c is Behaviour b) || b.enabled; }
		static bool Runs(Component c) { return c.awoken && Enabled(c) && Alive(c); }

		internal static void MakeLive(GameObject root)
		{
			var tree = Tree(root);
			foreach (GameObject go in tree)
			{
				go.live = true;
				s_Objects.Add(go);
				s_Components.AddRange(go.components);
			}
			foreach (GameObject go in tree) Activate(go);
		}

		internal static void Added(Component c)
		{
			s_Components.Add(c);
			if (c.m_GameObject.activeInHierarchy) Awaken(c);
		}

		static void Activate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (!c.destroyed && go.activeInHierarchy) Awaken(c);
		}

		static void Awaken(Component c)
		{
			if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
			if (!c.enableSent && Enabled(c) && Alive(c)) { c.enableSent = true; Send(c, "OnEnable"); }
		}

		static void Disable(Component c)
		{
			if (c.enableSent) { c.enableSent = false; Send(c, "OnDisable"); }
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.m_GameObject == null || !b.awoken || !Alive(b)) return;
			if (b.enabled) Awaken(b);
			else Disable(b);
		}

		static List<GameObject> Tree(GameObject root)
		{
			var list = new List<GameObject>();
			AddTree(root.transform, list);
			return list;
		}
		static void AddTree(Transform t, List<GameObject> list)
		{
			list.Add(t.gameObject);
			for (int i = 0; i < t.childCount; i++) AddTree(t.GetChild(i), list);
		}

		// Before a change of activation or parent: which objects of the tree were active in the hierarchy.
		internal static List<KeyValuePair<GameObject, bool>> ActiveStates(GameObject root)
		{
			return Tree(root).ConvertAll(go => new KeyValuePair<GameObject, bool>(go, go.activeInHierarchy));
		}

		// After the change: wake or enable what became active, disable what became inactive and stop its coroutines.
		internal static void ApplyActiveStates(List<KeyValuePair<GameObject, bool>> before)
		{
			foreach (var p in before)
			{
				GameObject go = p.Key;
				if (go.destroyed || p.Value == go.activeInHierarchy) continue;
				if (p.Value)
				{
					foreach (Component c in go.components.ToArray()) Disable(c);
					StopCoroutines(co => co.owner.m_GameObject == go);
				}
				else Activate(go);
			}
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void ProcessDestroys()
		{
			for (bool any = true; any;)
			{
				any = false;
				foreach (var p in s_Destroys.ToArray())
				{
					if (p.Value > Time.time) continue;
					s_Destroys.Remove(p);
					any = true;
					if (!Object.IsNull(p.Key)) p.Key.DestroyNow();
				}
			}
		}

		internal static void DestroyGameObject(GameObject root)
		{
			if (root.destroyed) return;
			var tree = Tree(root);
			foreach (GameObject go in tree)
				if (go.live)
					foreach (Component c in go.components.ToArray())
					{
						Disable(c);
						if (c.awoken && !c.destroyed) Send(c, "OnDestroy");
					}
			foreach (GameObject go in tree)
			{
				foreach (Component c in go.components) c.destroyed = true;
				go.destroyed = true;
			}
			StopCoroutines(co => co.owner.destroyed);
			root.transform.SetParentRaw(null);
		}

		internal static void DestroyComponent(Component c)
		{
			if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
			if (c.m_GameObject != null && c.m_GameObject.live)
			{
				Disable(c);
				if (c.awoken) Send(c, "OnDestroy");
			}
			c.destroyed = true;
			if (c.m_GameObject != null) c.m_GameObject.components.Remove(c);
			StopCoroutines(co => co.owner == c);
		}

		// ---- messages ----

		static readonly Dictionary<(Type, string, bool), MethodInfo> s_Methods = new Dictionary<(Type, string, bool), MethodInfo>();

		// The most derived method of that name (any visibility); with several, the one taking an argument or not
		// as asked. Null when there is none.
		internal static MethodInfo FindMethod(Type type, string name, bool withArgument)
		{
			var key = (type, name, withArgument);
			lock (s_Methods)
			{
				if (s_Methods.TryGetValue(key, out var found)) return found;
				for (Type t = type; t != null && found == null && t != typeof(Object); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						int n = m.GetParameters().Length;
						if (m.Name != name || n > 1 || m.IsGenericMethodDefinition) continue;
						if (found == null || (n == 1) == withArgument) found = m;
					}
				return s_Methods[key] = found;
			}
		}

		static bool Send(Component c, string message, object arg = null)
		{
			MethodInfo m = FindMethod(c.GetType(), message, arg != null);
			if (m == null || m.GetParameters().Length != (arg != null ? 1 : 0)) return false;
			Call(c, m, arg);
			return true;
		}

		static void Call(Component c, MethodInfo m, object arg)
		{
			object result;
			try { result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Report(e.InnerException); return; }
			if (result is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine, null);
		}

		internal static void SendMessage(GameObject target, bool broadcast, string methodName, object arg, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject go in broadcast ? Tree(target) : new List<GameObject> { target })
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					MethodInfo m = FindMethod(c.GetType(), methodName, arg != null);
					if (m == null || c.destroyed) continue;
					received = true;
					Call(c, m, m.GetParameters().Length == 1 ? arg : null);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError((broadcast ? "BroadcastMessage " : "SendMessage ") + methodName + " has no receiver!");
		}

		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) { Debug.LogError("StartCoroutine: the routine is null"); return null; }
			if (owner.destroyed || owner.m_GameObject == null || !owner.m_GameObject.live || !owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(owner, routine, methodName);
			s_Coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(Predicate<Coroutine> which)
		{
			foreach (Coroutine co in s_Coroutines) if (!co.finished && which(co)) co.finished = true;
		}

		static void RunCoroutines()
		{
			int n = s_Coroutines.Count;
			for (int i = 0; i < n; i++)
			{
				Coroutine co = s_Coroutines[i];
				if (co.finished) continue;
				if (co.owner.destroyed || !co.owner.m_GameObject.activeInHierarchy) co.finished = true;
				else if (Ready(co)) Step(co);
			}
			s_Coroutines.RemoveAll(co => co.finished);
		}

		static bool Ready(Coroutine co)
		{
			object w = co.wait;
			if (w is WaitForEndOfFrame) return s_InEndOfFrame && Time.frameCount >= co.waitFrame;
			if (s_InEndOfFrame) return false;
			if (w is Coroutine other) return other.finished;
			if (w is WWW www) return www.isDone;
			if (w is AsyncOperation op) return op.isDone;
			if (w is WaitForSeconds) return Time.frameCount > co.waitFrame && Time.time >= co.waitUntil;
			return Time.frameCount > co.waitFrame;
		}

		// Runs the coroutine up to its next yield and records what it waits for.
		static void Step(Coroutine co)
		{
			while (!co.finished)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { co.finished = true; Report(e); return; }
				if (co.finished) return;
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count > 0) continue;
					// As in Unity, a coroutine waiting for this one goes on at once.
					co.finished = true;
					foreach (Coroutine waiting in s_Coroutines.ToArray())
						if (waiting.wait == co && !waiting.finished) Step(waiting);
					return;
				}
				object w = top.Current;
				if (w is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.wait = w;
				// A frame wait ends in a later frame; an end-of-frame wait ends at the end of this frame if it is still running.
				co.waitFrame = w is WaitForEndOfFrame && !(s_InTick && !s_InEndOfFrame) ? Time.frameCount + 1 : Time.frameCount;
				if (w is WaitForSeconds s) co.waitUntil = Time.time + s.seconds;
				return;
			}
		}

		// ---- lookup ----

		internal static IEnumerable<Object> LiveObjects(Type type)
		{
			if (typeof(GameObject).IsAssignableFrom(type))
			{
				foreach (GameObject go in s_Objects.ToArray()) if (!go.destroyed && go.activeInHierarchy) yield return go;
				yield break;
			}
			foreach (Component c in s_Components.ToArray()) if (type.IsInstanceOfType(c) && Alive(c)) yield return c;
		}

		internal static GameObject Find(string path)
		{
			string[] parts = path.Split('/');
			bool rooted = path.StartsWith("/");
			foreach (GameObject go in s_Objects)
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				Transform t = go.transform;
				int i = parts.Length - 1;
				for (; i >= 0 && parts[i].Length > 0; i--, t = t.parent)
					if (t == null || t.name != parts[i]) break;
				if ((i < 0 || parts[i].Length == 0) && (!rooted || t == null)) return go;
			}
			return null;
		}

		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
		static int s_AssemblyCount;

		// A component class by its name or full name, in every loaded assembly (game scripts included).
		internal static Type FindComponentType(string name)
		{
			lock (s_Types)
			{
				Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
				if (assemblies.Length != s_AssemblyCount)
				{
					s_AssemblyCount = assemblies.Length;
					s_Types.Clear();
					foreach (Assembly a in assemblies)
					{
						if (a.IsDynamic || a.FullName.StartsWith("System") || a.FullName.StartsWith("Microsoft")) continue;
						Type[] types;
						try { types = a.GetTypes(); }
						catch (ReflectionTypeLoadException e) { types = e.Types; }
						foreach (Type t in types)
							if (t != null && typeof(Component).IsAssignableFrom(t))
							{
								s_Types[t.FullName] = t;
								s_Types.TryAdd(t.Name, t);
							}
					}
				}
				s_Types.TryGetValue(name, out Type found);
				return found;
			}
		}
	}
}
