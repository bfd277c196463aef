// Stand-in for Unity's legacy Animation (engine, not rebuilt): named clips with lengths playing over time, weights fading; no poses.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public sealed class AnimationClip : Object
	{
		float m_Length;
		public WrapMode wrapMode;

		public AnimationClip() { }
		public float length { get { return m_Length; } internal set { m_Length = value; } }
	}

	public sealed class AnimationState
	{
		internal float fadeTarget, fadeRate;

		internal AnimationState(AnimationClip clip, string name, WrapMode wrap)
		{
			this.clip = clip;
			this.name = name;
			wrapMode = wrap;
			speed = 1f;
		}

		public string name { get; set; }
		public AnimationClip clip { get; private set; }
		public float speed { get; set; }
		public float time { get; set; }
		public float weight { get; set; }
		public bool enabled { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float normalizedTime
		{
			get { float l = length; return l > 0f ? time / l : 0f; }
			set { time = value * length; }
		}

		// Stopping rewinds, like Unity.
		internal void Halt() { enabled = false; time = 0f; weight = 0f; fadeRate = 0f; }
	}

	// States come from `clip` (the default) and `clips`, named after their clips. Step advances
	// enabled states by dt * speed: Once/Default states stop (and rewind) when they pass their
	// length, ClampForever holds at the end, Loop/PingPong run on. CrossFade ramps weights over the
	// fade time and stops the states faded out; queued clips start once nothing else plays.
	public sealed class Animation : Behaviour
	{
		public AnimationClip clip;
		public AnimationClip[] clips;
		public bool playAutomatically = true;
		public WrapMode wrapMode;

		[NonSerialized] List<AnimationState> states;
		[NonSerialized] List<KeyValuePair<AnimationState, float>> queued;

		List<AnimationState> States
		{
			get {
				if (states == null) {
					states = new List<AnimationState>();
					queued = new List<KeyValuePair<AnimationState, float>>();
					if (clip != null) AddState(clip);
					if (clips != null) foreach (var c in clips) if (c != null && Find(c.name) == null) AddState(c);
				}
				return states;
			}
		}

		void AddState(AnimationClip c)
		{
			WrapMode w = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode;
			states.Add(new AnimationState(c, c.name, w));
		}

		AnimationState Find(string name)
		{
			foreach (var s in States) if (s.name == name) return s;
			return null;
		}

		AnimationState Lookup(string name)
		{
			var s = Find(name);
			if (s == null) Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!");
			return s;
		}

		public AnimationState this[string name] { get { return Find(name); } }

		public bool isPlaying
		{
			get {
				foreach (var s in States) if (s.enabled) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			var s = Find(name);
			return s != null && s.enabled;
		}

		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode) { return clip != null && Play(clip.name, mode); }

		// An already playing state keeps its time; a stopped one starts from its (rewound or set) time.
		public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
		{
			// The mode argument is ignored here and in CrossFade: every other state is stopped, as
			// Unity does for StopAll or for states that share one layer.
			var s = Lookup(animation);
			if (s == null) return false;
			queued.Clear();
			Fade(s, 0f);
			return true;
		}

		public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer)
		{
			var s = Lookup(animation);
			if (s == null) return;
			queued.Clear();
			Fade(s, fadeLength);
		}

		public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer)
		{
			// Unity's queued calls return a new copy of the state. This stub queues and returns
			// the named state itself, so a queued play and a direct play share time, speed and
			// weight. The mode argument is ignored.
			var s = Lookup(animation);
			if (s == null) return null;
			if (queue == QueueMode.PlayNow) Fade(s, fadeLength);
			else {
				queued.Add(new KeyValuePair<AnimationState, float>(s, fadeLength));
				RunQueue();
			}
			return s;
		}

		public void Stop()
		{
			foreach (var s in States) s.Halt();
			queued.Clear();
		}

		public void Stop(string name)
		{
			var s = Find(name);
			if (s != null) s.Halt();
		}

		void Fade(AnimationState s, float fade)
		{
			if (fade <= 0f) {
				foreach (var o in states) if (o != s) o.Halt();
				s.enabled = true;
				s.weight = 1f;
				s.fadeRate = 0f;
				return;
			}
			foreach (var o in states) {
				if (o == s || !o.enabled) continue;
				o.fadeTarget = 0f;
				o.fadeRate = 1f / fade;
			}
			if (!s.enabled) { s.enabled = true; s.weight = 0f; }
			s.fadeTarget = 1f;
			s.fadeRate = 1f / fade;
		}

		void RunQueue()
		{
			while (queued.Count > 0 && !isPlaying) {
				var q = queued[0];
				queued.RemoveAt(0);
				Fade(q.Key, q.Value);
			}
		}

		void Advance(float dt)
		{
			foreach (var s in States) {
				if (!s.enabled) continue;
				if (s.fadeRate > 0f) {
					s.weight = Mathf.MoveTowards(s.weight, s.fadeTarget, s.fadeRate * dt);
					if (Mathf.Abs(s.weight - s.fadeTarget) < 1e-4f) {
						s.weight = s.fadeTarget;
						s.fadeRate = 0f;
						if (s.fadeTarget == 0f) { s.Halt(); continue; }
					}
				}
				s.time += dt * s.speed;
				float len = s.length;
				switch (s.wrapMode) {
				case WrapMode.Loop:
				case WrapMode.PingPong:
					break;
				case WrapMode.ClampForever:
					s.time = Mathf.Clamp(s.time, 0f, len);
					break;
				default:
					if (s.speed >= 0f ? s.time >= len : s.time <= 0f) s.Halt();
					break;
				}
			}
			RunQueue();
		}

		internal override void OnEngineAwake()
		{
			if (playAutomatically && clip != null) Play(clip.name);
		}

		internal static void Step(float dt)
		{
			foreach (Animation a in Object.FindObjectsOfType(typeof(Animation)))
				if (a.enabled && a.states != null) a.Advance(dt);
		}
	}
}
