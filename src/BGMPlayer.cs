/*
 * Plays a random clip from clips on a looping Background player, fading in on Play and fading out
 * before stopping on Stop. The player is allocated in OnEnable and freed in OnDisable. Fades read
 * time from a UnityTimer, which gets ignoreTimeScale.
 */
using UnityEngine;
using System;
using System.Collections;

public class BGMPlayer : MonoBehaviour
{
	public AudioClip[] clips;

	public float volume = 1f;
	public float fadeTime = 0.5f;

	public bool ignoreTimeScale;
	public bool playAtStart = true;

	private bool isFading_;
	private AudioManager.Player player;

	public bool isFading
	{
		get {
			return isFading_;
		}
		private set {
			isFading_ = value;
		}
	}

	void Start()
	{
		if (playAtStart) {
			Play();
		}
	}

	void OnEnable()
	{
		player = AudioManager.Alloc();
		player.type = AudioType.Background;
	}
	
	void OnDisable()
	{
		AudioManager.Free(player);
	}

	public void Play()
	{
		// Stops any running fade, so a fade-out in progress can't stop the new clip.
		StopAllCoroutines();
		StartCoroutine(StartPlay());
	}
	
	public void PlayImmediate()
	{
		// The int overload of Random.Range excludes its maximum, so idx is always a valid index
		// into clips.
		var idx = UnityEngine.Random.Range(0, clips.Length);
		player.loop = true;
		player.Play(clips[idx], 0, volume);
	}

	public void Stop()
	{
		StopAllCoroutines();
		StartCoroutine(StopPlay());
	}

	public void StopImmediate()
	{
		player.Stop();
	}

	IEnumerator StartPlay()
	{
		var idx = UnityEngine.Random.Range(0, clips.Length);
		player.loop = true;
		// The clip starts at volume 0, so the fade that follows rises from silence.
		player.Play(clips[idx], 0, 0);
		yield return StartCoroutine(DoFade(fadeTime, 0, volume));
	}

	IEnumerator StopPlay()
	{
		// The fade starts from the current volume, so stopping during a fade-in doesn't jump.
		yield return StartCoroutine(DoFade(fadeTime, player.volume, 0));

		player.Stop();
	}

	IEnumerator DoFade(float t, float s, float e)
	{
		isFading = true;
		
		var timer = new UnityTimer(ignoreTimeScale);
		var endTime = timer.time + t;
		
		player.volume = s;
		
		// e.g. fadeTime 0.5 from 0 to 1 gives 2 per second.
		var delta = (e - s) / t;
		while (true)
		{ 
			player.volume += delta * timer.deltaTime;
			
			if (timer.time >= endTime) {
				break;
			}
			yield return null;
		}
		player.volume = e;
		
		isFading = false;
	}
}
