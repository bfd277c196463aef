/*
 * Keeps a pool of Player objects, each wrapping one AudioSource, and applies the global category
 * volumes, mute and pause to all live players. Play calls take a player from the free queue,
 * reclaim finished managed players, or create a new source, and CleanupManaged later returns
 * stopped players to the queue. Alloc hands a player to the caller, who keeps it until Free. A
 * change to a category volume updates every player through Player.CalcVolume, which multiplies the
 * player's own volume by that category volume.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public static class AudioManager
{
	/// <summary>
	/// The free queue never holds more than this many players; each extra freed player goes to
	/// Release instead of the queue.
	/// </summary>
	private const int MAX_FREE_PLAYERS = 5;

	private static LinkedList<Player> managed = new LinkedList<Player>(); // Managed to release
	private static LinkedList<Player> unmanaged = new LinkedList<Player>(); // Manage by User
	/// <summary>
	/// A player reused from this queue keeps its earlier loop setting; Play overwrites clip,
	/// volume, pause and mute but never loop.
	/// </summary>
	private static Queue<Player> freed = new Queue<Player>(); // Freed Players

	private static float backgroundVolume_ = 0.5f;
	public static float backgroundVolume
	{
		get {
            return backgroundVolume_;
		}
		set {
            // UpdateVolume runs only on a real change; e.g. setting 0.25 makes a Background player
            // at volume 0.8 play at 0.2.
            if (backgroundVolume_ != value) {
				backgroundVolume_ = value;
				UpdateVolume();
			}
		}
	}

	private static float effectVolume_ = 1f;
	public static float effectVolume
	{
		get {
			return effectVolume_;
		}
		set {
			if (effectVolume_ != value) {
				effectVolume_ = value;
				UpdateVolume();
			}
		}
	}

	private static float voiceVolume_ = 1f;
	public static float voiceVolume
	{
		get {
			return voiceVolume_;
		}
		set {
			if (voiceVolume_ != value) {
				voiceVolume_ = value;
				UpdateVolume();
			}
		}
	}

	private static bool mute_;
	public static bool mute
	{
		get {
			return mute_;
		}
		set {
			if (mute_ != value) {
				SetMute(value);
			}
		}
	}

	private static bool pause_;
	public static bool pause
	{
		get {
			return pause_;
		}
		set {
			if (pause_ != value) {
				SetPause(value);
			}
		}
	}

    public static Player Alloc()
    {
        // Alloc an "unmanaged" player.
        var player = GetFreePlayer();
        unmanaged.AddLast(player);
        return player;
    }

    /// <summary>
    /// With autoDestroy false, Release leaves the caller's source in place, so Free never destroys
    /// it.
    /// </summary>
    public static Player Alloc(AudioSource src, bool autoDestroy)
    {
        var player = new Player(src, autoDestroy);
        unmanaged.AddLast(player);
        return player;
    }

	/// <summary>
	/// The player is released instead of pooled, so a pooled source with autoDestroy true is
	/// destroyed here.
	/// </summary>
	public static void Free(Player player)
	{
		unmanaged.Remove(player);
		player.Release();
	}

	public static void Play(AudioType type, AudioClip clip)
	{
		Play(type, clip, 0);
	}

	public static void Play(AudioType type, AudioClip clip, float delay)
	{
		Play(type, clip, delay, 1f);
	}

	/// <summary>
	/// A managed player needs no Free; once isPlaying turns false, the next CleanupManaged moves it
	/// to the free queue.
	/// </summary>
	public static void Play(AudioType type, AudioClip clip, float delay, float volume)
	{
		var player = GetFreePlayer();
		managed.AddLast(player);

		player.type = type;
		player.Play(clip, delay, volume);
	}

	public static void StopAll()
	{
		// Finished managed players are reclaimed first, so the loops below only visit players that
		// are still live.
		CleanupManaged();

		foreach (var p in managed) {
			if (p.isPlaying) {
				p.Stop();
			}
		}

		foreach (var p in unmanaged) {
			if (p.isPlaying) {
				p.Stop();
			}
		}
	}

	static void SetMute(bool value)
	{
		mute_ = value;
		
		// Only playing or paused players get the flag; a clip started later picks up the global
		// mute in Player.Play.
		foreach (var p in managed) {
			if (p.isPlaying) {
				p.mute = value;
			}
		}

		foreach (var p in unmanaged) {
			if (p.isPlaying) {
				p.mute = value;
			}
		}
	}

	static void SetPause(bool value)
	{
		pause_ = value;
		
		foreach (var p in managed) {
			if (p.isPlaying) {
				p.pause = value;
			}
		}
		
		foreach (var p in unmanaged) {
			if (p.isPlaying) {
				p.pause = value;
			}
		}
	}

	static void AddFreePlayer(Player player)
	{
        if (freed.Count >= MAX_FREE_PLAYERS) {
            player.Release();
        } else {
            freed.Enqueue(player);
        }
	}

	/// <summary>
	/// Fallback order: an idle queued player, then finished managed players reclaimed, and only
	/// then a new source with autoDestroy true.
	/// </summary>
	static Player GetFreePlayer()
	{
		if (freed.Count > 0) {
			return freed.Dequeue();
		}

		CleanupManaged();
        if (freed.Count > 0) {
            return freed.Dequeue();
        }

		var src = CreateAudioSource();
		return new Player(src, true);
	}

	static void CleanupManaged()
	{
		var i = managed.First;
		while (i != null) {
			var p = i.Value;
			if (!p.isPlaying) {
				var j = i;
				// The cursor moves on before the node is removed, because a removed LinkedList
				// node no longer links to its neighbours.
				i = i.Next;
				managed.Remove(j);
				AddFreePlayer(p);
			} else {
				i = i.Next;
			}
		}
	}

	static GameObject sourcesObject;

	static AudioSource CreateAudioSource()
	{
		// A destroyed GameObject also tests false, so the holder is rebuilt; DontDestroyOnLoad
		// keeps it and its sources across scene loads.
		if (!sourcesObject) {
			sourcesObject = new GameObject("_AudioSources");
			sourcesObject.hideFlags = HideFlags.HideAndDontSave;
			UnityEngine.Object.DontDestroyOnLoad(sourcesObject);
		}

		return sourcesObject.AddComponent<AudioSource>();
	}

	static void UpdateVolume()
	{
		foreach (var p in managed) {
			p.UpdateVolume();
		}
		
		foreach (var p in unmanaged) {
			p.UpdateVolume();
		}
	}

	public sealed class Player
	{
		AudioType type_;
		AudioSource src;

		bool isPaused;
        float volume_;

		public readonly bool autoDestroy;

		internal Player(AudioSource src, bool autoDestroy)
		{
			this.src = src;
			this.autoDestroy = autoDestroy;

			type = AudioType.Free;
		}

		public AudioType type
		{
			get {
            	return type_;
			}
			set {
				if (type_ != value) {
					type_ = value;
					UpdateVolume();
				}
			}
		}

		public bool isPlaying
		{
			get {
			    // A paused source reports isPlaying false, so the pause flag is checked too; this
			    // keeps paused players out of CleanupManaged's reclaim.
			    return src.isPlaying || pause;
			}
		}

		public bool pause
		{
			get {
				return isPaused;
			}
			set {
				if (isPaused != value) {
					isPaused = value;

					if (value) {
						src.Pause();
					} else {
						src.Play();
					}
				}
			}
		}

		public bool mute
		{
			get {
            	return src.mute;
			}
			set {
				src.mute = value;
			}
		}

		public bool loop
		{
			get {
            	return src.loop;
			}
			set {
				src.loop = value;
			}
		}

		public float volume
		{
			get {
				return volume_;
			}
			set {
				// Only the source gets the scaled value; e.g. volume 0.8 on an Effect player with
				// effectVolume 0.5 still reads 0.8 but plays at 0.4.
				if (volume_ != value) {
					volume_ = value;
					src.volume = CalcVolume(value);
				}
			}
		}

        public float time
        {
            get {
                return src.time;
            }
            set {
                src.time = value;
            }
        }

		public void Release()
        {
            // The src test skips a source Unity has already destroyed.
            if (autoDestroy && src) {
                UnityEngine.Object.Destroy(src);
            }
		}

		public void Play(AudioClip clip)
		{
            Play(clip, 0, 1f);
		}

		public void Play(AudioClip clip, float delay)
		{
            Play(clip, delay, 1f);
		}

        public void Play(AudioClip clip, float delay, float volume)
        {
            src.clip = clip;

            if (delay == 0) {
                src.Play();
            } else {
                src.PlayDelayed(delay);
            }

            // The volume is set after the source starts; the setter writes the source only when
            // the value differs from the stored one.
            this.volume = volume;

            // The source plays now, so an earlier pause no longer holds.
            isPaused = false;
            // The global flags are copied onto the new clip; with AudioManager.pause true the
            // setter pauses the source right after it starts.
            pause = AudioManager.pause;
            mute = AudioManager.mute;
        }

		public void Stop()
		{
			// Clearing pause first means isPlaying can turn false after Stop, so CleanupManaged
			// can reclaim the player.
			mute = false;
			pause = false;
            src.Stop();
		}

		internal void UpdateVolume()
		{
			src.volume = CalcVolume(volume);
		}

		private float CalcVolume(float value)
		{
			switch (type) {
			case AudioType.Free:
				return value;
			case AudioType.Background:
				return backgroundVolume * value;
			case AudioType.Effect:
				return effectVolume * value;
			case AudioType.Voice:
				return voiceVolume * value;
            default:
                // Any AudioType other than the four handled values plays silent.
                return 0f;
			}
		}
	}
}
