using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class BootTests : World
{
	/// <summary>
	/// Adds the Loading component and waits through Until until Loading has asked the host for a
	/// level, so callers can check which level it chose.
	/// </summary>
	static void Boot()
	{
		new GameObject("Loading").AddComponent<Loading>();
		Until(() => Host.lastLevelRequested != null);
	}

	[Fact]
	public void Boot_asks_for_main_then_shop_with_the_buy_hint_on_the_second_launch()
	{
		Boot();
		Assert.Equal("main", Host.lastLevelRequested);
		Assert.Contains(Host.logLines, l => l.Contains("StartWithAppKeyAndChannelId"));
		Assert.NotNull(NetData.Instance);
		Assert.False(ShopUI.hintBuy);
		Host.Quit();
		NoExceptions();

		// NewWorld keeps the data that Quit saved, so this second launch sees gameCount 2 and asks
		// for shop with the buy hint on, not main.
		NewWorld();
		Boot();
		Assert.Equal("shop", Host.lastLevelRequested);
		Assert.True(ShopUI.hintBuy);
		Assert.Equal(2, GameData.Instance.gameCount);
		NoExceptions();
	}

	[Fact]
	public void Boot_picks_touch_input_and_billing_on_Android_and_the_keyboard_without_billing_elsewhere()
	{
		// The first boot runs on the host's default platform, which this test treats as Android:
		// touch input and a non-null IAPStore config.
		Boot();
		Assert.IsType<InputSystemTouch>(GetStatic(typeof(InputSystem), "instance"));
		Assert.NotNull(GetStatic(typeof(IAPStore), "config"));

		NewWorld();
		// This is set after NewWorld, so only this boot runs as a Windows player.
		Host.platform = RuntimePlatform.WindowsPlayer;
		Boot();
		Assert.IsType<InputSystemKeyboard>(GetStatic(typeof(InputSystem), "instance"));
		Assert.Null(GetStatic(typeof(IAPStore), "config"));
		Assert.Equal("main", Host.lastLevelRequested);
		NoExceptions();
	}

	// ---- Saved data ----

	// A new process of the game on the same data folder: statics forgotten, Main woken again.
	void Relaunch()
	{
		NewWorld();
		Main.Instance.Init();
	}

	[Fact]
	public void Saved_data_written_on_pause_and_on_quit_is_read_back_by_a_new_process()
	{
		Main.Instance.Init();
		var g = GameData.Instance;
		string id = g.playerId;
		g.coins = 1234; g.whistles = 7; g.highestScore = 999; g.roleName = "Bruno";
		g.AddPurchasedRole("Bruno");
		g.GetRoleData("Bruno").level = 4;
		g.soundVolume = 0.25f; g.musicVolume = 0.75f;
		g.gameCount = 5; g.totalPlayCount = 11; g.playCount = 2; g.needUnlock = true; g.unlocked = true;
		// Only the pause writes these values; the relaunch below reads them back without a Quit in
		// between.
		Host.Pause(true);

		Relaunch();
		g = GameData.Instance;
		Assert.Equal(id, g.playerId);
		// playCount was set to 2 but comes back as 0, while the other five counters keep the
		// values set above.
		Assert.Equal(new[] { 1234, 7, 999, 5, 11, 0 }, new[] { g.coins, g.whistles, g.highestScore, g.gameCount, g.totalPlayCount, g.playCount });
		Assert.Equal("Bruno", g.roleName);
		// Kevin:1 is owned from the first launch, so Bruno's purchase is listed after it.
		Assert.Equal(new[] { "Kevin:1", "Bruno:4" }, g.purchasedRoles.ConvertAll(r => r.name + ":" + r.level));
		Assert.True(g.needUnlock && g.unlocked);
		Assert.Equal(0.25f, g.soundVolume);
		Assert.Equal(0.75f, g.musicVolume);
		// On launch the saved volumes are also applied to AudioManager: music to backgroundVolume
		// and sound to effectVolume.
		Assert.Equal(0.75f, AudioManager.backgroundVolume);
		Assert.Equal(0.25f, AudioManager.effectVolume);

		g.coins = 50; g.unlocked = false; g.GetRoleData("Kevin").level = 10;
		bool quitSeen = false;
		Main.Instance.onQuit += (s, e) => quitSeen = true;
		Frames(1);
		// Quit raises onQuit, clears NetData.Instance and keeps the edits made after the relaunch,
		// which the next relaunch reads back: 50 coins, unlocked false, Kevin at level 10.
		Host.Quit();
		Assert.True(quitSeen);
		Assert.Null(NetData.Instance);
		Relaunch();
		Assert.Equal(50, GameData.Instance.coins);
		Assert.False(GameData.Instance.unlocked);
		Assert.Equal(10, GameData.Instance.GetRoleData("Kevin").level);
		NoExceptions();
	}

	[Fact]
	public void A_first_launch_owns_the_default_role_and_keeps_its_player_id_only_once_saved()
	{
		var g = GameData.Instance;
		Assert.Equal("Kevin", g.roleName);
		Assert.Equal(new[] { "Kevin:1" }, g.purchasedRoles.ConvertAll(r => r.name + ":" + r.level));
		Assert.Equal(new[] { 0, 3 }, new[] { g.coins, g.whistles });
		Assert.Equal(1f, g.soundVolume);
		Assert.Equal(0.5f, g.musicVolume);
		// A bought role starts at its configured level; a second purchase changes nothing.
		g.AddPurchasedRole("Persie");
		Assert.Equal(3, g.GetRoleData("Persie").level);
		g.GetRoleData("Persie").level = 5;
		g.AddPurchasedRole("Persie");
		Assert.Equal(new[] { "Kevin:1", "Persie:5" }, g.purchasedRoles.ConvertAll(r => r.name + ":" + r.level));
		string first = g.playerId;
		Assert.False(string.IsNullOrEmpty(first));

		// Nothing was saved, so the new process gets a new player id and has lost the Persie
		// purchase.
		NewProcess();
		Assert.NotEqual(first, GameData.Instance.playerId);
		Assert.False(GameData.Instance.IsRolePurchased("Persie"));
		string second = GameData.Instance.playerId;
		// The id survives into the next process only after this Save and the PlayerPrefs flush.
		GameData.Instance.Save();
		PreviewLabs.PlayerPrefs.Flush();
		NewProcess();
		Assert.Equal(second, GameData.Instance.playerId);
	}

	// ---- Factory configuration ----

	readonly List<string> appFiles = new List<string>();

	void WriteAppFile(string name, string text)
	{
		// factorys.xml and its includes are read from this folder; each path is recorded so
		// Dispose can delete it.
		string path = Path.Combine(Utility.appPath, name);
		appFiles.Add(path);
		File.WriteAllText(path, text);
	}

	public override void Dispose()
	{
		foreach (var f in appFiles) File.Delete(f);
		// Clears any GameConfig path override a test set, such as NoSuchConfig in the Configs
		// test.
		Configs<GameConfig>.SetResPath(null);
		base.Dispose();
	}

	/// <summary>
	/// The Resources stub returns component T on the prefab root and caches each file, so repeated
	/// loads give the same object that FactoryManager hands out.
	/// </summary>
	static UnityEngine.Object Prefab<T>(string path) where T : Component { return Resources.Load(path, typeof(T)); }

	[Fact]
	public void Factorys_xml_beside_the_app_overrides_one_factory_path_of_the_built_in_map()
	{
		// Built-in map: the game's factories are the components of their prefabs.
		Role persie = RoleFactory.Create("Persie", new Vector3(2, 0, 5), Quaternion.identity);
		Assert.Equal("Persie", persie.roleName);
		Assert.Equal(new Vector3(2, 0, 5), persie.transform.position);
		Assert.Same(Prefab<RoleFactory>("Factorys/RoleFactory"), FactoryManager.Get<RoleFactory>());

		// Maps RoleFactory to the SceneFactory prefab; after NewProcess the other names still
		// resolve to their built-in paths.
		WriteAppFile("factorys.xml", "<?xml version=\"1.0\"?>\n<Factorys>\n\t<!-- roads as roles -->\n\t<Node name=\"RoleFactory\" path=\"Factorys/SceneFactory\"/>\n</Factorys>");
		NewProcess();
		Assert.Same(Prefab<SceneFactory>("Factorys/SceneFactory"), FactoryManager.Get("RoleFactory"));
		Assert.Same(Prefab<SceneObjectFactory>("Factorys/SceneObjectFactory"), FactoryManager.Get<SceneObjectFactory>());
		Assert.Same(Prefab<LevelGroupFactory>("Factorys/LevelGroupFactory"), FactoryManager.Get(typeof(LevelGroupFactory)));
		NoExceptions();
	}

	[Fact]
	public void Factory_includes_resolve_resources_and_files_in_the_app_folder_and_bad_xml_names_the_file()
	{
		// The File include pulls boot-more.xml from the same folder, and the include of type Other
		// does not stop that mapping from applying.
		WriteAppFile("factorys.xml", "<Factorys><Include type=\"File\" path=\"boot-more.xml\"/><Include type=\"Other\" path=\"x\"/></Factorys>");
		WriteAppFile("boot-more.xml", "<Factorys><Node name=\"RoleFactory\" path=\"Factorys/SceneFactory\"/></Factorys>");
		Assert.Same(Prefab<SceneFactory>("Factorys/SceneFactory"), FactoryManager.Get("RoleFactory"));
		// An include without a type is a Resources include: the built-in map comes back.
		FactoryManager.Instance.LoadConfigFromString("<Factorys><Include path=\"factorys\"/></Factorys>");
		Assert.Same(Prefab<RoleFactory>("Factorys/RoleFactory"), FactoryManager.Get("RoleFactory"));
		// A name never mapped is loaded as a Resources path; a missing one fails plainly.
		Assert.Same(Prefab<SceneFactory>("Factorys/SceneFactory"), FactoryManager.Get("Factorys/SceneFactory"));
		var e = Assert.Throws<InvalidOperationException>(() => FactoryManager.Get("NoSuchFactory"));
		Assert.Contains("NoSuchFactory", e.Message);
		// Pointing a factory at a path with no prefab also throws instead of returning null.
		RoleFactory.SetResPath("Factorys/Missing");
		Assert.Throws<InvalidOperationException>(() => RoleFactory.Create("Kevin", Vector3.zero, Quaternion.identity));

		// The Node tag is never closed, so the new process fails on its first
		// FactoryManager.Instance with a message that names the file.
		WriteAppFile("factorys.xml", "<Factorys><Node name=\"RoleFactory\" path=\"a\"></Factorys>");
		NewProcess();
		e = Assert.Throws<InvalidOperationException>(() => FactoryManager.Instance);
		Assert.Contains("factorys.xml", e.Message);
	}

	/// <summary>
	/// Counts Init and Release calls so the test can see when FactoryManager starts and drops a
	/// factory.
	/// </summary>
	class Fac : FactoryManager.Factory
	{
		public int inits, releases;
		public void Init() { inits++; }
		public void Release() { releases++; }
	}

	class Maker : FactoryManager.FactoryCreator
	{
		public readonly List<Fac> made = new List<Fac>();
		public FactoryManager.Factory Create() { var f = new Fac(); made.Add(f); return f; }
	}

	[Fact]
	public void Factory_sources_rank_instance_then_creator_then_path_and_a_change_releases_the_old_one()
	{
		var fm = FactoryManager.Instance;
		var maker = new Maker();
		// Registering a creator makes nothing yet. The first Get creates and inits one factory,
		// and later Gets reuse it.
		fm.RegisterFactory("Pool", maker);
		Assert.Empty(maker.made);
		var a = (Fac)FactoryManager.Get("Pool");
		Assert.Same(a, FactoryManager.Get("Pool"));
		Assert.Single(maker.made);
		Assert.Equal(1, a.inits);

		var given = new Fac();
		// An instance outranks the creator, so registering it releases a and inits the given
		// instance. Registering the same instance again inits nothing.
		fm.RegisterFactory("Pool", given);
		Assert.Equal(1, a.releases);
		Assert.Equal(1, given.inits);
		fm.RegisterFactory("Pool", given);
		Assert.Equal(1, given.inits);
		Assert.Same(given, FactoryManager.Get("Pool"));

		// A new path releases the instance; the creator still wins over the path.
		fm.RegisterFactory("Pool", "Factorys/SceneFactory");
		Assert.Equal(1, given.releases);
		var b = (Fac)FactoryManager.Get("Pool");
		Assert.Equal(2, maker.made.Count);
		Assert.Equal(1, b.inits);
		// Removing the creator releases b, leaving only the path, so Pool resolves to the
		// SceneFactory prefab component.
		fm.RegisterFactory("Pool", (FactoryManager.FactoryCreator)null);
		Assert.Equal(1, b.releases);
		Assert.Same(Prefab<SceneFactory>("Factorys/SceneFactory"), FactoryManager.Get("Pool"));

		var c = new Fac();
		fm.RegisterFactory("Other", c);
		// Release releases c and drops the manager; the next Instance is a new manager that maps
		// RoleFactory from the built-in map again.
		fm.Release();
		Assert.Equal(1, c.releases);
		Assert.NotSame(fm, FactoryManager.Instance);
		Assert.Same(Prefab<RoleFactory>("Factorys/RoleFactory"), FactoryManager.Get("RoleFactory"));
	}

	// ---- Analytics ----

	class Pointer : UIEventGenerator
	{
		/// <summary>
		/// A mouse-like source with no touches, touch id -1, zero position and motion and no UI
		/// camera, which is enough for the button calls in Click.
		/// </summary>
		public bool isTouch { get { return false; } }
		public int touchCount { get { return 0; } }
		public int currentTouchID { get { return -1; } }
		public Vector2 mousePosition { get { return Vector2.zero; } }
		public Vector2 mouseDelta { get { return Vector2.zero; } }
		public UICamera uiCamera { get { return null; } }
	}

	static UIButton Button(string name, Transform parent)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		go.AddComponent<BoxCollider>();
		return go.AddComponent<UIButton>();
	}

	static void Click(UIButton b)
	{
		// Sends press, release and release-as-button, in that order, as one click.
		var p = new Pointer();
		b.OnUIMouseDown(p, 0);
		b.OnUIMouseUp(p, 0);
		b.OnUIMouseUpAsButton(p, 0);
	}

	[Fact]
	public void Analytics_calls_of_boot_session_and_a_paid_gift_pack_reach_the_log()
	{
		BuyPanel panel = null;
		UIButton buy = null;
		// Runs when the booted level loads and builds what the purchase needs: an UmengManager and
		// a BuyPanel with one entity, a back button and a hidden failure hint.
		Host.onLevelLoaded = level => {
			Make<UmengManager>("Umeng");
			panel = Make<BuyPanel>("BuyPanel");
			var entity = Make<UIBuyEntity>("Entity", panel.transform);
			entity.sprite = Make<UISprite>("Sprite", entity.transform);
			entity.buyButton = buy = Button("Buy", entity.transform);
			panel.entities = new[] { entity };
			panel.backButton = Button("Back", panel.transform);
			panel.failedHint = Make<PayFailedHint>("Hint", panel.transform);
			panel.failedHint.gameObject.SetActive(false);
		};
		Boot();
		Frames(3);
		// This pause and resume produce the onPause line and the second onResume line expected
		// below.
		Host.Pause(true);
		Host.Pause(false);
		// Makes the next MMPay payment succeed, so the click pays and adds the 20000 coins checked
		// below.
		com.evlatra.MMPay.NextPayResult = "Success";
		int coins = GameData.Instance.coins;
		Click(buy);
		Until(() => GameData.Instance.coins != coins, 20);
		Host.Quit();

		var umeng = Host.logLines.FindAll(l => l.StartsWith("Log: Umeng: "));
		// Expected order: start and logging at boot, the first resume, the pause and resume pair,
		// then the pay and whistle bonus from the purchase, and the kill line on Quit.
		Assert.Equal(new[] {
			"StartWithAppKeyAndChannelId(YOUR_UMENG_APP_KEY, 移动MM)", "SetLogEnabled(True)",
			"onResume(YOUR_UMENG_APP_KEY, 移动MM)", "onPause()", "onResume(YOUR_UMENG_APP_KEY, 移动MM)",
			"GA.Pay(2, 移动, 20000)", "GA.Bonus(whistles, 10, 0, Source2)", "onKillProcess()" },
			umeng.ConvertAll(l => l.Substring("Log: Umeng: ".Length)));
		Assert.Equal(coins + 20000, GameData.Instance.coins);
		NoExceptions();
	}

	// ---- Timers ----

	[Fact]
	public void Timers_delays_and_spin_follow_scaled_or_real_time_as_each_chooses()
	{
		Frames(1);
		// Each frame is 0.02 s of real time. With timeScale 0.5, the 50 frames below make scaled
		// time 0.5 and real time 1.0, and one frame adds 0.01 scaled and 0.02 real.
		Time.timeScale = 0.5f;
		var scaled = new UnityTimer(false);
		var real = new UnityTimer(true);
		var rt = new RealTimer();
		var fired = new List<string>();
		DelayActor.Create<string>(s => fired.Add(s), "done", 0.5f);
		var now = Make<DelayDestroy>("Now");
		var later = Make<DelayDestroy>("Later");
		later.delay = 0.3f;
		var never = Make<DelayDestroy>("Never");
		never.delay = -1f;
		var spinGo = new GameObject("Spin");
		spinGo.SetActive(false);
		var spin = spinGo.AddComponent<UISpin>();
		spin.interval = 0.2f;
		spin.delta = 30f;
		spinGo.SetActive(true);
		// Enabling the spinner turns it one step at once, so it is at 30 degrees before any frame.
		Assert.Equal(30f, spin.transform.eulerAngles.z, 3);

		Frames(1);
		Assert.True(now == null);
		// After 40 frames scaled time is 0.4, short of the 0.5 s delay, but the 0.3 s DelayDestroy
		// has already fired.
		Frames(39);
		Assert.Empty(fired);
		Assert.True(later == null);
		Frames(10);
		Assert.Equal(0.5f, scaled.time, 3);
		Assert.Equal(1f, real.time, 3);
		Assert.Equal(0.01f, scaled.deltaTime, 4);
		Assert.Equal(0.02f, real.deltaTime, 4);
		// RealTimer measures from its creation: 50 frames of 0.02 s give 1.0.
		rt.Update();
		Assert.Equal(1f, rt.deltaTime, 3);
		// Spin follows scaled time: 30 at enable plus steps at 0.2 and 0.4 scaled seconds gives
		// 90.
		Assert.Equal(90f, spin.transform.eulerAngles.z, 2);
		Frames(5);
		// Five more frames bring scaled time to 0.55, past the 0.5 delay; the DelayActor then
		// fires and is gone.
		Assert.Equal(new[] { "done" }, fired);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(DelayActor)));

		// Paused: scaled time and everything on it stops, real time goes on.
		Time.timeScale = 0f;
		// 100 paused frames add 2.0 real seconds (1.1 to 3.1) and no scaled time. RealTimer's
		// delta since its Update at 1.0 is 2.1.
		Frames(100);
		Assert.Equal(0.55f, scaled.time, 3);
		Assert.Equal(3.1f, real.time, 3);
		rt.Update();
		Assert.Equal(2.1f, rt.deltaTime, 3);
		Assert.Equal(90f, spin.transform.eulerAngles.z, 2);
		Assert.True(never != null);
		// Re-enabling the spinner restarts it with an immediate step.
		spinGo.SetActive(false);
		spinGo.SetActive(true);
		// The restart step gives 90 + 30 = 120 even while paused.
		Assert.Equal(120f, spin.transform.eulerAngles.z, 2);
		Time.timeScale = 1f;
		Frames(15);
		// 15 frames at timeScale 1 are 0.3 s, which holds one 0.2 s interval after the restart:
		// 150.
		Assert.Equal(150f, spin.transform.eulerAngles.z, 2);
		NoExceptions();
	}

	class Owner : MonoBehaviour { }

	[Fact]
	public void CoroutineWorker_runs_nested_routines_inline_refuses_a_second_start_and_stops()
	{
		var log = new List<string>();
		IEnumerator Inner() { log.Add("in1"); yield return new WaitForSeconds(0.1f); log.Add("in2"); }
		// Outer yields Inner itself, so the worker runs Inner inline and resumes Outer as soon as
		// Inner ends.
		IEnumerator Outer() { log.Add("out1"); yield return Inner(); log.Add("out2"); yield return null; log.Add("out3"); }
		var owner = Make<Owner>("Owner");
		// The constructor starts the routine at once, running out1 and in1 before the first wait.
		var w = new CoroutineWorker(owner, Outer(), "data");
		Assert.Equal(new[] { "out1", "in1" }, log);
		Assert.True(w.isRunning);
		Assert.Equal("data", w.userData);
		Assert.False(w.Start(Outer()));
		// The test expects the 0.1 s wait to end on the fifth frame, when in2 and out2 run
		// together. The yield of null then holds out3 back one more frame.
		Frames(4);
		Assert.Equal(2, log.Count);
		Frames(1);
		Assert.Equal(new[] { "out1", "in1", "in2", "out2" }, log);
		Frames(1);
		Assert.Equal("out3", log[4]);
		Assert.False(w.isRunning);

		log.Clear();
		Assert.True(w.Start(Outer()));
		// Stop ends the routine after its first step, so no lines appear during the ten frames
		// that follow.
		w.Stop();
		Assert.False(w.isRunning);
		Frames(10);
		Assert.Equal(new[] { "out1", "in1" }, log);
		Assert.True(w.Start(Outer()));
		Frames(10);
		Assert.Equal(new[] { "out1", "in1", "out1", "in1", "in2", "out2", "out3" }, log);
		Assert.False(w.isRunning);
	}

	/// <summary>
	/// No resource exists under this type's name, so its Instance falls back to an empty object.
	/// </summary>
	public class MissingCfg : Configs<MissingCfg> { }

	[Fact]
	public void Configs_load_by_type_name_or_set_path_and_fall_back_to_a_kept_empty_object()
	{
		Assert.Same(Resources.Load("GameConfig", typeof(GameConfig)), Configs<GameConfig>.Instance);
		var empty = MissingCfg.Instance;
		Assert.Equal("MissingCfg", empty.name);
		Assert.Same(empty, MissingCfg.Instance);
		// The empty fallback is kept alive across a level load.
		Application.LoadLevel("main");
		Frames(1);
		Assert.True(empty != null);

		Host.Reset();
		// After a Host reset, a path with no resource gives a new empty GameConfig named after the
		// type, not the loaded asset.
		Configs<GameConfig>.SetResPath("NoSuchConfig");
		var fallback = Configs<GameConfig>.Instance;
		Assert.NotSame(Resources.Load("GameConfig", typeof(GameConfig)), fallback);
		Assert.Equal("GameConfig", fallback.name);
	}
}
