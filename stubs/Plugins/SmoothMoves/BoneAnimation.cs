// Stand-in for SmoothMoves (BoneAnimation, AnimationStateSM, TriggerFrame, TriggerFrameBone, UserTriggerEvent, UserTriggerDelegate): named clips play on the object's legacy Animation, and user triggers fire as a clip passes their frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SmoothMoves
{
	public delegate void UserTriggerDelegate(UserTriggerEvent triggerEvent);

	public class UserTriggerEvent
	{
		public string animationName;
		public int frame;
		public float normalizedTime;
		public string boneName;
		public string tag;
	}

	[Serializable]
	public class TriggerFrameBone
	{
		public string boneName = "";
		public string userTriggerTag;
	}

	/// <summary>A frame of clip clipIndex at which its bones' user triggers fire.</summary>
	[Serializable]
	public class TriggerFrame
	{
		public int clipIndex;
		public int frame;
		public List<TriggerFrameBone> triggerFrameBones = new List<TriggerFrameBone>();
	}

	/// <summary>A clip of the table: frames 0 to frameCount - 1 at fps frames a second.</summary>
	[Serializable]
	public class AnimationClipSM
	{
		public string animationName;
		public int frameCount = 1;
		public float fps = 30f;
		public WrapMode wrapMode = WrapMode.Once;
	}

	/// <summary>A clip's playing state; time, speed and enabled are those of the Unity AnimationState of the same name.</summary>
	public class AnimationStateSM
	{
		private readonly BoneAnimation _owner;
		private readonly AnimationClipSM _clip;

		internal AnimationStateSM(BoneAnimation owner, AnimationClipSM clip) { _owner = owner; _clip = clip; }

		internal AnimationState State { get { return _owner.animation[_clip.animationName]; } }
		public string name { get { return _clip.animationName; } }
		public bool enabled { get { return State.enabled; } set { State.enabled = value; } }
		public float speed { get { return State.speed; } set { State.speed = value; } }
		public WrapMode wrapMode { get { return _clip.wrapMode; } set { _clip.wrapMode = value; } }
		/// <summary>The frame shown; setting it moves there, and the triggers on that frame fire next.</summary>
		public int frameInt
		{
			get { return Mathf.FloorToInt(State.time * _clip.fps + 0.0001f); }
			set { State.time = value / _clip.fps; _owner.Jumped(this); }
		}
		internal AnimationClipSM Clip { get { return _clip; } }
	}

	[RequireComponent(typeof(Animation)), RequireComponent(typeof(MeshRenderer)), RequireComponent(typeof(MeshFilter))]
	public class BoneAnimation : MonoBehaviour
	{
		public List<AnimationClipSM> animationClips = new List<AnimationClipSM>();
		public List<TriggerFrame> triggerFrames = new List<TriggerFrame>();
		/// <summary>The model's own materials; SwapMaterial replaces one of them on the renderer.</summary>
		public List<Material> mMaterialSource = new List<Material>();
		private List<Material> _materialTarget = new List<Material>();

		private UserTriggerDelegate _userTriggers;
		private Dictionary<string, AnimationStateSM> _states;
		// Per clip: the last frame (counted from the clip's start, across loops) whose triggers have fired.
		private Dictionary<string, int> _firedUpTo;
		private int _jumps;

		void Awake()
		{
			_states = new Dictionary<string, AnimationStateSM>();
			_firedUpTo = new Dictionary<string, int>();
			if (mMaterialSource.Count == 0)
				mMaterialSource.Add(renderer != null && renderer.sharedMaterial != null ? renderer.sharedMaterial : new Material(Shader.Find("Diffuse")));
			RestoreOriginalMaterials();
			EnsureClips();
		}

		/// <summary>Adds a clip to the table (for the code that builds a model).</summary>
		public void AddClip(string name, int frameCount, float fps, WrapMode wrapMode)
		{
			animationClips.Add(new AnimationClipSM { animationName = name, frameCount = frameCount, fps = fps, wrapMode = wrapMode });
			EnsureClips();
		}

		/// <summary>Adds a user trigger on a frame of a clip of the table (for the code that builds a model).</summary>
		public void AddUserTrigger(string clipName, int frame, string tag, string boneName = "")
		{
			triggerFrames.Add(new TriggerFrame { clipIndex = GetAnimationClipIndex(clipName), frame = frame,
				triggerFrameBones = new List<TriggerFrameBone> { new TriggerFrameBone { boneName = boneName, userTriggerTag = tag } } });
		}

		private void EnsureClips()
		{
			var anim = animation;
			if (anim == null) return;
			foreach (var c in animationClips)
				if (anim[c.animationName] == null)
				{
					// The Unity state only keeps time; this component ends or loops the clip itself.
					var clip = new AnimationClip { length = c.frameCount / c.fps, wrapMode = WrapMode.ClampForever };
					clip.name = c.animationName;
					anim.AddClip(clip, c.animationName);
				}
		}

		public AnimationStateSM this[string name]
		{
			get
			{
				EnsureClips();
				AnimationStateSM state;
				if (_states == null) _states = new Dictionary<string, AnimationStateSM>();
				if (!_states.TryGetValue(name, out state))
				{
					int i = GetAnimationClipIndex(name);
					if (i < 0) return null;
					_states[name] = state = new AnimationStateSM(this, animationClips[i]);
				}
				return state;
			}
		}

		public int GetAnimationClipIndex(string name) { return animationClips.FindIndex(c => c.animationName == name); }

		public string GetAnimationClipName(int index) { return index >= 0 && index < animationClips.Count ? animationClips[index].animationName : null; }

		public bool isPlaying { get { return animation != null && animation.isPlaying; } }
		public bool IsPlaying(string name) { return animation != null && animation.IsPlaying(name); }

		/// <summary>Plays the named clip from its start, stopping the others.</summary>
		public void Play(string name)
		{
			var state = this[name];
			if (state == null) { Debug.LogError("BoneAnimation: no clip named " + name); return; }
			animation.Stop();
			animation.Play(name);
			Jumped(state);
		}

		/// <summary>Plays the default clip: the Animation's, else the first of the table.</summary>
		public void Play()
		{
			EnsureClips();
			if (animation.clip != null) Play(animation.clip.name);
			else if (animationClips.Count > 0) Play(animationClips[0].animationName);
		}

		public void CrossFade(string name) { Play(name); }

		public void Stop()
		{
			if (animation != null) animation.Stop();
			_jumps++;
		}

		public void RegisterUserTriggerDelegate(UserTriggerDelegate del)
		{
			_userTriggers -= del;
			_userTriggers += del;
		}

		public void UnregisterUserTriggerDelegate(UserTriggerDelegate del) { _userTriggers -= del; }

		public void SwapMaterial(Material original, Material swap)
		{
			int i = mMaterialSource.IndexOf(original);
			if (i < 0) return;
			_materialTarget[i] = swap;
			ApplyMaterials();
		}

		public void RestoreOriginalMaterials()
		{
			_materialTarget = new List<Material>(mMaterialSource);
			ApplyMaterials();
		}

		private void ApplyMaterials()
		{
			if (renderer != null) renderer.sharedMaterials = _materialTarget.ToArray();
		}

		/// <summary>The state was moved (played, or set to a frame): its triggers fire again from its current frame.</summary>
		internal void Jumped(AnimationStateSM state)
		{
			if (_firedUpTo == null) _firedUpTo = new Dictionary<string, int>();
			_firedUpTo[state.name] = state.frameInt - 1;
			_jumps++;
		}

		void LateUpdate()
		{
			if (animation == null) return;
			foreach (var clip in animationClips.ToArray())
			{
				var state = this[clip.animationName];
				if (state == null || !state.enabled) continue;
				if (!Advance(state)) return;
			}
		}

		/// <summary>Fires the triggers between the last fired frame and the current one, in order; ends a clip that has run out.
		/// Returns false when a listener moved the animation, so this frame's pass stops there.</summary>
		private bool Advance(AnimationStateSM state)
		{
			var clip = state.Clip;
			int frames = Mathf.Max(1, clip.frameCount), index = GetAnimationClipIndex(clip.animationName);
			bool repeats = clip.wrapMode == WrapMode.Loop || clip.wrapMode == WrapMode.PingPong;
			int now = Mathf.FloorToInt(state.State.time * clip.fps + 0.0001f);
			bool ended = !repeats && now >= frames;
			if (ended) now = frames - 1;
			int from;
			if (!_firedUpTo.TryGetValue(clip.animationName, out from)) from = -1;
			if (now < from) from = now;
			int jumps = _jumps;
			for (int f = from + 1; f <= now && f <= from + 10 * frames; f++)
			{
				_firedUpTo[clip.animationName] = f;
				int frame = f % frames;
				foreach (var trigger in triggerFrames.ToArray())
				{
					if (trigger.clipIndex != index || trigger.frame != frame) continue;
					foreach (var bone in trigger.triggerFrameBones)
					{
						if (_userTriggers == null) continue;
						_userTriggers(new UserTriggerEvent { animationName = clip.animationName, frame = frame, boneName = bone.boneName,
							tag = bone.userTriggerTag, normalizedTime = (float)frame / frames });
						if (jumps != _jumps || !state.State.enabled) return false;
					}
				}
			}
			if (ended && clip.wrapMode != WrapMode.ClampForever)
			{
				state.State.enabled = false;
				state.State.time = 0f;
				_firedUpTo[clip.animationName] = -1;
			}
			return true;
		}
	}
}
