/*
 * Drives the run scene end to end: Lay builds the objects main_scene would hold, Start lays them
 * and waits for the role to land, and each test then feeds keys, touches and swipes through Host
 * while stepping frames, checking the role, SceneData, the camera, the UI and the sounds. Button
 * and Tap convert between UI positions and screen touches relative to the UI camera, and Die and
 * Relive drive the death and relive loop, with Host.onLevelLoaded re-laying the scene whenever
 * main_scene reloads. The fields uiCam and main are set by Lay and read by the helpers and tests,
 * so Lay must run before them.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

// The run (main_scene): laid out as its scene would be, then driven frame by frame.
public class RunTests : World
{
	/// <summary>
	/// Set by Lay; every button position and tap is measured from this transform.
	/// </summary>
	Transform uiCam;
	MainScene main;

	// main_scene: the camera (CameraSystem, WhiteInOut), the run's UI under a UI camera whose buttons
	// take touches, the music, the action system, the role's start and MainScene pointing at them.
	void Lay()
	{
		var camGo = new GameObject("Main Camera");
		// Tagged so that lookups of the main camera find this object.
		camGo.tag = "MainCamera";
		camGo.AddComponent<Camera>();
		var camera = camGo.AddComponent<CameraSystem>();
		var white = camGo.AddComponent<WhiteInOut>();
		white.time = 0.5f;
		white.coverMaterial = new Material(Shader.Find("Particles/Additive"));

		uiCam = UiCamera().transform;
		// Buttons are placed relative to this position, so it must be fixed before the first
		// Button call.
		uiCam.position = new Vector3(0, 1000, 0);

		var sceneUI = Make<SceneUI>("SceneUI", uiCam);
		var t = sceneUI.transform;
		sceneUI.anchor = t;
		sceneUI.scoreLabel = Make<UIIntLabel>("Score", t);
		sceneUI.coinCountLabel = Make<UIIntLabel>("Coins", t);
		sceneUI.coinLabelBG = Make<UISprite>("CoinsBG", t);
		sceneUI.coinMulLabel = Make<UIFloatLabel>("CoinMul", t);
		sceneUI.waterBar = Make<UIWaterBar>("WaterBar", t);
		sceneUI.waterBar.valueSprite = Make<UIFilledSprite>("Value", sceneUI.waterBar.transform);
		var warning = sceneUI.waterWarning = Make<WaterWarning>("WaterWarning", t);
		warning.warningRenderer = warning.gameObject.AddComponent<MeshRenderer>();
		// The warning starts hidden; the water warning test expects it to stay off until water
		// runs low.
		warning.warningRenderer.enabled = false;
		warning.warningClip = AudioClip.Create("warning", 44100, 1, 44100, false);
		// 350, 200 from the centre of the 800 x 480 screen puts the pause button near the top
		// right, at pixel 750, 440.
		sceneUI.pauseButton = Button("Pause", t, 350, 200);

		// Panels are made inactive, so they start hidden until the run shows them.
		var restart = sceneUI.restartPanel = Panel<UIRestartPanel>("RestartPanel", t);
		restart.reliveButton = Button("Relive", restart.transform, -100, 0);
		restart.restartButton = Button("Restart", restart.transform, 100, 0);
		restart.restWhistlesLabel = Make<UIIntLabel>("Rest", restart.transform);
		restart.requiredWhistlesLabel = Make<UIIntLabel>("Required", restart.transform);

		var pause = sceneUI.pausePanel = Panel<UIPausePanel>("PausePanel", t);
		pause.backButton = Button("Back", pause.transform, -100, -100);
		pause.quitButton = Button("Quit", pause.transform, 100, -100);

		var countdown = sceneUI.countdown = Panel<UIResumeCountdown>("Countdown", t);
		countdown.label = Make<UIIntLabel>("Digit", countdown.transform);
		countdown.soundClip = AudioClip.Create("tick", 4410, 1, 44100, false);
		countdown.endClip = AudioClip.Create("go", 4410, 1, 44100, false);

		// This dialog stays in the scene as the prefab; tests tell the shown copy apart by
		// excluding this instance.
		var dialog = sceneUI.confirmDialogPrefab = Panel<ConfirmDialog>("ConfirmDialog", t);
		dialog.yesButton = Button("Yes", dialog.transform, -100, 100);
		dialog.noButton = Button("No", dialog.transform, 100, 100);

		var unlock = Panel<UnlockPanel>("UnlockPanel", t);
		unlock.continueButton = Button("Continue", unlock.transform, -200, -200);
		unlock.unlockButton = Button("Unlock", unlock.transform, 200, -200);

		var bgm = Make<BGMPlayer>("BGM");
		// 441000 samples at 44100 a second is a 10 s music clip.
		bgm.clips = new[] { AudioClip.Create("bgm", 441000, 1, 44100, false) };
		bgm.fadeTime = 0.2f;

		main = Make<MainScene>("MainScene");
		main.sceneUI = sceneUI;
		main.bgm = bgm;
		main.cameraSystem = camera;
		main.actionSystem = Make<ActionSystem>("ActionSystem");
		main.sceneManager = SceneManager.Instance;
		main.rolePosition = new GameObject("RolePosition").transform;
		// The role starts half a unit above the origin.
		main.rolePosition.position = new Vector3(0, 0.5f, 0);
		main.whiteInOut = white;
		main.unlockPanel = unlock;
	}

	static T Panel<T>(string name, Transform parent) where T : Component
	{
		// The component is added on an inactive object, so it exists before the object ever wakes.
		return Inactive(name, parent).AddComponent<T>();
	}

	// A button (x, y) pixels from the screen centre of the UI camera.
	UIButton Button(string name, Transform parent, float x, float y)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		// Ten units in front of the UI camera, inside its view, with one world unit taken as one
		// pixel by Tap.
		go.transform.position = uiCam.position + new Vector3(x, y, 10);
		go.AddComponent<BoxCollider>().size = new Vector3(60, 60, 1);
		return go.AddComponent<UIButton>();
	}

	void Tap(UIButton b)
	{
		Vector3 d = b.transform.position - uiCam.position;
		// Turns the world offset into pixels from the screen centre: the pause button at 350, 200
		// becomes 750, 440 on an 800 x 480 screen.
		var p = new Vector2(Screen.width / 2 + d.x, Screen.height / 2 + d.y);
		Touch(p, TouchPhase.Began);
		Touch(p, TouchPhase.Ended);
	}

	static void Swipe(Vector2 from, Vector2 delta)
	{
		Touch(from, TouchPhase.Began);
		// One moved touch carrying the whole delta is held for a frame between the begin and end
		// touches.
		Host.SetTouches(new Touch(0, from + delta, delta, TouchPhase.Moved));
		Frames(1);
		Touch(from + delta, TouchPhase.Ended);
	}

	/// <summary>
	/// Throws unless exactly one Role exists.
	/// </summary>
	static Role role { get { return All<Role>().Single(); } }
	static SceneData data { get { return SceneData.Instance; } }
	static Vector3 Pos(Role r) { return r.transform.position; }
	static GameObject Put(string name, Vector3 at) { return SceneObjectFactory.Create(name, at, Quaternion.identity); }
	/// <summary>
	/// FindObjectsOfType returns only active objects, so hidden panels and disabled objects are
	/// left out.
	/// </summary>
	static T[] All<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

	// Starts the run and lets the role land and pick its group.
	Role Start(RuntimePlatform platform = RuntimePlatform.Android)
	{
		// Android is the default, so input comes from touches; the WindowsPlayer runs use keys.
		Host.platform = platform;
		Lay();
		// Waits until exactly one role exists and its motor reports it is on the ground.
		Until(() => All<Role>().Length == 1 && role.motor.grounded);
		return role;
	}

	[Fact]
	public void Run_counts_distance_loads_segments_and_groups_then_dies_of_thirst()
	{
		var r = Start();
		Assert.Equal("Kevin", r.roleName);
		// The run lays out three load triggers from the start.
		Assert.Equal(3, All<SceneLoadTrigger>().Length);
		Until(() => GameObject.Find("LevelGroup0") != null || GameObject.Find("LevelGroup1") != null);
		var group = GameObject.Find("LevelGroup0") ?? GameObject.Find("LevelGroup1");
		// The first group comes from type -1 and sits where its record is.
		Assert.Contains(All<LevelGroupRecord>(), rec => rec.typeID == -1 && rec.transform.position == group.transform.position);
		Assert.True(group.transform.childCount > 0);

		// d0 is the distance already counted when z0 is read, so the role moves about 30 - d0
		// before the distance reaches 30.
		float z0 = Pos(r).z, d0 = data.distance;
		Until(() => data.distance >= 30);
		Assert.InRange(Pos(r).z - z0, 29f - d0, 31f - d0);
		Assert.Equal(0f, Pos(r).x, 3);
		// Score is 30 m of running plus every coin picked up along the way.
		Assert.Equal(30 * GameConfig.ScorePerMeter + data.coins * GameConfig.CoinScore, data.score);
		Assert.Equal(100 - 30 * GameConfig.WaterPerMeter, data.water, 3);
		var cam = main.cameraSystem.transform.position;
		Assert.Equal(Pos(r).z + main.cameraSystem.offset.z, cam.z, 3);

		// Past the load trigger at 50: segment 2 comes ahead with its water bottle, -1 goes behind.
		Until(() => Pos(r).z > 66);
		Frames(2);
		// Segment 2 starts at z 200 and brings its water bottle with it.
		Assert.Contains(All<WaterBottle>(), b => Mathf.Approximately(b.transform.position.z, 200));
		Assert.Equal(new[] { 0f, 100f, 200f }, All<Transform>().Where(x => x.parent == null && x.name.StartsWith("Road"))
			.Select(x => x.position.z).OrderBy(z => z));
		Assert.True(group == null, "the group goes once the activator leaves its record");

		// Just above zero, so the next metres of thirst kill the role.
		data.water = 0.05f;
		Until(() => Player.Instance.isDead);
		Frames(30);
		Assert.True(r.ani.IsPlaying("dead_water"));
		float zDead = Pos(r).z;
		Frames(10);
		// A dead role no longer moves forward.
		Assert.Equal(zDead, Pos(r).z, 3);
		Assert.True(main.sceneUI.restartPanel.gameObject.activeSelf);
		// The first relive costs one whistle, against the default count.
		Assert.Equal(1, main.sceneUI.restartPanel.requiredWhistlesLabel.number);
		Assert.Equal(GameConfig.DefaultWhistlesCount, main.sceneUI.restartPanel.restWhistlesLabel.number);
		NoExceptions();
	}

	float Sway(Role r) { return main.cameraSystem.transform.position.x - Pos(r).x; }

	[Fact]
	public void Arrow_keys_change_lane_jump_and_roll_and_the_edge_lane_blocks_with_a_shake()
	{
		// WindowsPlayer makes the run read arrow keys instead of swipes.
		var r = Start(RuntimePlatform.WindowsPlayer);
		var cc = r.GetComponent<CharacterController>();
		Host.PressKey(KeyCode.RightArrow);
		Frames(30);
		// A lane change moves the role 2 units, and the camera ends directly behind it again.
		Assert.Equal(2f, Pos(r).x, 3);
		Assert.Equal(0f, Sway(r), 3);

		// Already in the right edge lane, a second right press does not move the role but shakes
		// the camera for a moment.
		Host.PressKey(KeyCode.RightArrow);
		Frames(2);
		Assert.NotEqual(0f, Sway(r), 2);
		Frames(30);
		Assert.Equal(2f, Pos(r).x, 3);
		Assert.Equal(0f, Sway(r), 3);

		float ground = Pos(r).y;
		Host.PressKey(KeyCode.UpArrow);
		Frames(10);
		Assert.False(r.motor.grounded);
		Assert.True(Pos(r).y > ground + 1f);
		Until(() => r.motor.grounded, 100);
		Assert.Equal(ground, Pos(r).y, 2);

		Host.PressKey(KeyCode.DownArrow);
		Frames(2);
		// Rolling shrinks the controller to the roll height.
		Assert.Equal(r.rollHeight, cc.height);
		Assert.True(r.ani.IsPlaying("roll"));
		Frames(60);
		// After the roll the controller is back to a height of 1.8 centred at 0.8.
		Assert.Equal(1.8f, cc.height);
		Assert.Equal(new Vector3(0, 0.8f, 0), cc.center);
		Assert.False(Player.Instance.isDead);
		NoExceptions();
	}

	[Fact]
	public void Swipes_past_the_minimum_distance_change_lane_and_a_reject_box_blocks()
	{
		var r = Start();
		// The minimum swipe in pixels scales by dpi / 160, so on a 160 dpi screen it equals the
		// configured dp value.
		float min = GameConfig.MinDistanceInDp * Screen.dpi / 160f;
		var at = new Vector2(400, 240);
		// The reject box sits in the right lane, so the right swipe that follows is refused with a
		// shake.
		Put("RejectBox", new Vector3(2, 0, Pos(r).z - 2));
		Swipe(at, new Vector2(min + 5, 0));
		Assert.NotEqual(0f, Sway(r), 2);
		Frames(30);
		Assert.Equal(0f, Pos(r).x, 3);

		// Five pixels short of the minimum is ignored.
		Swipe(at, new Vector2(-(min - 5), 0));
		Frames(30);
		Assert.Equal(0f, Pos(r).x, 3);
		// A left swipe with a small vertical part still counts as horizontal.
		Swipe(at, new Vector2(-(min + 5), 10));
		Frames(30);
		Assert.Equal(-2f, Pos(r).x, 3);

		float ground = Pos(r).y;
		// An upward swipe past the minimum makes the role jump.
		Swipe(at, new Vector2(0, min + 5));
		Frames(5);
		Assert.True(Pos(r).y > ground + 0.2f);
		Assert.False(Player.Instance.isDead);
		NoExceptions();
	}

	static bool Sounding(string clip)
	{
		return All<AudioSource>().Any(a => a.isPlaying && a.clip != null && a.clip.name == clip);
	}

	[Fact]
	public void Coin_whistle_and_water_bottle_in_the_lane_are_picked_up()
	{
		var r = Start();
		int score = data.score, whistles = data.whistles;
		// Placed 1.5 ahead in the role's lane, slightly below its position.
		Put("Coin", Pos(r) + new Vector3(0, -0.1f, 1.5f));
		Until(() => data.coins == 1, 20);
		// The score may also include up to 2 m of running before the pickup.
		Assert.InRange(data.score - score, GameConfig.CoinScore, GameConfig.CoinScore + 2 * GameConfig.ScorePerMeter);
		Assert.True(Sounding("coin"));
		// Picking up the coin adds one child under the role's "roro" object.
		Assert.Equal(1, Utility.FindRecursive(r.transform, "roro").childCount);
		Frames(1);
		// One coin raises the speed multiplier by one factor step.
		Assert.Equal(1f + GameConfig.SpeedMulFactor, main.actionSystem.speedMul, 5);
		Assert.DoesNotContain(All<Coin>(), c => Mathf.Abs(c.transform.position.z - Pos(r).z) < 3);

		Put("Whistle", Pos(r) + new Vector3(0, -0.1f, 1.5f));
		Until(() => data.whistles == whistles + 1, 20);
		Assert.True(Sounding("whistle"));

		data.water = 95;
		Put("WaterBottle", Pos(r) + new Vector3(0, -0.1f, 1.5f));
		Until(() => data.water > 95, 20);
		// Water is capped at 100, less up to one metre's thirst since the drink.
		Assert.InRange(data.water, 100f - GameConfig.WaterPerMeter, 100f);
		Assert.True(Sounding("water"));
		NoExceptions();
	}

	[Theory]
	[InlineData("Barrier", false, "dead_collide")]
	[InlineData("HeadBar", false, "dead_head")]
	[InlineData("HeadBar", true, null)]
	public void Obstacles_kill_by_their_dead_type_unless_rolled_under(string obstacle, bool roll, string death)
	{
		var r = Start(RuntimePlatform.WindowsPlayer);
		// 2.5 ahead in the lane; with roll set the down arrow is pressed at once so the role ducks
		// before it reaches the bar.
		Put(obstacle, Pos(r) + new Vector3(0, -0.1f, 2.5f));
		if (roll) Host.PressKey(KeyCode.DownArrow);
		Frames(40);
		Assert.Equal(death != null, Player.Instance.isDead);
		if (death != null) Assert.True(r.ani.IsPlaying(death));
		else Assert.True(Pos(r).z > 5f);
		NoExceptions();
	}

	[Fact]
	public void Accelerator_runs_fast_for_its_time_and_a_second_one_adds_time()
	{
		var r = Start();
		var action = main.actionSystem;
		// Dividing by the coin multiplier leaves the base speed: 10, or 15 under an accelerator.
		Func<float> speed = () => r.motor.forwardSpeed / action.speedMul;
		Assert.Equal(10f, speed(), 3);
		Put("Accelerator", Pos(r) + new Vector3(0, -0.1f, 1f));
		Frames(10);
		Assert.Equal(15f, speed(), 3);
		Frames(100);
		// 110 frames after the first, a second accelerator extends the boost, so it is still 15 at
		// frame 210 and back to 10 by frame 330.
		Put("Accelerator", Pos(r) + new Vector3(0, -0.1f, 1.5f));
		Frames(100);
		Assert.Equal(15f, speed(), 3);
		Frames(120);
		Assert.Equal(10f, speed(), 3);
		NoExceptions();
	}

	[Fact]
	public void Springboard_jumps_high_and_the_slope_lifts_the_camera_ground()
	{
		var r = Start();
		var cam = main.cameraSystem;
		Put("SpringBoard", Pos(r) + new Vector3(0, -0.1f, 1f));
		float top = 0;
		Frames(5);
		// The camera follows the role's height while it is in the air after the springboard.
		Assert.True(cam.followY);
		Until(() => { top = Mathf.Max(top, Pos(r).y); return r.motor.grounded; }, 200);
		// The springboard jump peaks about 5 units high.
		Assert.InRange(top, 4.5f, 5.5f);
		Frames(60);
		Assert.False(cam.followY);

		var slope = Put("Slope", new Vector3(0, 0, Pos(r).z + 2));
		Until(() => Pos(r).z > slope.transform.position.z + 7, 100);
		// On top of the slope the role stands at 1.1, one unit above its 0.1 on the road, and the
		// camera's ground height follows.
		Assert.Equal(1.1f, Pos(r).y, 1);
		Assert.Equal(Pos(r).y, cam.groundHeight, 1);
		Until(() => cam.followY, 100); // falling off the top, not a jump
		Until(() => Pos(r).z > slope.transform.position.z + 12, 100);
		Frames(20);
		// Back on the road past the slope, the role returns to 0.1 and the camera ground height to
		// 0.
		Assert.Equal(0.1f, Pos(r).y, 2);
		Assert.Equal(0f, cam.groundHeight, 3);
		Assert.False(cam.followY);
		NoExceptions();
	}

	[Fact]
	public void Truck_and_doughnut_start_moving_when_the_role_passes_their_trigger()
	{
		var r = Start();
		var truck = Put("Truck", new Vector3(2, 0, Pos(r).z + 40)).GetComponent<MovingTruck>();
		var doughnut = Put("Doughnut", new Vector3(-2, 0, Pos(r).z + 35)).GetComponent<JumpingDoughnut>();
		Frames(30);
		// Thirty frames in, neither object has started; they start only when the role passes their
		// trigger.
		Assert.False(truck.moving);
		Assert.False(doughnut.moving);
		Until(() => truck.moving && doughnut.moving, 60);
		float tz = truck.transform.position.z, dz = doughnut.transform.position.z, high = 0;
		for (int i = 0; i < 40; i++) { Frames(1); high = Mathf.Max(high, doughnut.transform.position.y); }
		// In 40 frames (0.8 s) the truck moves 6 units a second towards the role and the doughnut
		// 4, bouncing above 0.5.
		Assert.Equal(tz - 6 * 0.8f, truck.transform.position.z, 1);
		Assert.Equal(dz - 4 * 0.8f, doughnut.transform.position.z, 1);
		Assert.True(high > 0.5f);
		Assert.False(Player.Instance.isDead);
		NoExceptions();
	}

	[Fact]
	public void Pause_stops_time_resume_counts_down_and_home_confirms_then_asks_for_main()
	{
		var r = Start();
		var ui = main.sceneUI;
		Tap(ui.pauseButton);
		// Tapping pause shows the panel and stops time, and the role holds its place.
		Assert.True(ui.pausePanel.isVisable);
		Assert.Equal(0f, Time.timeScale);
		float z = Pos(r).z;
		Frames(20);
		Assert.Equal(z, Pos(r).z);

		Tap(ui.pausePanel.backButton);
		Assert.False(ui.pausePanel.isVisable);
		// Back hides the pause panel and starts the countdown instead of resuming at once.
		Assert.True(ui.countdown.isVisable);
		var shown = new System.Collections.Generic.List<int>();
		Until(() => {
			int n = ui.countdown.label.number;
			if (shown.Count == 0 || shown[shown.Count - 1] != n) shown.Add(n);
			// Time stays stopped for as long as the countdown is shown.
			Assert.True(!ui.countdown.isVisable || Time.timeScale == 0f);
			return Time.timeScale == 1f;
		}, 200);
		// The countdown shows 3, 2, 1 and then resumes at full time scale.
		Assert.Equal(new[] { 3, 2, 1 }, shown);
		Assert.False(ui.countdown.isVisable);
		Frames(5);
		Assert.True(Pos(r).z > z);

		// Escape opens the pause panel just like the button does.
		Host.PressKey(KeyCode.Escape);
		Frames(2);
		Assert.True(ui.pausePanel.isVisable);
		Assert.Equal(0f, Time.timeScale);
		Tap(ui.pausePanel.quitButton);
		// Quit shows a copy of the dialog prefab; tapping No requests no level.
		var dialog = All<ConfirmDialog>().Single(d => d != ui.confirmDialogPrefab);
		Tap(dialog.noButton);
		Assert.Null(Host.lastLevelRequested);
		Tap(ui.pausePanel.quitButton);
		dialog = All<ConfirmDialog>().Single(d => d != ui.confirmDialogPrefab);
		Tap(dialog.yesButton);
		// Yes restores time before the main level is requested.
		Assert.Equal(1f, Time.timeScale);
		Until(() => Host.lastLevelRequested != null, 100);
		Assert.Equal("main", Host.lastLevelRequested);
		NoExceptions();
	}

	[Fact]
	public void Pause_panel_left_shown_in_the_scene_hides_on_resume()
	{
		Lay();
		var pause = main.sceneUI.pausePanel;
		pause.gameObject.SetActive(true);
		Frames(2);
		// A pause panel already active in the scene counts as visible, and Back deactivates it.
		Assert.True(pause.isVisable);
		Tap(pause.backButton);
		Assert.False(pause.gameObject.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void Water_warning_blinks_and_sounds_below_its_limit_and_app_pause_pauses()
	{
		var r = Start();
		var warning = main.sceneUI.waterWarning;
		Frames(10);
		Assert.False(warning.warningRenderer.enabled);
		Assert.False(Sounding("warning"));
		// One below the limit starts the blinking and the warning sound.
		data.water = warning.warningLimit - 1;
		int flips = 0;
		bool was = warning.warningRenderer.enabled;
		for (int i = 0; i < 30; i++) {
			Frames(1);
			if (warning.warningRenderer.enabled != was) { flips++; was = !was; }
		}
		// Over 30 frames (about 0.6 s) the warning flips between 4 and 8 times.
		Assert.InRange(flips, 4, 8);
		Assert.True(Sounding("warning"));
		Until(() => !warning.warningRenderer.enabled, 20);
		data.water = warning.warningLimit + 5;
		Frames(10);
		Assert.False(Sounding("warning"));
		Assert.False(warning.warningRenderer.enabled);

		// An app pause opens the pause panel and stops time.
		Host.Pause(true);
		Frames(1);
		Assert.True(main.sceneUI.pausePanel.isVisable);
		Assert.Equal(0f, Time.timeScale);
		NoExceptions();
	}

	UIRestartPanel Die()
	{
		// Water just above zero ends the run by thirst within a few frames.
		data.water = 0.05f;
		Until(() => main.sceneUI.restartPanel.gameObject.activeInHierarchy, 100);
		return main.sceneUI.restartPanel;
	}

	// Relives from the prompt; returns the new run's role once time runs again.
	Role Relive(UIRestartPanel prompt)
	{
		// Cleared first, so the wait below sees only the reload this tap requests.
		Host.lastLevelRequested = null;
		Tap(prompt.reliveButton);
		Until(() => Host.lastLevelRequested == "main_scene", 100);
		Until(() => All<Role>().Length == 1, 10);
		return role;
	}

	[Fact]
	public void Relive_charges_the_shown_cost_and_restarts_at_the_group_start_until_whistles_run_short()
	{
		// A relive reloads main_scene, and this handler lays the scene again for the new run.
		Host.onLevelLoaded = level => { if (level == "main_scene") Lay(); };
		GameData.Instance.whistles = 5;
		var r = Start();
		Until(() => data.distance >= 25);
		var prompt = Die();
		Assert.Equal(5, prompt.restWhistlesLabel.number);
		Assert.Equal(1, prompt.requiredWhistlesLabel.number);
		int score = data.score;
		float died = data.distance;

		r = Relive(prompt);
		// The first relive charges one whistle, which is also reported through the analytics log
		// line.
		Assert.Equal(4, GameData.Instance.whistles);
		Assert.Contains("Log: Umeng: GA.Use(whistles, 1, 0)", Host.logLines);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(main.whiteInOut.isPlaying);
		var record = All<LevelGroupRecord>().Single(x => x.Contains(died));
		// The new role starts at the entry distance of the group it died in, at most one fixed
		// step ahead: 10 a second x 0.02 s = 0.2.
		Assert.InRange(Pos(r).z - record.enterDistance, 0f, 0.21f); // one fixed step of the start frame
		Assert.Equal(record.enterDistance, data.distance);
		// Water is refilled while the score is kept.
		Assert.Equal(100f, data.water);
		Assert.Equal(score, data.score);
		Until(() => main.sceneUI.countdown.isVisable, 100);
		Assert.Equal(0f, Time.timeScale);
		float z = Pos(r).z;
		Until(() => Time.timeScale == 1f, 200);
		Frames(10);
		Assert.True(Pos(r).z > z);

		// The cost doubles on each relive: 1, 2, 4, 8.
		Assert.Equal(2, Die().requiredWhistlesLabel.number);
		Relive(main.sceneUI.restartPanel);
		Assert.Equal(2, GameData.Instance.whistles);
		Until(() => Time.timeScale == 1f, 300);
		GameData.Instance.whistles = 6;
		prompt = Die();
		Assert.Equal(4, prompt.requiredWhistlesLabel.number);
		Relive(prompt);
		// With 6 whistles the third relive costs 4, leaving 2.
		Assert.Equal(2, GameData.Instance.whistles);
		Assert.Contains("Log: Umeng: GA.Use(whistles, 4, 0)", Host.logLines);
		Until(() => Time.timeScale == 1f, 300);

		prompt = Die();
		// Eight are needed but only 2 are held, so tapping relive requests no level and charges
		// nothing.
		Assert.Equal(8, prompt.requiredWhistlesLabel.number);
		Host.lastLevelRequested = null;
		Tap(prompt.reliveButton);
		Frames(60);
		Assert.Null(Host.lastLevelRequested);
		Assert.Equal(2, GameData.Instance.whistles);
		Tap(prompt.restartButton);
		Until(() => Host.lastLevelRequested != null, 100);
		// Restart ends the run and asks for the result level.
		Assert.Equal("result", Host.lastLevelRequested);
		NoExceptions();
	}

	[Fact]
	public void Level_group_text_places_objects_by_road_and_distance_and_names_a_bad_row()
	{
		var gen = new LevelGroupGenerator();
		// Each row is a distance and three columns for x -2, 0 and 2; text after # is dropped, and
		// blank or empty rows add nothing.
		var group = gen.GenerateFromString("# a comment | Coin | Coin\n\n4.5 | Coin | Whistle | Barrier  # trailing\n7 | | c |\n");
		var placed = group.transform.Cast<Transform>().Select(t => t.name + "@" + t.localPosition.x + "," + t.localPosition.z).ToArray();
		// The first row is a comment, and "c" in the middle column of row 7 becomes a Coin at x 0.
		Assert.Equal(new[] { "Coin@-2,4.5", "Whistle@0,4.5", "Barrier@2,4.5", "Coin@0,7" }, placed);

		var e = Assert.Throws<ArgumentException>(() => gen.GenerateFromString("3 | Coin\n12.5 | | Piano |\n"));
		// An unknown name makes the whole text fail, and the message names the row's distance.
		Assert.Contains("12.5", e.Message);

		// A device whose locale writes decimals with a comma reads the same text.
		var culture = CultureInfo.CurrentCulture;
		// de-DE writes decimals with a comma, yet "4.5" still reads as 4.5, so the distances are
		// parsed independently of the current culture.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try {
			Assert.Equal(4.5f, gen.GenerateFromString("4.5 | Coin\n").transform.GetChild(0).localPosition.z);
			Assert.Contains("12.5", Assert.Throws<ArgumentException>(() => gen.GenerateFromString("12.5 | Piano\n")).Message);
		} finally {
			CultureInfo.CurrentCulture = culture;
		}
		NoExceptions();
	}

	[Fact]
	public void Groups_come_from_the_range_of_the_coin_level_and_never_repeat_back_to_back()
	{
		Start();
		var lc = LevelController.Instance;
		// Release stops the run's own record triggers from loading groups during the checks below.
		lc.Release(); // no record triggers from the run in between
		Frames(20);
		Func<int, string> load = type => {
			// LoadGroup hands back a coroutine, run on MainScene, that fills in the group when it
			// is done.
			var res = lc.LoadGroup(type);
			main.StartCoroutine(res.iter);
			Until(() => res.group != null, 50);
			return res.group.name;
		};
		data.coins = 0;
		var picks = Enumerable.Range(0, 4).Select(i => load(0)).ToArray();
		Assert.All(picks, n => Assert.Contains(n, new[] { "LevelGroup2", "LevelGroup3" }));
		// With two candidates, never repeating back to back forces them to alternate.
		for (int i = 1; i < picks.Length; i++) Assert.NotEqual(picks[i - 1], picks[i]);
		data.coins = 20;
		// At 20 coins type 0 draws from groups 4 and 5; at 40 it is back to 2 and 3.
		Assert.Contains(load(0), new[] { "LevelGroup4", "LevelGroup5" });
		data.coins = 40;
		Assert.Contains(load(0), new[] { "LevelGroup2", "LevelGroup3" });
		// Type -1 draws from groups 0 and 1, as at the start of a run.
		Assert.Contains(load(-1), new[] { "LevelGroup0", "LevelGroup1" });
		NoExceptions();
	}
}
