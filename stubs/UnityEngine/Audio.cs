// Stand-in for Unity's audio (engine, not rebuilt): sources track play position against the clip length; no sound is made.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		int m_Samples, m_Frequency = 44100;

		public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			var c = new AudioClip();
			c.name = name;
			c.m_Samples = Math.Max(0, lengthSamples);
			c.m_Frequency = frequency;
			return c;
		}
	}

	public sealed class AudioListener : Behaviour
	{
		// While paused no source advances.
		public static float volume = 1f;
		public static bool pause;
	}

	// Play starts from the beginning, or resumes a paused source with the same clip; isPlaying is false while paused.
	// Step advances playing sources by the unscaled frame time (Unity's audio ignores
	// Time.timeScale): a PlayDelayed delay runs out first, then a non-looping source stops once the
	// clip length has passed, a looping one wraps.
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool mute, loop;
		public bool playOnAwake = true;
		float m_Volume = 1f;

		[NonSerialized] bool playing, paused;
		[NonSerialized] float position, delay;
		[NonSerialized] AudioClip started;

		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public bool isPlaying { get { return playing && !paused; } }
		public float time
		{
			get { return position; }
			set { position = Mathf.Clamp(value, 0f, clip != null ? clip.length : 0f); }
		}

		public void Play()
		{
			if (playing && paused && ReferenceEquals(clip, started)) { paused = false; return; }
			PlayDelayed(0f);
		}

		public void PlayDelayed(float delay)
		{
			playing = clip != null;
			started = clip;
			paused = false;
			position = 0f;
			this.delay = Mathf.Max(0f, delay);
		}

		public void Stop()
		{
			playing = paused = false;
			position = delay = 0f;
		}

		public void Pause()
		{
			if (playing) paused = true;
		}

		void Advance(float dt)
		{
			if (delay > 0f) {
				delay -= dt;
				if (delay > 0f) return;
				dt = -delay;
				delay = 0f;
			}
			float len = clip != null ? clip.length : 0f;
			position += dt;
			if (position < len) return;
			if (loop && len > 0f) position %= len;
			else Stop();
		}

		internal override void OnEngineAwake()
		{
			if (playOnAwake && clip != null) Play();
		}

		internal static void Step(float dt, float unscaledDt)
		{
			if (AudioListener.pause) return;
			foreach (AudioSource s in Object.FindObjectsOfType(typeof(AudioSource)))
				if (s.enabled && s.playing && !s.paused) s.Advance(unscaledDt);
		}

		internal static void ResetAll()
		{
			AudioListener.volume = 1f;
			AudioListener.pause = false;
		}
	}
}
