// Stand-in for iTween (Hash, MoveTo, MoveBy, ValueTo, Pause, Resume, Stop, EaseType, GetEasing): each tween is a component on its target, run by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart,
		easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo,
		easeOutExpo, easeInOutExpo, easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce,
		easeInOutBounce, easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic, punch
	}

	public delegate float EasingFunction(float start, float end, float value);

	private static readonly List<iTween> _running = new List<iTween>();

	private string type, method;
	private bool isPaused;
	private Hashtable _args;
	private float _time, _delay, _elapsed, _lastEased;
	private bool _started, _isLocal, _done;
	private EasingFunction _ease;
	private Vector3 _from, _to;
	private Vector3[] _path;
	private object _valueFrom, _valueTo;

	/// <summary>Builds the argument table from name, value pairs; names are matched without regard to case.</summary>
	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable(StringComparer.OrdinalIgnoreCase);
		if (args.Length % 2 != 0) Debug.LogError("iTween.Hash: an odd number of arguments");
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "move", "by"); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value", "to"); }

	public static void Pause(GameObject target) { foreach (var t in target.GetComponents<iTween>()) t.isPaused = true; }
	public static void Resume(GameObject target) { foreach (var t in target.GetComponents<iTween>()) t.isPaused = false; }

	/// <summary>Stops every tween in the scene.</summary>
	public static void Stop()
	{
		_running.RemoveAll(t => t == null);
		foreach (var t in _running.ToArray()) t.Dispose();
	}

	public static void Stop(GameObject target)
	{
		foreach (var t in target.GetComponents<iTween>()) t.Dispose();
	}

	private static void Launch(GameObject target, Hashtable args, string type, string method)
	{
		var table = new Hashtable(StringComparer.OrdinalIgnoreCase);
		foreach (DictionaryEntry e in args) table[e.Key] = e.Value;
		// A new move replaces the moves already running on the same object, as in iTween.
		if (type == "move")
			foreach (var old in target.GetComponents<iTween>()) if (old.type == "move") old.Dispose();
		var tween = target.AddComponent<iTween>();
		tween.type = type;
		tween.method = method;
		tween._args = table;
		// Only time, delay, islocal and easetype are read from the table; keys that iTween
		// honours, such as speed, looptype and onstart, are ignored here, so a tween always runs
		// once over time seconds.
		tween._time = table.Contains("time") ? Convert.ToSingle(table["time"]) : 1f;
		tween._delay = table.Contains("delay") ? Convert.ToSingle(table["delay"]) : 0f;
		tween._isLocal = table.Contains("islocal") && (bool)table["islocal"];
		var ease = table["easetype"];
		tween._ease = GetEasing(ease is string ? (EaseType)Enum.Parse(typeof(EaseType), (string)ease, true) : ease != null ? (EaseType)ease : EaseType.easeOutExpo);
		_running.Add(tween);
	}

	private void Update()
	{
		if (_done || isPaused) return;
		if (!_started)
		{
			_delay -= Time.deltaTime;
			if (_delay > 0f) return;
			_started = true;
			TweenStart();
			_elapsed = 0f;
		}
		else _elapsed += Time.deltaTime;
		float percentage = _time <= 0f ? 1f : Mathf.Clamp01(_elapsed / _time);
		Apply(percentage);
		if (percentage >= 1f) Complete();
	}

	private void TweenStart()
	{
		if (type == "value")
		{
			_valueFrom = _args["from"];
			_valueTo = _args["to"];
			return;
		}
		_from = _isLocal ? transform.localPosition : transform.position;
		if (method == "by")
		{
			_to = _args.Contains("amount") ? (Vector3)_args["amount"] : Vector3.zero;
			if (_args.Contains("x")) _to.x = Convert.ToSingle(_args["x"]);
			if (_args.Contains("y")) _to.y = Convert.ToSingle(_args["y"]);
			if (_args.Contains("z")) _to.z = Convert.ToSingle(_args["z"]);
			return;
		}
		if (_args.Contains("path"))
		{
			var given = _args["path"] is Transform[] ts ? Array.ConvertAll(ts, t => t.position) : (Vector3[])_args["path"];
			_path = new Vector3[given.Length + 1];
			_path[0] = _from;
			given.CopyTo(_path, 1);
			return;
		}
		_to = _from;
		object position = _args["position"];
		if (position is Transform) _to = ((Transform)position).position;
		else if (position is Vector3) _to = (Vector3)position;
		if (_args.Contains("x")) _to.x = Convert.ToSingle(_args["x"]);
		if (_args.Contains("y")) _to.y = Convert.ToSingle(_args["y"]);
		if (_args.Contains("z")) _to.z = Convert.ToSingle(_args["z"]);
	}

	private void Apply(float percentage)
	{
		float eased = _ease(0f, 1f, percentage);
		if (type == "value")
		{
			object value = Interpolate(_valueFrom, _valueTo, percentage);
			if (value != null) CallBack("onupdate", value);
			return;
		}
		// Adds the amount along world axes and reads no space argument, whereas iTween's MoveBy
		// moves in the object's own space by default.
		if (method == "by")
		{
			// Moves by the part of the amount covered since the last frame, so a moving parent still carries it.
			transform.position += _to * (eased - _lastEased);
			_lastEased = eased;
		}
		else
		{
			Vector3 p;
			if (_path != null)
			{
				// Each point is joined to the next by a straight section, with an equal share of
				// the eased time for each, whereas iTween runs a curved spline through the points.
				int sections = _path.Length - 1;
				float along = Mathf.Clamp(eased, 0f, 1f) * sections;
				int i = Mathf.Min((int)along, sections - 1);
				p = sections > 0 ? _path[i] + (_path[i + 1] - _path[i]) * (along - i) : _path[0];
			}
			else p = _from + (_to - _from) * eased;
			if (_isLocal) transform.localPosition = p; else transform.position = p;
		}
		CallBack("onupdate", null);
	}

	private object Interpolate(object from, object to, float percentage)
	{
		if (from is Color && to is Color)
		{
			Color a = (Color)from, b = (Color)to;
			return new Color(_ease(a.r, b.r, percentage), _ease(a.g, b.g, percentage), _ease(a.b, b.b, percentage), _ease(a.a, b.a, percentage));
		}
		if (from is Vector3 && to is Vector3)
		{
			Vector3 a = (Vector3)from, b = (Vector3)to;
			return new Vector3(_ease(a.x, b.x, percentage), _ease(a.y, b.y, percentage), _ease(a.z, b.z, percentage));
		}
		if (from is Vector2 && to is Vector2)
		{
			Vector2 a = (Vector2)from, b = (Vector2)to;
			return new Vector2(_ease(a.x, b.x, percentage), _ease(a.y, b.y, percentage));
		}
		// Rect values, which iTween's ValueTo accepts, are not IConvertible, so they fall through
		// to the error below.
		if (from is IConvertible && to is IConvertible)
		{
			float v = _ease(Convert.ToSingle(from), Convert.ToSingle(to), percentage);
			return from is float ? (object)v : Convert.ChangeType(Math.Round(v), from.GetType());
		}
		Debug.LogError("iTween.ValueTo: 'from' and 'to' must be float, byte, Vector2, Vector3 or Color");
		return null;
	}

	private void Complete()
	{
		CallBack("oncomplete", null);
		Dispose();
	}

	/// <summary>Calls the method named by args[key] on its target object (args[key + "target"], or the tweened object).</summary>
	private void CallBack(string key, object value)
	{
		string name = _args[key] as string;
		if (string.IsNullOrEmpty(name)) return;
		GameObject target = _args[key + "target"] as GameObject ?? gameObject;
		object param = _args.Contains(key + "params") ? _args[key + "params"] : value;
		if (target != null) target.SendMessage(name, param, SendMessageOptions.DontRequireReceiver);
	}

	private void Dispose()
	{
		_done = true;
		_running.Remove(this);
		Destroy(this);
	}

	private void OnDestroy()
	{
		_running.Remove(this);
	}

	public static EasingFunction GetEasing(EaseType easeType)
	{
		switch (easeType)
		{
			case EaseType.easeInQuad: return (s, e, v) => (e - s) * v * v + s;
			case EaseType.easeOutQuad: return (s, e, v) => -(e - s) * v * (v - 2) + s;
			case EaseType.easeInOutQuad: return (s, e, v) => InOut(s, e, v, x => x * x);
			case EaseType.easeInCubic: return (s, e, v) => (e - s) * v * v * v + s;
			case EaseType.easeOutCubic: return (s, e, v) => { v--; return (e - s) * (v * v * v + 1) + s; };
			case EaseType.easeInOutCubic: return (s, e, v) => InOut(s, e, v, x => x * x * x);
			case EaseType.easeInQuart: return (s, e, v) => (e - s) * v * v * v * v + s;
			case EaseType.easeOutQuart: return (s, e, v) => { v--; return -(e - s) * (v * v * v * v - 1) + s; };
			case EaseType.easeInOutQuart: return (s, e, v) => InOut(s, e, v, x => x * x * x * x);
			case EaseType.easeInQuint: return (s, e, v) => (e - s) * v * v * v * v * v + s;
			case EaseType.easeOutQuint: return (s, e, v) => { v--; return (e - s) * (v * v * v * v * v + 1) + s; };
			case EaseType.easeInOutQuint: return (s, e, v) => InOut(s, e, v, x => x * x * x * x * x);
			case EaseType.easeInSine: return (s, e, v) => -(e - s) * Mathf.Cos(v * Mathf.PI / 2) + (e - s) + s;
			case EaseType.easeOutSine: return (s, e, v) => (e - s) * Mathf.Sin(v * Mathf.PI / 2) + s;
			case EaseType.easeInOutSine: return (s, e, v) => -(e - s) / 2 * (Mathf.Cos(Mathf.PI * v) - 1) + s;
			case EaseType.easeInExpo: return (s, e, v) => (e - s) * Mathf.Pow(2, 10 * (v - 1)) + s;
			case EaseType.easeOutExpo: return (s, e, v) => (e - s) * (-Mathf.Pow(2, -10 * v) + 1) + s;
			case EaseType.easeInOutExpo: return (s, e, v) => InOut(s, e, v, x => Mathf.Pow(2, 10 * (x - 1)));
			case EaseType.easeInCirc: return (s, e, v) => -(e - s) * (Mathf.Sqrt(1 - v * v) - 1) + s;
			case EaseType.easeOutCirc: return (s, e, v) => { v--; return (e - s) * Mathf.Sqrt(1 - v * v) + s; };
			case EaseType.easeInOutCirc: return (s, e, v) => InOut(s, e, v, x => 1 - Mathf.Sqrt(1 - x * x));
			case EaseType.spring: return (s, e, v) =>
			{
				v = Mathf.Clamp01(v);
				v = (Mathf.Sin(v * Mathf.PI * (0.2f + 2.5f * v * v * v)) * Mathf.Pow(1f - v, 2.2f) + v) * (1f + (1.2f * (1f - v)));
				return s + (e - s) * v;
			};
			case EaseType.easeInBounce: return (s, e, v) => (e - s) - Bounce(1 - v) * (e - s) + s;
			case EaseType.easeOutBounce: return (s, e, v) => Bounce(v) * (e - s) + s;
			case EaseType.easeInOutBounce: return (s, e, v) => v < 0.5f ? (1 - Bounce(1 - v * 2)) * (e - s) * 0.5f + s : Bounce(v * 2 - 1) * (e - s) * 0.5f + (e - s) * 0.5f + s;
			case EaseType.easeInBack: return (s, e, v) => (e - s) * v * v * (2.70158f * v - 1.70158f) + s;
			case EaseType.easeOutBack: return (s, e, v) => { v--; return (e - s) * (v * v * (2.70158f * v + 1.70158f) + 1) + s; };
			case EaseType.easeInOutBack: return (s, e, v) => InOut(s, e, v, x => x * x * (3.5949095f * x - 2.5949095f));
			case EaseType.easeInElastic: return (s, e, v) => v <= 0 || v >= 1 ? Mathf.Lerp(s, e, v) : -(e - s) * Mathf.Pow(2, 10 * (v - 1)) * Mathf.Sin(((v - 1) - 0.075f) * (2 * Mathf.PI) / 0.3f) + s;
			case EaseType.easeOutElastic: return (s, e, v) => v <= 0 || v >= 1 ? Mathf.Lerp(s, e, v) : (e - s) * Mathf.Pow(2, -10 * v) * Mathf.Sin((v - 0.075f) * (2 * Mathf.PI) / 0.3f) + (e - s) + s;
			case EaseType.easeInOutElastic: return (s, e, v) => InOut(s, e, v, x => x <= 0 || x >= 1 ? x : -Mathf.Pow(2, 10 * (x - 1)) * Mathf.Sin(((x - 1) - 0.1125f) * (2 * Mathf.PI) / 0.45f));
			case EaseType.punch: return (s, e, v) => v <= 0 || v >= 1 ? s : s + (e - s) * Mathf.Pow(2, -10 * v) * Mathf.Sin((v * 1 - 0.075f) * (2 * Mathf.PI) / 0.3f);
			default: return (s, e, v) => Mathf.Lerp(s, e, v);
		}
	}

	/// <summary>Runs an ease-in curve on the first half and its mirror on the second.</summary>
	private static float InOut(float s, float e, float v, Func<float, float> easeIn)
	{
		float f = v < 0.5f ? easeIn(v * 2) / 2 : 1 - easeIn((1 - v) * 2) / 2;
		return s + (e - s) * f;
	}

	private static float Bounce(float v)
	{
		if (v < 1 / 2.75f) return 7.5625f * v * v;
		if (v < 2 / 2.75f) { v -= 1.5f / 2.75f; return 7.5625f * v * v + .75f; }
		if (v < 2.5f / 2.75f) { v -= 2.25f / 2.75f; return 7.5625f * v * v + .9375f; }
		v -= 2.625f / 2.75f;
		return 7.5625f * v * v + .984375f;
	}
}
