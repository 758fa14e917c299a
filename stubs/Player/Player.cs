// Stand-in for the Unity player: reports the device's platform, makes the scene objects that EntryPoint's fields point at, activates EntryPoint, runs the frame loop and delivers the device's input from typed lines.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Commons;
using DorviLor;
using RalvoNo;
using UnityEngine;

/// <summary>
/// Commands, one a line: "touch NAME" (a tap on the active object of that name or path, through EasyTouch as
/// the game listens to it), "hold NAME ONTO" (a long press on NAME, dragged onto ONTO and released), "back" (the back key, Escape, for one frame), "wait SECONDS" (frames of 1/30 s,
/// each one given its time on the wall clock, so HTTP replies arrive as on a device), "screen" (the active
/// objects that show something, with their texts), "pause" and "resume" (the app leaves and comes back to the
/// front: OnApplicationPause), "send OBJECT METHOD [TEXT]" (a device plug-in calls the game back, as Android's
/// UnitySendMessage does), "page MESSAGE" (the web view's page calls the game, as its close link posts
/// "closeBrowser"), "quit" (OnApplicationQuit). The end of the input quits.
/// </summary>
public static class Player
{
	const float Frame = EngineLoop.DefaultDeltaTime;

	/// <summary>The platform that the game's native plug-ins (src/NativeImpl) are written for.</summary>
	public const RuntimePlatform Platform = RuntimePlatform.Android;

	static readonly Stopwatch s_Clock = new Stopwatch();
	static double s_GameSeconds;

