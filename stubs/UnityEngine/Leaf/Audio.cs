// Stand-in for the Unity engine's audio and particles (UnityEngine): AudioSource, AudioClip, ParticleSystem. Nothing is heard or drawn; they keep the play state on the frame clock (Time.time).
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public AudioClip() { }
		// Seconds.
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		AudioClip m_Clip;
		float m_Volume = 1f;
		bool m_Loop, m_Mute;
		// Play position in seconds, taken at m_Stamp while playing.
		float m_Position, m_Stamp;
		bool m_Playing, m_Paused;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool mute { get { return m_Mute; } set { m_Mute = value; } }

		void Sync()
		{
			float now = Time.time;
			if (m_Playing)
			{
				m_Position += Math.Max(0f, now - m_Stamp);
				float l = m_Clip != null ? m_Clip.length : 0f;
				if (l <= 0f) { m_Playing = false; m_Position = 0f; }
				else if (m_Position >= l) { if (m_Loop) m_Position %= l; else { m_Playing = false; m_Position = 0f; } }
			}
			m_Stamp = now;
		}

		// True until the clip's length has passed; a looping clip plays until stopped.
		public bool isPlaying { get { Sync(); return m_Playing; } }

		// Starts the clip, or resumes it after Pause.
		public void Play() { Sync(); if (!m_Playing && !m_Paused) m_Position = 0f; m_Playing = m_Clip != null; m_Paused = false; Sync(); }
		public void Pause() { Sync(); m_Paused = m_Playing; m_Playing = false; }
		public void Stop() { Sync(); m_Playing = m_Paused = false; m_Position = 0f; }
	}

	public class ParticleSystem : Component
	{
		bool m_Loop = true;
		float m_Duration = 5f;
		// Emission time in seconds, taken at m_Stamp while playing.
		float m_Time, m_Stamp;
		bool m_Playing, m_Paused;

		// A looping system plays until stopped; one that does not loop stops after its duration.
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public float duration { get { return m_Duration; } set { m_Duration = value; } }

		void Sync()
		{
			float now = Time.time;
			if (m_Playing)
			{
				m_Time += Math.Max(0f, now - m_Stamp);
				if (!m_Loop && m_Time >= m_Duration) { m_Playing = false; m_Time = 0f; }
			}
			m_Stamp = now;
		}

		public bool isPlaying { get { Sync(); return m_Playing; } }
		public bool isPaused { get { Sync(); return m_Paused; } }
		public bool isStopped { get { Sync(); return !m_Playing && !m_Paused; } }

		ParticleSystem[] Family(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}

		public void Play() { Play(true); }
		public void Play(bool withChildren) { foreach (ParticleSystem p in Family(withChildren)) { p.Sync(); p.m_Playing = true; p.m_Paused = false; } }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { foreach (ParticleSystem p in Family(withChildren)) { p.Sync(); if (p.m_Playing) { p.m_Playing = false; p.m_Paused = true; } } }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (ParticleSystem p in Family(withChildren)) { p.Sync(); p.m_Playing = false; p.m_Paused = false; p.m_Time = 0f; } }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { }
	}
}
