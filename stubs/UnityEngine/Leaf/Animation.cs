// Stand-in for the Unity engine's legacy animation (UnityEngine): Animation, AnimationState, AnimationClip, AnimationEvent. Nothing moves; states run on the frame clock (Time.time), and a clip's events are sent to its object as a state passes them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	// A call that a clip makes at a time: SendMessage(functionName) to the animated object, with the object or
	// string parameter when one is set.
	[Serializable]
	public class AnimationEvent
	{
		public float time { get; set; }
		public string functionName { get; set; }
		public string stringParameter { get; set; }
		public float floatParameter { get; set; }
		public int intParameter { get; set; }
		public Object objectReferenceParameter { get; set; }
	}

	public class AnimationClip : Object
	{
		AnimationEvent[] m_Events = new AnimationEvent[0];
		public AnimationClip() { }
		// Seconds; a clip with no length plays for 0 seconds.
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
		// Kept in time order.
		public AnimationEvent[] events
		{
			get { return (AnimationEvent[])m_Events.Clone(); }
			set { m_Events = value == null ? new AnimationEvent[0] : (AnimationEvent[])value.Clone(); Array.Sort(m_Events, (a, b) => a.time.CompareTo(b.time)); }
		}
		public void AddEvent(AnimationEvent evt) { var all = new List<AnimationEvent>(m_Events) { evt }; events = all.ToArray(); }
		internal AnimationEvent[] sortedEvents { get { return m_Events; } }
	}

	public class AnimationState
	{
		float m_Time, m_Stamp, m_Speed = 1f;
		bool m_Enabled;
		// The events passed since the owner last sent them; m_EventsFrom is the clip time they were collected up to.
		internal readonly List<AnimationEvent> pendingEvents = new List<AnimationEvent>();
		float m_EventsFrom = -1f;

		internal AnimationState(AnimationClip clip, string name, WrapMode wrapMode)
		{
			this.clip = clip; this.name = name; this.wrapMode = wrapMode; weight = 1f;
		}

		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		public WrapMode wrapMode { get; set; }
		public float weight { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float speed { get { Sync(); return m_Speed; } set { Sync(); m_Speed = value; } }
		public bool enabled { get { Sync(); return m_Enabled; } set { Sync(); m_Enabled = value; } }
		public float time { get { Sync(); return m_Time; } set { Sync(); m_Time = value; } }
		public float normalizedTime { get { float l = length; return l > 0f ? time / l : 0f; } set { time = value * length; } }

		// Advances an enabled state to the current frame time; a clip that plays once stops and rewinds at its end.
		internal void Sync()
		{
			float now = Time.time;
			if (m_Enabled && now > m_Stamp) m_Time += (now - m_Stamp) * m_Speed;
			m_Stamp = now;
			if (!m_Enabled) return;
			float l = length;
			bool repeats = wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever;
			CollectEvents(l, wrapMode == WrapMode.Loop);
			if (l <= 0f || (!repeats && (m_Speed >= 0f ? m_Time >= l : m_Time <= 0f)))
			{
				m_Enabled = false;
				m_Time = 0f;
			}
		}

		// Forward play only: the events whose times lie in (m_EventsFrom, m_Time], a looping clip's once per lap.
		void CollectEvents(float l, bool loops)
		{
			AnimationEvent[] events = clip != null ? clip.sortedEvents : null;
			if (events == null || events.Length == 0 || m_Speed <= 0f || m_Time <= m_EventsFrom) return;
			float end = loops || l <= 0f ? m_Time : Mathf.Min(m_Time, l);
			for (float lap = 0f; m_EventsFrom < end && lap <= end; lap += l)
			{
				foreach (AnimationEvent e in events)
					if (lap + e.time > m_EventsFrom && lap + e.time <= end) pendingEvents.Add(e);
				if (!loops || l <= 0f) break;
			}
			m_EventsFrom = end;
		}

		internal void Start(bool rewind)
		{
			Sync();
			if (!m_Enabled || rewind) { m_Time = m_Speed >= 0f ? 0f : length; m_EventsFrom = -1f; }
			m_Enabled = true;
			Sync();
		}
		internal void Halt() { Sync(); m_Enabled = false; m_Time = 0f; m_EventsFrom = -1f; }
	}

	public class Animation : Behaviour, IEnumerable
	{
		// The clip list is replaced on change, never edited in place; each component keeps its own states.
		AnimationClip[] m_Clips = new AnimationClip[0];
		string[] m_Names = new string[0];
		AnimationClip m_Clip;
		bool m_PlayAutomatically = true;
		WrapMode m_WrapMode;
		static readonly ConditionalWeakTable<Animation, List<AnimationState>> s_States = new ConditionalWeakTable<Animation, List<AnimationState>>();

		List<AnimationState> States
		{
			get
			{
				List<AnimationState> states;
				if (!s_States.TryGetValue(this, out states))
				{
					states = new List<AnimationState>();
					for (int i = 0; i < m_Clips.Length; i++) states.Add(NewState(m_Clips[i], m_Names[i]));
					s_States.Add(this, states);
				}
				return states;
			}
		}

		AnimationState NewState(AnimationClip clip, string name)
		{
			return new AnimationState(clip, name, clip != null && clip.wrapMode != WrapMode.Default ? clip.wrapMode : m_WrapMode);
		}

		public bool playAutomatically { get { return m_PlayAutomatically; } set { m_PlayAutomatically = value; } }
		public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
		// The default clip; it is added to the list when it is not there yet.
		public AnimationClip clip
		{
			get { return m_Clip; }
			set { m_Clip = value; if (value != null && GetState(value.name) == null) AddClip(value, value.name); }
		}

		public AnimationState this[string name] { get { return GetState(name); } }
		AnimationState GetState(string name) { return States.Find(s => s.name == name); }

		public int GetClipCount() { return States.Count; }
		public AnimationClip GetClip(string name) { AnimationState s = GetState(name); return s != null ? s.clip : null; }

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) throw new NullReferenceException("AddClip: clip is null");
			int i = Array.IndexOf(m_Names, newName);
			var clips = new List<AnimationClip>(m_Clips);
			var names = new List<string>(m_Names);
			if (i >= 0) { clips[i] = clip; }
			else { clips.Add(clip); names.Add(newName); }
			List<AnimationState> states = States;
			m_Clips = clips.ToArray(); m_Names = names.ToArray();
			states.RemoveAll(s => s.name == newName);
			states.Add(NewState(clip, newName));
		}

		public void RemoveClip(string clipName)
		{
			int i = Array.IndexOf(m_Names, clipName);
			if (i < 0) return;
			List<AnimationState> states = States;
			var clips = new List<AnimationClip>(m_Clips); clips.RemoveAt(i);
			var names = new List<string>(m_Names); names.RemoveAt(i);
			m_Clips = clips.ToArray(); m_Names = names.ToArray();
			states.RemoveAll(s => s.name == clipName);
		}

		public bool isPlaying { get { return States.Exists(s => s.enabled); } }
		public bool IsPlaying(string name) { AnimationState s = GetState(name); return s != null && s.enabled; }

		// Plays the default clip; false when there is none.
		public bool Play() { return m_Clip != null && Play(m_Clip.name); }

		// Stops the other states and plays this one (from the start, unless it is already playing).
		public bool Play(string animation)
		{
			AnimationState state = GetState(animation);
			if (state == null) return false;
			foreach (AnimationState s in States) if (s != state) s.Halt();
			state.Start(false);
			return true;
		}

		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		public void Stop() { foreach (AnimationState s in States) s.Halt(); }
		public void Stop(string name) { AnimationState s = GetState(name); if (s != null) s.Halt(); }
		public void Rewind() { foreach (AnimationState s in States) s.time = 0f; }

		public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }

		// Each frame, the events that the playing states have passed, in order, to this object.
		void LateUpdate()
		{
			foreach (AnimationState state in States.ToArray())
			{
				state.Sync();
				if (state.pendingEvents.Count == 0) continue;
				AnimationEvent[] due = state.pendingEvents.ToArray();
				state.pendingEvents.Clear();
				foreach (AnimationEvent e in due)
				{
					if (destroyed || gameObject == null || !gameObject.activeInHierarchy) return;
					object argument = e.objectReferenceParameter != null ? e.objectReferenceParameter : (object)(string.IsNullOrEmpty(e.stringParameter) ? null : e.stringParameter);
					gameObject.SendMessage(e.functionName, argument, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
}
