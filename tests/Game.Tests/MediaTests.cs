// A game file that wants GameLog's lines defines these symbols, as GameLogConf.cs defines __ENABLE_LOG;
// the game assembly defines none of them, so calls from files without them are compiled out.
#define __ENABLE_LOG
#define __ENABLE_LOG_DEBUG
#define __ENABLE_LOG_INFO
#define __ENABLE_LOG_WARNING
#define __ENABLE_LOG_ERROR
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Audio, debug tools, animations and fades.
public class MediaTests : World
{
	/// <summary>
	/// Builds a mono clip at 1000 samples a second, so the sample count is the length in
	/// milliseconds: 0.3 s gives 300 samples and a clip length of 0.3 s.
	/// </summary>
	static AudioClip Clip(string name, float seconds)
	{
		return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
	}

	/// <summary>
	/// Reads the pool player's private "src" field, the AudioSource it plays through.
	/// </summary>
	static AudioSource Src(AudioManager.Player p) { return (AudioSource)Get(p, "src"); }

	static AudioSource[] Sources()
	{
		// FindObjectsOfTypeAll also returns inactive and idle sources, so the count covers the
		// whole pool and not just what is playing.
		return Resources.FindObjectsOfTypeAll(typeof(AudioSource)).Cast<AudioSource>().ToArray();
	}

	// ---- Audio ----

	[Fact]
	public void Bgm_fades_in_and_out_scaled_by_the_background_volume_also_at_time_scale_zero()
	{
		var bgm = Make<BGMPlayer>("BGM");
		bgm.clips = new[] { Clip("theme", 0.3f) };
		bgm.volume = 0.8f;
		bgm.fadeTime = 0.5f;
		bgm.ignoreTimeScale = true;
		Frames(1);
		var src = Src((AudioManager.Player)Get(bgm, "player"));
		Assert.True(src.isPlaying);
		Assert.Equal("theme", src.clip.name);
		// The fade starts from silence, so one frame in the volume is still near zero.
		Assert.True(src.volume < 0.05f);
		// Frames here and below step about 0.02 s each, the 50 frames a second the FPS test shows,
		// so 13 frames in total is about half of the 0.5 s fade.
		Frames(12);
		Assert.InRange(src.volume, 0.15f, 0.25f);   // half way: 0.5 x 0.8 x 0.5
		Frames(20);
		Assert.False(bgm.isFading);
		Assert.Equal(0.4f, src.volume, 3);          // background 0.5 x 0.8
		Assert.True(src.isPlaying);                 // loops past the clip's 0.3 s
		// Changing the global background volume rescales the playing source at once, without a
		// frame: 0.25 x 0.8 = 0.2.
		AudioManager.backgroundVolume = 0.25f;
		Assert.Equal(0.2f, src.volume, 3);

		// With ignoreTimeScale set, the fade-out below still advances while time is stopped.
		Time.timeScale = 0f;
		bgm.Stop();
		Frames(12);
		Assert.True(bgm.isFading);
		// After about 0.24 s of the 0.5 s fade-out from 0.2, roughly 0.2 x (1 - 0.24 / 0.5) =
		// 0.104 is left.
		Assert.InRange(src.volume, 0.07f, 0.13f);
		Frames(20);
		Assert.False(bgm.isFading);
		Assert.False(src.isPlaying);
		Assert.Equal(0f, src.volume);

		// Without ignoreTimeScale the fade waits for scaled time.
		bgm.ignoreTimeScale = false;
		bgm.Play();
		// With time scale zero and ignoreTimeScale off, 40 frames add no scaled time, so the
		// fade-in has not moved.
		Frames(40);
		Assert.True(bgm.isFading);
		Assert.True(src.volume < 0.01f);
		Time.timeScale = 1f;
		// 30 frames is about 0.6 s, longer than the 0.5 s fade, so the volume reaches 0.25 x 0.8.
		Frames(30);
		Assert.Equal(0.2f, src.volume, 3);
		NoExceptions();
	}

