// Stand-in for the Unity engine's legacy animation (UnityEngine): Animation, AnimationState, AnimationClip. Nothing moves; states run on the frame clock (Time.time).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public AnimationClip() { }
		// Seconds; a clip with no length plays for 0 seconds.
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public class AnimationState
	{
		float m_Time, m_Stamp, m_Speed = 1f;
		bool m_Enabled;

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
		void Sync()
		{
			float now = Time.time;
			if (m_Enabled && now > m_Stamp) m_Time += (now - m_Stamp) * m_Speed;
			m_Stamp = now;
			if (!m_Enabled) return;
			float l = length;
			bool repeats = wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever;
			if (l <= 0f || (!repeats && (m_Speed >= 0f ? m_Time >= l : m_Time <= 0f)))
			{
				m_Enabled = false;
				m_Time = 0f;
			}
		}

		internal void Start(bool rewind)
		{
			Sync();
			if (!m_Enabled || rewind) m_Time = m_Speed >= 0f ? 0f : length;
			m_Enabled = true;
			Sync();
		}
		internal void Halt() { Sync(); m_Enabled = false; m_Time = 0f; }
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
	}
}
