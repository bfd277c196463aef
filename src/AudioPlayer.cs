/*
 * Plays entries from an inspector clip list through a player it allocates from AudioManager in
 * Awake and frees in OnDestroy. A clip is chosen by index or by name, or defaultClipIndex is used
 * at Start when playAtStart is set. Fade changes the volume linearly from s to e over t seconds in
 * a coroutine.
 */
using UnityEngine;
using System;
using System.Collections;

public class AudioPlayer : MonoBehaviour
{
	[Serializable]
	public class Clip
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
	    public string name = string.Empty;
	}

	public AudioPlayer.Clip[] clips;
	public AudioSource source;
	public bool playAtStart = true;

	[SerializeField]
	private int defaultClipIndex;

	private bool isFading_;
	AudioManager.Player player;

	public bool isPlaying
	{
		get {
			return player.isPlaying;
		}
	}

    public float time
    {
        get {
            return player.time;
        }
    }

	public float volume
	{
		get {
			return player.volume;
		}
		set {
			player.volume = value;
		}
	}

	public bool isFading
	{
		get {
			return isFading_;
		}
		private set {
			isFading_ = value;
		}
	}

	void Awake()
	{
		// Falls back to this GameObject's own AudioSource; with none, AudioManager supplies a
		// pooled source that Free will destroy.
		if (source == null) {
			source = audio;
		}

		if (source != null) {
			player = AudioManager.Alloc(source, false);
		} else {
			player = AudioManager.Alloc();
		}
	}

	void OnDestroy()
	{
		AudioManager.Free(player);
	}

	void Start()
	{
		if (playAtStart) {
			Play();
		}
	}

	void Play(AudioPlayer.Clip clip) {
		player.Play(clip.clip);
		player.loop = clip.loop;
		// Player.Play has already set the volume to 1, so setting it afterwards lets the clip's
		// own volume win.
		player.volume = clip.volume;
	}

	public void Play()
	{
		Play(clips[defaultClipIndex]);
	}

	public void Play(int idx)
	{
		var clip = clips[idx];
		if (clip != null) {
			Play(clip);
		}

	}

	public void Play(string name)
	{
		var clip = FindClip(name);
		if (clip != null) {
			Play(clip);
		}
	}

	public void Stop()
	{
		player.Stop();
	}

	public void Fade(float t, float s, float e)
	{
		// A fade that is already running blocks the new one rather than being replaced.
		if (!isFading) {
			StartCoroutine(DoFade(t, s, e));
		}
	}

	IEnumerator DoFade(float t, float s, float e)
	{
		var endTime = Time.time + t;
		player.volume = s;
		isFading = true;

		yield return null;

		// Rate per second; e.g. s 0, e 1 and t 2 give 0.5 per second, and the final assignment
		// snaps to e once endTime passes.
		var delta = (e - s) / t;
		while (true)
		{
			player.volume += delta * Time.deltaTime;
			if (Time.time >= endTime) {
				break;
			}
			yield return null;
		}
		player.volume = e;
		isFading = false;
	}

	AudioPlayer.Clip FindClip(string name)
	{
		for (int i = 0; i < clips.Length; ++i) {
			// The first clip with a matching name wins; null makes Play(string) do nothing.
			if (clips[i].name == name) {
				return clips[i];
			}
		}
		return null;
	}
}