	[Fact]
	public void One_shot_reuses_its_finished_player_and_mute_and_pause_reach_what_plays()
	{
		AudioManager.effectVolume = 0.5f;
		// The volume argument multiplies the type's volume: 0.5 x 0.8 = 0.4.
		AudioManager.Play(AudioType.Effect, Clip("coin", 0.1f), 0f, 0.8f);
		Assert.Single(Sources());
		var src = Sources()[0];
		Assert.True(src.isPlaying);
		Assert.Equal(0.4f, src.volume, 3);
		// The clip lasts 0.1 s, which is five 0.02 s frames, so it still plays after 4 frames and
		// has stopped after 6.
		Frames(4);
		Assert.True(src.isPlaying);
		Frames(2);
		Assert.False(src.isPlaying);

		// A 0.1 s delay with no volume argument, so only the background volume of 0.5 applies.
		AudioManager.Play(AudioType.Background, Clip("jump", 0.2f), 0.1f);
		// The finished effect source is reused for the next sound rather than a new one being
		// made.
		Assert.Same(src, Assert.Single(Sources()));
		Assert.Equal("jump", src.clip.name);
		Assert.Equal(0.5f, src.volume, 3);          // the type's volume, not the old one
		Frames(4);
		// Four frames is about 0.08 s, still inside the 0.1 s delay, so playback has not begun.
		Assert.Equal(0f, src.time);                 // still in its delay

		// Setting mute and pause reaches sources that already exist, with no frame stepped in
		// between.
		AudioManager.mute = true;
		Assert.True(src.mute);
		AudioManager.pause = true;
		Assert.False(src.isPlaying);
		// A paused sound is still in use: the next sound gets a new source, starting paused and muted.
		AudioManager.Play(AudioType.Effect, Clip("whistle", 0.1f));
		var second = Assert.Single(Sources(), s => s != src);
		Assert.True(second.mute);
		Assert.False(second.isPlaying);
		// Twenty frames is about 0.4 s, but a paused source does not run down its delay, so its
		// time stays at zero.
		Frames(20);
		Assert.Equal(0f, src.time);
		AudioManager.pause = false;
		AudioManager.mute = false;
		Assert.True(src.isPlaying && second.isPlaying);
		Assert.False(src.mute || second.mute);
		Frames(20);
		Assert.False(src.isPlaying || second.isPlaying);

		AudioManager.Play(AudioType.Effect, Clip("coin", 0.1f));
		// StopAll halts both sources but keeps them in the pool, which is why two remain.
		AudioManager.StopAll();
		Assert.DoesNotContain(Sources(), s => s.isPlaying);
		Assert.Equal(2, Sources().Length);

		// Eight at once need eight sources; once idle the pool keeps its cap of five and destroys the rest.
		for (int i = 0; i < 8; i++) AudioManager.Play(AudioType.Effect, Clip("crowd", 0.1f));
		Assert.Equal(8, Sources().Length);
		Frames(10);
		// The count is checked after one more Play and a frame, once the eight crowd clips have
		// ended: eight sources drop to five.
		AudioManager.Play(AudioType.Effect, Clip("coin", 0.1f));
		Frames(1);
		Assert.Equal(5, Sources().Length);
		NoExceptions();
	}

	[Fact]
	public void Quick_player_loops_until_destroyed_and_a_one_shot_ends_on_its_own()
	{
		var loop = Make<QuickAudioPlayer>("Engine");
		// The looping player uses the effect type with its own 0.6 volume; "once" keeps the
		// default settings.
		loop.type = AudioType.Effect;
		loop.clip = Clip("engine", 0.1f);
		loop.loop = true;
		loop.volume = 0.6f;
		var once = Make<QuickAudioPlayer>("Bang");
		once.clip = Clip("bang", 0.1f);
		Frames(1);
		var looping = Sources().Single(s => s.clip.name == "engine");
		var single = Sources().Single(s => s.clip.name == "bang");
		Assert.Equal(0.6f, looping.volume, 3);
		Frames(20);
		Assert.True(looping.isPlaying);
		Assert.False(single.isPlaying);
		// Destroying the owner's GameObject also removes its looping source; the test checks this
		// with Unity's overloaded null comparison.
		UnityEngine.Object.Destroy(loop.gameObject);
		Frames(2);
		Assert.True(looping == null);
		Assert.DoesNotContain(Sources(), s => s.isPlaying);
		NoExceptions();
	}