	public static int Main(string[] args)
	{
		var lines = new BlockingCollection<string>();
		var reader = new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true };
		BuildScene();
		reader.Start();
		while (true)
		{
			string line;
			if (EngineLoop.QuitRequested || lines.IsCompleted) break;
			if (!lines.TryTake(out line)) RunFrame();
			else if (!RunCommand(line)) return 0;
		}
		Quit();
		return 0;
	}

	/// <summary>A fresh scene as Unity loads it: the objects EntryPoint points at, then EntryPoint, whose Awake starts the game.</summary>
	public static EntryPoint BuildScene()
	{
		EngineLoop.Reset();
		Application.platform = Platform;
		Console.WriteLine("[Player] platform " + Application.platform);

		var camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0f, 0f, -5000f);
		camera.AddComponent<tk2dCamera>();
		new GameObject("EasyTouch").AddComponent<EasyTouch>();
		new GameObject("DefaultButtonConfig").AddComponent<DefaultButtonConfig>();
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/GlobalPrefabRegistry")).name = "GlobalPrefabRegistry";

		var timers = new GameObject("TimersManager").AddComponent<TimersManager>();
		var navigatorTimer = new GameObject("NavigatorTimer").AddComponent<TimersManager>();
		var audio = Channels<AudioManager>("AudioManager", 4);
		var music = Channels<MusicPlayer>("MusicPlayer", 2);
		music.timersManager = timers;

		var background = new GameObject("AppBackground");
		background.transform.position = new Vector3(0f, 0f, 50f);
		background.AddComponent<tk2dSlicedSprite>();

		var splash = new GameObject("NewSplashScreen").AddComponent<NewSplashScreen>();
		var back = Child(splash.gameObject, "back");
		ComponentHolder.CreateComponentAt<LabelComponent>(Child(back, "loadingLabel"));
		Child(back, "blackBar").AddComponent<tk2dSlicedSprite>();

		var go = new GameObject("EntryPoint");
		go.SetActive(false);
		var entry = go.AddComponent<EntryPoint>();
		entry.audioManager = audio;
		entry.musicPlayer = music;
		entry.appBackground = background;
		entry.timersManager = timers;
		entry.navigatorTimer = navigatorTimer;
		entry.NewSplashScreen = splash;
		s_Clock.Restart();
		s_GameSeconds = 0;
		go.SetActive(true);
		return entry;
	}

	static T Channels<T>(string name, int channels) where T : Component
	{
		var go = new GameObject(name);
		for (int i = 0; i < channels; i++) go.AddComponent<AudioSource>();
		return go.AddComponent<T>();
	}

	static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>Runs one command line; false after "quit".</summary>
	public static bool RunCommand(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		string argument = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0].ToLowerInvariant())
		{
			case "touch": Console.WriteLine("[Player] touch " + argument + ": " + Touch(argument)); break;
			case "hold": Console.WriteLine("[Player] hold " + argument + ": " + Hold(argument)); break;
			case "back": Back(); break;
			case "pause": EngineLoop.Pause(true); break;
			case "resume": EngineLoop.Pause(false); break;
			case "send": Send(argument); break;
			case "page": Console.WriteLine("[Player] page " + argument + ": " + Page(argument)); break;
			case "wait":
				float seconds;
				if (float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) Wait(seconds);
				else Console.WriteLine("[Player] wait SECONDS");
				break;
			case "screen": Console.Write(ScreenText()); break;
			case "quit": Quit(); return false;
			default: Console.WriteLine("[Player] unknown command: " + line + " (touch NAME, hold NAME ONTO, back, wait SECONDS, screen, pause, resume, send OBJECT METHOD [TEXT], page MESSAGE, quit)"); break;
		}
		return true;
	}

	static bool s_DataParsed;

	/// <summary>One frame of 1/30 s, started no sooner than its time on the wall clock.</summary>
	public static void RunFrame()
	{
		double wait = s_GameSeconds - s_Clock.Elapsed.TotalSeconds;
		if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
		EngineLoop.Tick(Frame);
		s_GameSeconds += Frame;
		if (!s_DataParsed && ModelLocator.instance.InitService.dataVerWasParsed)
		{
			s_DataParsed = true;
			Console.WriteLine("[Player] game data parsed: " + ModelLocator.instance.Cards.GetAll().Count + " cards, " + ModelLocator.instance.Locations.GetAll().Count + " locations");
		}
	}

	public static void Wait(float seconds)
	{
		for (int i = (int)Math.Round(seconds / Frame); i > 0 && !EngineLoop.QuitRequested; i--) RunFrame();
	}

	/// <summary>A plug-in's call back to the game: the method of the active object of that name, with the text.</summary>
	public static void Send(string argument)
	{
		string[] words = argument.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		GameObject target = words.Length < 2 ? null : GameObject.Find(words[0]);
		if (target == null) Console.WriteLine("[Player] send: no active object " + (words.Length > 0 ? words[0] : "") + " (send OBJECT METHOD [TEXT])");
		else target.SendMessage(words[1], words.Length > 2 ? words[2] : "");
		RunFrame();
	}

	/// <summary>The shown web view's page posts its message to the game (WebMediator's queue), as a tap on its link does.</summary>
	public static string Page(string message)
	{
		if (!WebMediator.IsVisible()) return "no page shown";
		WebMediator.PostMessage(message);
		RunFrame();
		return "posted";
	}

	/// <summary>The back key (Escape) down and up in the next frame.</summary>
	public static void Back()
	{
		Input.Press(KeyCode.Escape);
		RunFrame();
	}

	/// <summary>
	/// Taps the newest active object whose name, or path ending, is the one given; "NAME@TEXT" takes only the
	/// ones inside the nearest group that shows TEXT (a tile's button by the tile's label). An object with no
	/// collider is tapped at its first child that has one, where the finger would hit it. Says what the tap picked.
	/// </summary>
	public static string Touch(string nameOrPath)
	{
		int at = nameOrPath.IndexOf('@');
		string text = at < 0 ? null : nameOrPath.Substring(at + 1);
		if (at >= 0) nameOrPath = nameOrPath.Substring(0, at);
		GameObject hit = Pressed(nameOrPath, text);
		if (hit == null) return "no active object " + nameOrPath;
		GameObject picked = null;
		// As on a device, what the game's touch handlers throw is logged and the player goes on.
		try { picked = EasyTouch.TapObject(hit); }
		catch (Exception e) { Debug.LogException(e); return "the game failed on the tap"; }
		return picked == null ? "nothing under the finger" : "picked " + PathOf(picked).Substring(1);
	}

	// The newest active object whose name, or path ending, is the one given (inside the nearest group that shows
	// the text, where one is given), or its first child with a collider, where the finger would hit it; null if none.
	static GameObject Pressed(string nameOrPath, string text)
	{
		GameObject target = null;
		foreach (GameObject go in ActiveObjects())
			if (PathOf(go).EndsWith("/" + nameOrPath.TrimStart('/')) && (text == null || Shows(go.transform, text))) target = go;
		if (target == null || target.collider != null) return target;
		return FirstWithCollider(target.transform) ?? target;
	}

	// Whether the nearest object at or above t that holds shown texts shows this one.
	static bool Shows(Transform t, string text)
	{
		for (; t != null; t = t.parent)
		{
			tk2dTextMesh[] meshes = t.GetComponentsInChildren<tk2dTextMesh>();
			if (meshes.Length > 0) return meshes.Any(m => m.FormattedText == text);
		}
		return false;
	}

	/// <summary>
	/// A long press on the first object, dragged onto the second and released there (as a special move is
	/// aimed); each found as by touch. Says what was under the finger at the release.
	/// </summary>
	public static string Hold(string names)
	{
		string[] two = names.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (two.Length < 2) return "hold NAME ONTO";
		var points = new Vector2[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject hit = Pressed(two[i], null);
			if (hit == null) return "no active object " + two[i];
			points[i] = Camera.main.WorldToScreenPoint(hit.collider != null ? hit.collider.bounds.center : hit.transform.position);
		}
		try { EasyTouch.LongTapDrag(points[0], points[1]); }
		catch (Exception e) { Debug.LogException(e); return "the game failed on the touch"; }
		GameObject released = EasyTouch.Pick(points[1]);
		return released == null ? "released over nothing" : "released over " + PathOf(released).Substring(1);
	}

	static GameObject FirstWithCollider(Transform t)
	{
		for (int i = 0; i < t.childCount; i++)
		{
			Transform c = t.GetChild(i);
			if (!c.gameObject.activeInHierarchy) continue;
			if (c.gameObject.collider != null) return c.gameObject;
			GameObject found = FirstWithCollider(c);
			if (found != null) return found;
		}
		return null;
	}

	/// <summary>The game ends: OnApplicationQuit to every object.</summary>
	public static void Quit()
	{
		EngineLoop.Quit();
		Console.WriteLine("[Player] quit");
	}

	/// <summary>
	/// What a headless renderer shows: the active objects that draw (a renderer), can be touched (a collider)
	/// or hold text, with the objects above them, front screens first; texts in quotes, touchable ones marked.
	/// The web view, while shown, is in front of them all, with its page's address.
	/// </summary>
	public static string ScreenText()
	{
		var sb = new StringBuilder("[Player] screen\n");
		if (WebMediator.IsVisible()) sb.Append("  WebView \"" + WebMediator.Url + "\"\n");
		foreach (GameObject root in ActiveObjects().Where(go => go.transform.parent == null).OrderBy(go => go.transform.position.z))
			Describe(root.transform, 1, sb);
		return sb.ToString();
	}

	// Appends the object's line and its shown children's; an object that shows nothing itself and has one
	// shown child shares that child's line ("a/b/c").
	static bool Describe(Transform t, int depth, StringBuilder sb)
	{
		var mesh = t.GetComponent<tk2dTextMesh>();
		Collider collider = t.gameObject.collider;
		string own = (mesh != null && mesh.FormattedText.Length > 0 ? " \"" + mesh.FormattedText.Replace("\n", "\\n") + "\"" : "")
			+ (collider != null && collider.enabled ? " [touch]" : "");
		var children = new StringBuilder();
		int shown = 0;
		for (int i = 0; i < t.childCount; i++)
			if (t.GetChild(i).gameObject.activeSelf && Describe(t.GetChild(i), depth + 1, children)) shown++;
		bool draws = t.gameObject.renderer != null || collider != null;
		string indent = new string(' ', depth * 2);
		if (!draws && shown == 1)
		{
			string[] lines = children.ToString().TrimEnd('\n').Split('\n');
			sb.Append(indent + t.name + "/" + lines[0].TrimStart(' ') + "\n");
			for (int i = 1; i < lines.Length; i++) sb.Append(lines[i].Substring(2) + "\n");
		}
		else if (draws || shown > 0)
			sb.Append(indent + t.name + own + "\n").Append(children);
		return draws || shown > 0;
	}

	static IEnumerable<GameObject> ActiveObjects()
	{
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(GameObject))) yield return (GameObject)o;
	}

	static string PathOf(GameObject go)
	{
		string path = "";
		for (Transform t = go.transform; t != null; t = t.parent) path = "/" + t.name + path;
		return path;
	}
}
