// Stand-in for Unity's legacy Animation, AnimationState, AnimationClip and AnimationEvent: clips and states with play state, speed and time advanced in game time; nothing is animated and events are not fired.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public enum AnimationCullingType { AlwaysAnimate, BasedOnRenderers, BasedOnClipBounds, BasedOnUserBounds }

	public class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	public class AnimationClip : Object
	{
		List<AnimationEvent> added = new List<AnimationEvent>();

		public float length { get; internal set; }

		public AnimationEvent[] events { get { return added.ToArray(); } }

		public void AddEvent(AnimationEvent evt) { added.Add(evt); }
	}

	[Serializable]
	public class AnimationState
	{
		internal Animation owner;
		bool on;
		float mTime, since;

		public string name;
		public AnimationClip clip;
		public float speed = 1f;

		public float length { get { return clip != null ? clip.length : 0f; } }

		void Advance()
		{
			float now = Time.time;
			if (on)
			{
				mTime += (now - since) * speed;
				// Only the component's wrapMode is read, unlike Unity, where each AnimationState
				// also has its own wrapMode.
				WrapMode w = owner != null ? owner.wrapMode : WrapMode.Default;
				if (w != WrapMode.Loop && w != WrapMode.PingPong && w != WrapMode.ClampForever && (mTime >= length || mTime < 0f))
				{
					on = false;
					mTime = 0f;
				}
			}
			since = now;
		}

		public bool enabled
		{
			get { Advance(); return on; }
			set { Advance(); on = value; }
		}
		public float time
		{
			get { Advance(); return mTime; }
			set { Advance(); mTime = value; }
		}

		public static implicit operator bool(AnimationState s) { return s != null; }
	}

	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> mStates = new List<AnimationState>();
		AnimationClip mClip;
		// The clips the asset holds (a prefab's "animations"), each a state under its clip's name once asked for.
		[SerializeField] AnimationClip[] animations;

		List<AnimationState> states
		{
			get
			{
				AnimationClip[] held = animations;
				animations = null;
				if (held != null) foreach (AnimationClip c in held) if (c != null && Find(c.name) == null) AddClip(c, c.name);
				return mStates;
			}
		}

		public WrapMode wrapMode;
		public AnimationCullingType cullingType;

		public AnimationClip clip
		{
			get { return mClip; }
			set
			{
				mClip = value;
				if (value != null && Find(value.name) == null) AddClip(value, value.name);
			}
		}

		public AnimationState this[string name] { get { return Find(name); } }

		AnimationState Find(string name)
		{
			foreach (AnimationState s in states) if (s.name == name) return s;
			return null;
		}

		public AnimationClip GetClip(string name) { AnimationState s = Find(name); return s != null ? s.clip : null; }

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState { owner = this, name = newName, clip = clip });
		}
		public void RemoveClip(AnimationClip clip) { states.RemoveAll(s => s.clip == clip); }

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in states) if (s.enabled) return true;
				return false;
			}
		}
		public bool IsPlaying(string name) { AnimationState s = Find(name); return s != null && s.enabled; }

		public bool Play() { return mClip != null && Play(mClip.name); }
		public bool Play(string animation)
		{
			AnimationState s = Find(animation);
			if (s == null) return false;
			// Every other playing state is stopped, as there are no layers here; Unity stops only
			// those in the same layer.
			foreach (AnimationState o in states)
			{
				if (o != s && o.enabled) { o.enabled = false; o.time = 0f; }
			}
			if (!s.enabled) s.time = 0f;
			s.enabled = true;
			return true;
		}
		/// <summary>
		/// Switches at once with no blend, unlike Unity, which fades over 0.3 seconds by default.
		/// </summary>
		public void CrossFade(string animation) { Play(animation); }

		public void Stop()
		{
			foreach (AnimationState s in states) { s.enabled = false; s.time = 0f; }
		}
		public void Stop(string name)
		{
			AnimationState s = Find(name);
			if (s != null) { s.enabled = false; s.time = 0f; }
		}
		/// <summary>
		/// Does nothing, unlike Unity, which applies the current states' poses to the object.
		/// </summary>
		public void Sample() { }

		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
	}
}