	[Fact]
	public void Button_sound_plays_when_its_button_is_tapped()
	{
		UiCamera();
		var go = new GameObject("Button");
		go.transform.position = new Vector3(0, 0, 10);
		// The collider sits 10 units in front of the UI camera and is 100 units wide, so it covers
		// the screen centre.
		go.AddComponent<BoxCollider>().size = new Vector3(100, 100, 1);
		go.AddComponent<UIButton>();
		go.AddComponent<ButtonSound>().soundClip = Clip("click", 0.2f);
		Frames(2);
		Assert.Empty(Sources());
		// 400, 240 is the centre of the 800 x 480 test screen.
		var at = new Vector2(400, 240);
		Touch(at, TouchPhase.Began);
		// A touch that only begins plays nothing; the sound comes when the touch ends on the
		// button.
		Assert.Empty(Sources());
		Touch(at, TouchPhase.Ended);
		var src = Assert.Single(Sources());
		Assert.Equal("click", src.clip.name);
		Assert.True(src.isPlaying);
		NoExceptions();
	}

	[Fact]
	public void Audio_player_plays_its_clips_on_its_own_source_and_fades()
	{
		var src = Make<AudioSource>("Voice");
		src.playOnAwake = false;
		var ap = src.gameObject.AddComponent<AudioPlayer>();
		ap.clips = new[] {
			new AudioPlayer.Clip { clip = Clip("hello", 0.1f), name = "hello", volume = 0.5f },
			new AudioPlayer.Clip { clip = Clip("hum", 0.1f), name = "hum", loop = true },
		};
		// The private default index picks entry 1, the looping "hum", so it starts on its own
		// source on the first frame.
		Set(ap, "defaultClipIndex", 1);
		Frames(1);
		Assert.Same(src, Assert.Single(Sources()));
		Assert.Equal("hum", src.clip.name);
		Frames(20);
		Assert.True(ap.isPlaying);
		ap.Play("hello");
		// Playing by name applies that entry's volume of 0.5.
		Assert.Equal(0.5f, src.volume, 3);
		// Ten frames is about 0.2 s, past the 0.1 s non-looping clip.
		Frames(10);
		Assert.False(ap.isPlaying);
		ap.Play(1);
		// Judged by what follows, this is a 0.2 s fade from 0 to 1, so after 5 frames (0.1 s) the
		// volume is near 0.5.
		ap.Fade(0.2f, 0f, 1f);
		ap.Fade(1f, 1f, 0f);                        // ignored while fading
		Frames(5);
		Assert.InRange(src.volume, 0.3f, 0.7f);
		Frames(10);
		Assert.False(ap.isFading);
		Assert.Equal(1f, src.volume);
		UnityEngine.Object.Destroy(ap);
		Frames(1);
		Assert.True(src != null);                   // not the pool's source: left in place
		NoExceptions();
	}

	// ---- Debug tools ----

	static float ShownFps()
	{
		// Exactly one GUI line must start with "FPS:"; the rest of it is parsed with the invariant
		// culture.
		var s = Assert.Single(Host.GuiText, t => t.StartsWith("FPS:"));
		return float.Parse(s.Substring(4), CultureInfo.InvariantCulture);
	}

	[Fact]
	public void Fps_counter_shows_the_rate_of_the_frame_step()
	{
		var fps = Make<FPSCounter>("FPS");
		Frames(2);
		Assert.Equal(new[] { "15.00" }, Host.GuiText);
		// At the default step of about 0.02 s the counter settles at 50 frames a second.
		Frames(110);
		Assert.Equal(50f, ShownFps(), 1);
		// A 0.04 s step halves the rate to 25, both on screen and from GetFPS.
		Host.frameStep = 0.04f;
		Frames(60);
		Assert.Equal(25f, ShownFps(), 1);
		Assert.Equal(25f, fps.GetFPS(), 1);

		var off = Make<FPSCounter>("Off");
		// A counter that is switched off removes its own object within two frames.
		off.actived = false;
		Frames(2);
		Assert.True(off == null);
		NoExceptions();
	}

	[Fact]
	public void Manual_timer_counts_stop_freezes_and_start_restarts()
	{
		Make<GUIManualTimer>("Timer");
		// Fifty frames of about 0.02 s make about 1 s on the running timer.
		Frames(50);
		Assert.Equal("Stop", Host.GuiText[0]);
		Assert.InRange(float.Parse(Host.GuiText[1], CultureInfo.InvariantCulture), 0.95f, 1.01f);
		Host.ClickGuiButton("Stop");
		Frames(1);
		// After Stop the time text is frozen, and the button now reads Start.
		string frozen = Host.GuiText[1];
		Frames(30);
		Assert.Equal(new[] { "Start", frozen }, Host.GuiText);
		Host.ClickGuiButton("Start");
		// Start counts again from zero: ten frames read about 0.2 s.
		Frames(10);
		Assert.Equal("Stop", Host.GuiText[0]);
		Assert.InRange(float.Parse(Host.GuiText[1], CultureInfo.InvariantCulture), 0.17f, 0.21f);

		var idle = Make<GUIManualTimer>("Idle");
		idle.startAtStart = false;
		Frames(5);
		// Skip(2) drops the first timer's button and time, leaving the idle timer's "Start" and
		// "0".
		Assert.Equal(new[] { "Start", "0" }, Host.GuiText.Skip(2));
		NoExceptions();
	}

	[Fact]
	public void Leak_detector_lists_object_types_with_counts_most_first()
	{
		for (int i = 0; i < 3; i++) Make<BoxCollider>("Box" + i);
		Make<DetectLeaks>("Leaks");
		Frames(1);
		var lines = Host.GuiText;
		// Each line ends in ": count", so the number is read from after the last ": ".
		var counts = lines.Select(l => int.Parse(l.Substring(l.LastIndexOf(": ") + 2))).ToList();
		Assert.Equal(counts.OrderByDescending(c => c), counts);
		Assert.Contains("UnityEngine.BoxCollider: 3", lines);
		int all = Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Object)).Length;
		// The counts add up to every object Unity finds, so each object falls under exactly one
		// listed type.
		Assert.Equal(all, counts.Sum());
		NoExceptions();
	}

	static void AssertPng(string file, int w, int h)
	{
		byte[] b = File.ReadAllBytes(file);
		// The file must begin with the PNG signature.
		Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, b.Take(8));
		Assert.Equal("IHDR", System.Text.Encoding.ASCII.GetString(b, 12, 4));
		// The width is the big-endian 32-bit value at bytes 16 to 19, inside the IHDR chunk that
		// follows the 8-byte signature.
		Assert.Equal(w, (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19]);
		Assert.Equal(h, (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23]);
		Assert.Equal(2, b[25]);                     // RGB, as the snapshot's RGB24 texture
		// IHDR takes 25 bytes in total (length, type, 13 data bytes, CRC) starting at 8, so the
		// next chunk's length is at 33 and its type at 37.
		Assert.Equal("IDAT", System.Text.Encoding.ASCII.GetString(b, 37, 4));
		int n = (b[33] << 24) | (b[34] << 16) | (b[35] << 8) | b[36];
		var raw = new MemoryStream();
		// The check expects all image data in this single IDAT chunk, whose zlib data starts at
		// byte 41.
		using (var z = new System.IO.Compression.ZLibStream(new MemoryStream(b, 41, n), System.IO.Compression.CompressionMode.Decompress)) z.CopyTo(raw);
		// Each row holds one filter byte plus 3 bytes per pixel: 64 x 32 gives (64 x 3 + 1) x 32 =
		// 6176 bytes.
		Assert.Equal((w * 3 + 1) * h, raw.Length);
	}

	[Fact]
	public void F12_writes_a_png_of_the_set_size_beside_the_data_folder()
	{
		// The data folder is a child of dataDir, and the snapshot is expected in dataDir itself,
		// beside it.
		Host.dataPath = Path.Combine(dataDir, "Data");
		Directory.CreateDirectory(Host.dataPath);
		string file = Path.Combine(dataDir, "SavedScreen.png");
		var snap = Make<ScreenSnapshot>("Snapshot");
		// With no cameras given and none in the scene, F12 only logs "Can not find camera!" and
		// writes no file.
		snap.cams = new Camera[0];
		snap.width = 64;
		snap.height = 32;
		Frames(2);
		Host.PressKey(KeyCode.F12);
		Frames(2);
		Assert.Contains(Host.logLines, l => l.Contains("Can not find camera!"));
		Assert.False(File.Exists(file));

		// Once a Camera exists in the scene it is used, even though the cams array is still empty.
		var cam = Make<Camera>("Main");
		Host.PressKey(KeyCode.F12);
		Frames(2);
		AssertPng(file, 64, 32);
		// After the capture the camera's target texture and the active render texture are both
		// back to null.
		Assert.Null(cam.targetTexture);
		Assert.Null(RenderTexture.active);

		snap.width = 0;                             // zero: the screen's width
		Host.PressKey(KeyCode.F12);
		Frames(2);
		// A zero width takes the 800-pixel screen width, while the height stays 32.
		AssertPng(file, 800, 32);
		NoExceptions();
	}

	[Fact]
	public void Loggers_honour_their_level_and_the_conf_tags()
	{
		// Resets the conf's init flag and the logger registry so the tags below apply in this
		// test.
		SetStatic(typeof(GameLogConf), "isInited", false);
		((System.Collections.IList)GetStatic(typeof(GameLog), "loggers")).Clear();
		var conf = new GameObject("Conf");
		// The conf's tags are filled in while its object is inactive, so they are in place before
		// the component wakes on SetActive(true).
		conf.SetActive(false);
		conf.AddComponent<GameLogConf>().tags = new[] { new GameLogConf.Tag { tag = "Net", enabled = false }, new GameLogConf.Tag { tag = "UI", enabled = true } };
		conf.SetActive(true);

		var log = GameLog.GetLogger("Run");
		// Loggers are cached per tag, so the same name returns the same instance.
		Assert.Same(log, GameLog.GetLogger("Run"));
		// At warning level the debug and info lines of "Run" are dropped.
		GameLog.SetTagLevel("Run", GameLog.Level.Warning);
		log.d("d {0}", 1);
		log.i("i {0}", 2);
		log.w("w {0}", 3);
		log.e("e {0}", 4);
		// "Net" is disabled by the conf, so even its error line is dropped.
		GameLog.GetLogger("Net").e("net down");
		GameLog.GetLogger("UI").d("ui up");
		// A null tag logs under "Global".
		GameLog.GetLogger(null).i("plain");
		var lines = Host.logLines;
		Assert.DoesNotContain(lines, l => l.Contains("Run [debug]") || l.Contains("Run [info]") || l.Contains("net down"));
		Assert.Contains(lines, l => l.Contains("Run [warning]: w 3"));
		Assert.Contains(lines, l => l.Contains("Run [error]: e 4"));
		Assert.Contains(lines, l => l.Contains("UI [debug]: ui up"));
		Assert.Contains(lines, l => l.Contains("Global [info]: plain"));
		GameLog.SetTagEnabled("Net", true);
		GameLog.GetLogger("Net").e("net back");
		Assert.Contains(Host.logLines, l => l.Contains("Net [error]: net back"));

		// Only the first conf applies its tags.
		var later = new GameObject("Later");
		later.SetActive(false);
		later.AddComponent<GameLogConf>().tags = new[] { new GameLogConf.Tag { tag = "UI", enabled = false } };
		later.SetActive(true);
		// The second conf has woken and Init is called again, yet "UI" stays enabled.
		GameLogConf.Init();
		Assert.True(GameLog.GetLogger("UI").isEnabled);
		NoExceptions();
	}

	// ---- Animations and fades ----

	[Fact]
	public void Sprite_animation_steps_numbered_frames_at_its_rate_and_loops()
	{
		var sprite = Make<UISprite>("Sprite");
		var anim = sprite.gameObject.AddComponent<UISpriteAnimation>();
		anim.prefix = "run";
		anim.startIndex = 0;
		// Frame names are the prefix plus a two-digit index, run00 to run02.
		anim.endIndex = 2;
		// Ten frames a second gives 0.1 s a picture, so the three pictures loop every 0.3 s.
		anim.frameRate = 10;
		anim.isLoop = true;
		Set(anim, "autoPlay", true);
		var seen = new List<string>();
		for (int i = 0; i < 40; i++) {
			Frames(1);
			if (seen.Count == 0 || seen[seen.Count - 1] != sprite.spriteName) seen.Add(sprite.spriteName);
		}
		// 0.78 s after the start at 10 frames a second over a 0.3 s loop.
		Assert.Equal(new[] { "run00", "run01", "run02", "run00", "run01", "run02", "run00", "run01" }, seen);
		// Pause holds the frame; the clock runs on, so Resume jumps ahead by the paused time.
		anim.Pause();
		Frames(10);
		Assert.Equal("run01", sprite.spriteName);
		anim.Resume();
		Frames(8);
		// 0.78 + 0.2 paused + 0.16 = 1.14 s, and 1.14 mod 0.3 = 0.24 falls on the third picture.
		Assert.Equal("run02", sprite.spriteName);   // 1.14 s after the start, not 0.94

		// Once: timePerPic 0.25 s (4 a second), a 0.5 s delay, stops on its last frame.
		var once = Make<UISprite>("Once");
		var a2 = once.gameObject.AddComponent<UISpriteAnimation>();
		// This animation is given its sprite explicitly; the first one is not.
		a2.sprite = once;
		a2.prefix = "boom";
		a2.startIndex = 3;
		a2.endIndex = 4;
		a2.timePerPic = 0.25f;
		a2.delay = 0.5f;
		Set(a2, "autoPlay", true);
		// Twenty frames is about 0.4 s, still inside the 0.5 s delay.
		Frames(20);
		Assert.False(a2.IsPlaying());
		Frames(7);
		// About 0.54 s in, just past the delay, the first picture boom03 shows.
		Assert.Equal("boom03", once.spriteName);
		Frames(14);
		// About 0.82 s in, 0.32 s after the delay, past the 0.25 s mark, the second picture shows.
		Assert.Equal("boom04", once.spriteName);
		Frames(20);
		Assert.False(a2.IsPlaying());
		Assert.Equal("boom04", once.spriteName);
		NoExceptions();
	}

	static AnimationClip AnimClip(string name, float length)
	{
		var c = new AnimationClip();
		c.name = name;
		// Sets the clip length through reflection, so the test decides how long each clip plays.
		typeof(AnimationClip).GetProperty("length").SetValue(c, length);
		return c;
	}

	[Fact]
	public void Simple_animation_plays_its_clips_one_after_another()
	{
		var ani = Make<Animation>("Anim");
		ani.clips = new[] { AnimClip("open", 0.1f), AnimClip("wave", 0.2f) };
		var sua = ani.gameObject.AddComponent<SimpleUnityAnimation>();
		sua.names = new[] { "open", "wave" };
		sua.delay = 0.1f;
		// The 0.1 s delay means nothing plays after 3 frames (0.06 s) but "open" plays after 6
		// (0.12 s).
		Frames(3);
		Assert.False(ani.isPlaying);
		Frames(3);
		Assert.True(ani.IsPlaying("open"));
		Assert.False(ani.IsPlaying("wave"));
		// "wave" starts once "open" has run its 0.1 s, and "open" is no longer playing by then.
		Until(() => ani.IsPlaying("wave"), 10);
		Assert.False(ani.IsPlaying("open"));
		Frames(5);
		Assert.True(ani.IsPlaying("wave"));
		Until(() => !ani.isPlaying, 10);
		Frames(5);
		Assert.False(ani.isPlaying);
		NoExceptions();
	}

	static float Tint(WhiteInOut w)
	{
		// Reads the alpha of "_TintColor" on the cover plane's own material, not on the shared
		// coverMaterial.
		return ((GameObject)Get(w, "planeObject")).renderer.material.GetColor("_TintColor").a;
	}

	[Fact]
	public void White_in_and_out_fade_the_cover_run_the_action_and_remove_the_cover()
	{
		var cam = Make<Camera>("Camera");
		var w = cam.gameObject.AddComponent<WhiteInOut>();
		w.time = 0.5f;
		w.coverMaterial = new Material(Shader.Find("Particles/Additive"));
		Frames(1);
		int done = 0;
		// WhiteIn starts the cover fully opaque and fades it to clear, then runs the action once.
		w.WhiteIn(false, () => done++);
		var cover = (GameObject)Get(w, "planeObject");
		Assert.Same(cam.transform, cover.transform.parent);
		// Covers the view at the near plane: 0.3 x tan(30°) x 2 high, times the 800/480 aspect wide.
		Assert.Equal(0.3f, cover.transform.localPosition.z, 4);
		Assert.Equal(0.3464f, cover.transform.localScale.y, 3);
		Assert.Equal(0.5774f, cover.transform.localScale.x, 3);
		Assert.True(w.isPlaying);
		Assert.Equal(1f, Tint(w));
		Frames(12);
		Assert.InRange(Tint(w), 0.4f, 0.6f);
		// The shared cover material stays clear while the plane's copy fades.
		Assert.Equal(Color.clear, w.coverMaterial.GetColor("_TintColor"));
		// 27 frames, about 0.54 s, pass the 0.5 s fade, so the action has run once.
		Frames(14);
		Assert.Equal(1, done);
		Assert.False(w.isPlaying);
		Assert.True(Tint(w) <= 0f);
		Frames(2);
		// The cover plane is destroyed a frame or two after the fade ends.
		Assert.True(cover == null);

		Time.timeScale = 0f;
		// Time scale is zero here, yet this WhiteOut still climbs from 0 to about 0.5 in 12
		// frames.
		w.WhiteOut(true, () => done++);
		Assert.Equal(0f, Tint(w));
		Frames(12);
		Assert.InRange(Tint(w), 0.4f, 0.6f);
		Until(() => done == 2, 20);
		Assert.True(Tint(w) >= 1f);
		Frames(2);
		// After the cover is removed the field is cleared to null, not just left pointing at a
		// destroyed object.
		Assert.Null(Get(w, "planeObject"));

		// Disabled mid-fade: the cover goes and the action never runs.
		w.WhiteIn(true, () => done++);
		cover = (GameObject)Get(w, "planeObject");
		Frames(5);
		// Deactivating the camera's object mid-fade removes the cover, and done stays at 2.
		cam.gameObject.SetActive(false);
		Frames(40);
		Assert.True(cover == null);
		Assert.False(w.isPlaying);
		Assert.Equal(2, done);
		NoExceptions();
	}
}
