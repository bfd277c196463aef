/*
 * Builds the result, rank list, shop and main-scene screens in code, drives them with simulated
 * touches, and checks game data, stored scores, level requests and the billing stubs. Each builder
 * makes the UI camera and an Anchor root, then wires widgets through W, which orders collider,
 * component and atlas so each element finds what it needs when it wakes. Tap and Drag turn a
 * widget or a screen point into Touch phases, with At mapping world positions to screen pixels.
 * Tests seed GameData, SceneData and Playtomic.StoredScores before building a screen, step frames
 * with Frames or Until, and end with NoExceptions. Pay outcomes come from static NextPayResult
 * fields set before a tap.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Result, rank list, shop and unlock screens laid out as their scenes would be (a Pixel2D UI camera with
// the touch event generator, widgets on the UI layer), driven by touches; and the billing and device bridges.
public class ScreenTests : World
{
	/// <summary>
	/// Unity's built-in UI layer; W and Obj put their objects on it, and the camera's culling mask
	/// is built from it.
	/// </summary>
	const int UILayer = 5;

	// The UI camera: orthographic, one unit a screen pixel, centred on the origin, seeing the UI layer only.
	static Transform UICamera()
	{
		var cam = UiCamera();
		// Only z moves; x and y stay 0, which At relies on when it adds half the screen size to a
		// world point.
		cam.transform.position = new Vector3(0, 0, -100);
		cam.GetComponent<Camera>().cullingMask = 1 << UILayer;
		// The Anchor is a fresh root at the origin, not a child of the camera, so the local
		// positions of widgets parented to it are also their world positions.
		return new GameObject("Anchor").transform;
	}

	// A UI object; elements get their collider first, as their Awake registers it; widgets use the atlas.
	static T W<T>(string name, Transform parent, float x = 0, float y = 0, bool active = true) where T : Component
	{
		var go = new GameObject(name);
		go.layer = UILayer;
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, 0);
		// Deactivating before AddComponent holds back the component's Awake until the object is
		// activated, as Unity does for inactive objects; hidden panels and hints are built this
		// way.
		if (!active) go.SetActive(false);
		// Taps hit this default 80 by 40 collider; the rank list widens its own afterwards.
		if (typeof(UIElement).IsAssignableFrom(typeof(T))) go.AddComponent<BoxCollider>().size = new Vector3(80, 40, 1);
		var c = go.AddComponent<T>();
		var w = c as UIWidget;
		// The atlas is set after AddComponent, so on an active object it arrives after Awake has
		// already run.
		if (w != null) w.atlas = Atlas();
		return c;
	}

	static UIButton Btn(string name, Transform parent, float x, float y) { return W<UIButton>(name, parent, x, y); }

	/// <summary>
	/// A grouping object on the UI layer; unlike W it adds no collider or component.
	/// </summary>
	static GameObject Obj(string name, Transform parent, bool active)
	{
		var go = new GameObject(name);
		go.layer = UILayer;
		go.transform.parent = parent;
		go.SetActive(active);
		return go;
	}

	static BGMPlayer Bgm()
	{
		var b = Make<BGMPlayer>("BGM");
		// A single one-second mono clip at 44100 samples per second.
		b.clips = new[] { AudioClip.Create("bgm", 44100, 1, 44100, false) };
		return b;
	}

	static RoleViewer Viewer()
	{
		var v = Make<RoleViewer>("RoleViewer");
		v.camera = v.gameObject.AddComponent<Camera>();
		v.posTrans = new GameObject("RolePos").transform;
		v.posTrans.parent = v.transform;
		return v;
	}

	/// <summary>
	/// Failed-pay hints start hidden; tests wait for them to switch on after a failed payment.
	/// </summary>
	static PayFailedHint Hint(Transform parent) { return W<PayFailedHint>("FailedHint", parent, 0, 0, false); }

	/// <summary>
	/// For example, a button at (300, -200) lands at (300 + width/2, -200 + height/2).
	/// </summary>
	static Vector2 At(Component c) { var p = c.transform.position; return new Vector2(p.x + Screen.width / 2f, p.y + Screen.height / 2f); }

	static void Tap(Component c)
	{
		// A hidden target fails here, by name, rather than letting the tap fall through to
		// whatever lies beneath it.
		Assert.True(c.gameObject.activeInHierarchy, c.name + " is hidden");
		Touch(At(c), TouchPhase.Began);
		Touch(At(c), TouchPhase.Ended);
	}

	// A finger put down, moved by `by` and lifted (the first small move only starts the gesture).
	static void Drag(Vector2 from, Vector2 by)
	{
		Touch(from, TouchPhase.Began);
		// The list still moves by the whole `by` measured from touch-down, as the rank test shows
		// when a 100-unit drag takes the player's entry from 0 to 100.
		Touch(from + by * 0.01f, TouchPhase.Moved);
		Touch(from + by, TouchPhase.Moved);
		Touch(from + by, TouchPhase.Ended);
	}

	static void Seed(long points, string role, string player = "someone")
	{
		// Seeded scores go to the highscores table with a rolename field; the player name defaults
		// to someone other than the local player.
		Playtomic.StoredScores.Add(new PlayerScore { playername = player, points = points, table = "highscores", fields = new PDictionary { { "rolename", role } } });
	}

	/// <summary>
	/// Single throws unless exactly one stored score belongs to the local player, so a screen that
	/// submits must add one entry and no duplicate.
	/// </summary>
	static PlayerScore Mine() { return Playtomic.StoredScores.Single(s => s.playername == GameData.Instance.playerId); }

	// ---------------------------------------------------------------- Result

	static ResultUI Result()
	{
		var ui = UICamera();
		var r = Make<ResultUI>("ResultUI");
		r.bgm = Bgm();
		r.viewer = Viewer();
		r.playButton = Btn("Play", ui, 300, -200);
		r.shopButton = Btn("Shop", ui, 200, -200);
		r.commentButton = Btn("Comment", ui, 100, -200);
		// Hidden here while Tap asserts visibility, so the comment steps pass only if the result
		// screen shows this button itself.
		r.commentButton.gameObject.SetActive(false);
		r.waiting = Obj("Waiting", ui, false);
		var a = r.resultArea = W<UIResultArea>("ResultArea", ui);
		a.normalScoreLabel = W<UISprite>("NormalScore", a.transform);
		// The high-score label and the crown start hidden while the normal label shows; a new best
		// swaps them.
		a.highScoreLabel = W<UISprite>("HighScore", a.transform, 0, 0, false);
		a.highScoreLabel.gameObject.AddComponent<Animation>();
		a.scoreLabel = W<UIIntLabel>("Score", a.transform);
		a.coinLabel = W<UIIntLabel>("Coins", a.transform);
		a.crownSprite = W<UISprite>("Crown", a.transform, 0, 0, false);
		a.soundClip = AudioClip.Create("count", 22050, 1, 44100, false);
		// The rank bar starts hidden and appears once the score has been ranked.
		var b = r.rankBar = W<UIRankBar>("RankBar", ui, 0, 100, false);
		b.avatarSprite = W<UISprite>("Avatar", b.transform);
		b.nameSprite = W<UISprite>("Name", b.transform);
		b.rankLabel = W<UIIntLabel>("Rank", b.transform);
		b.scoreLabel = W<UIIntLabel>("Score", b.transform);
		return r;
	}

	[Fact]
	public void Result_multiplies_banks_ranks_and_sends_a_starred_comment_then_opens_the_rank_list()
	{
		Seed(5000, "Diego");
		Seed(100, "Leo");
		var gd = GameData.Instance;
		// The run's 40 coins and 2 whistles are added to 10 and 3, giving 50 and 5; they are
		// banked within four frames, before the counters finish.
		gd.coins = 10; gd.whistles = 3; gd.highestScore = 1000;
		var sd = SceneData.Instance;
		sd.score = 1234; sd.coins = 40; sd.whistles = 2;
		var r = Result();
		Frames(4);
		// After four frames the counter is still partway up: the 1234 run score, multiplied by
		// 1.5, ends at 1851, and the record moves to 1851 straight away.
		Assert.InRange(r.resultArea.score, 1, 1850);
		Assert.InRange(r.resultArea.coin, 0, 39);
		Assert.Equal(1851, gd.highestScore);
		Assert.True(r.resultArea.highScoreLabel.gameObject.activeSelf);
		Assert.True(r.resultArea.crownSprite.gameObject.activeSelf);
		Assert.False(r.resultArea.normalScoreLabel.gameObject.activeSelf);
		Assert.Equal(50, gd.coins);
		Assert.Equal(5, gd.whistles);

		// 1851 ranks second, between the seeded 5000 and 100, and is stored with rolename Kevin,
		// the role whose name sprite the bar shows.
		Until(() => r.resultArea.score == 1851, 200);
		Assert.Equal(40, r.resultArea.coin);
		Assert.True(r.rankBar.gameObject.activeSelf);
		Assert.Equal(2, r.rankBar.rank);
		Assert.Equal(1851, r.rankBar.score);
		Assert.Equal("Name_Kevin", r.rankBar.nameSprite.spriteName);
		Assert.Equal(1851, Mine().points);
		Assert.Equal("Kevin", Mine().fields["rolename"]);

		// A confirmed text shows Waiting until the comment is stored, then requests rank_list;
		// each character of a flagged word becomes an asterisk and the spaces stay, so IDIOT turns
		// into five stars.
		Tap(r.commentButton);
		Assert.True(Host.KeyboardOpen);
		Host.SetKeyboardText("you IDIOT 傻逼", true);
		Frames(2);
		Assert.True(r.waiting.activeSelf);
		Until(() => Host.lastLevelRequested != null, 200);
		Assert.Equal("rank_list", Host.lastLevelRequested);
		Assert.Equal("you ***** **", Mine().fields["comment"]);
		Assert.False(r.waiting.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void Result_without_a_new_best_keeps_the_record_past_100_shows_no_rank_and_a_cancelled_or_empty_comment_sends_nothing()
	{
		// These seeds run from 9000 down to 8901, so a run of 100 falls outside the top 100 and
		// the bar shows rank -1.
		for (int i = 0; i < 100; i++) Seed(9000 - i, "Leo");
		var gd = GameData.Instance;
		gd.highestScore = 5000;
		SceneData.Instance.score = 100;
		var r = Result();
		Until(() => r.rankBar.gameObject.activeSelf, 20);
		Assert.Equal(5000, gd.highestScore);
		Assert.True(r.resultArea.normalScoreLabel.gameObject.activeSelf);
		Assert.False(r.resultArea.highScoreLabel.gameObject.activeSelf);
		Assert.False(r.resultArea.crownSprite.gameObject.activeSelf);
		Assert.Equal(-1, r.rankBar.rank);

		// A cancelled keyboard sends nothing even when text was typed, and a confirmed empty text
		// sends nothing either; neither shows Waiting or changes level.
		Tap(r.commentButton);
		Host.SetKeyboardText("hello", false);
		Frames(2);
		Host.CancelKeyboard();
		Frames(5);
		Assert.False(Mine().fields.ContainsKey("comment"));
		Assert.False(r.waiting.activeSelf);

		Tap(r.commentButton);
		Host.SetKeyboardText("", true);
		Frames(5);
		Assert.False(Mine().fields.ContainsKey("comment"));
		Assert.False(r.waiting.activeSelf);
		Assert.Null(Host.lastLevelRequested);

		Tap(r.shopButton);
		Until(() => Host.lastLevelRequested != null, 100);
		Assert.Equal("shop", Host.lastLevelRequested);
		NoExceptions();
	}

	// ---------------------------------------------------------------- Rank list

	static RankListUI RankList()
	{
		var ui = UICamera();
		var r = Make<RankListUI>("RankListUI");
		r.bgm = Bgm();
		r.backButton = Btn("Back", ui, -350, 200);
		r.startButton = Btn("Start", ui, 350, 200);
		r.waiting = Obj("Waiting", ui, false);
		var l = r.rankList = W<UIRankList>("RankList", ui, 0, 0);
		// The collider covers the whole 600 by 420 list, so drags anywhere on it reach the list.
		l.GetComponent<BoxCollider>().size = new Vector3(600, 420, 1);
		l.gameObject.AddComponent<UIBatchDraw>();
		l.size = new Vector2(600, 420);
		l.entrySize = new Vector2(560, 60);
		l.space = 0;
		// With 60-unit entries, no spacing and a 420-unit height, an entry's centre can sit at
		// most (420 - 60) / 2 = 180 from the middle; these are the end positions the scroll test
		// checks.
		l.displayCount = 8;
		// Built inactive with no parent and its private fields wired through Set; because it is
		// not a child of the list, Shown never counts it.
		var e = W<UIRankEntry>("EntryPrefab", null, 0, 0, false);
		Set(e, "bg", W<UISprite>("BG", e.transform));
		Set(e, "rankLabel", W<UIIntLabel>("Rank", e.transform));
		Set(e, "iconSprite", W<UISprite>("Icon", e.transform));
		Set(e, "nameSprite", W<UISprite>("Name", e.transform));
		Set(e, "scoreLabel", W<UIIntLabel>("Score", e.transform));
		Set(e, "commentLabel", W<UITextLabel>("Comment", e.transform));
		Set(e, "commentPrefixLabel", W<UITextLabel>("Prefix", e.transform));
		l.entryPrefab = e;
		return r;
	}

	/// <summary>
	/// GetComponentsInChildren skips inactive objects by default, so only the entries now shown are
	/// counted.
	/// </summary>
	static UIRankEntry[] Shown(UIRankList l) { return l.GetComponentsInChildren<UIRankEntry>(); }
	static int Rank(UIRankEntry e) { return ((UIIntLabel)Get(e, "rankLabel")).number; }
	static string Bg(UIRankEntry e) { return ((UISprite)Get(e, "bg")).spriteName; }
	/// <summary>
	/// Sorted so the check does not depend on child order.
	/// </summary>
	static int[] Ranks(UIRankList l) { return Shown(l).Select(Rank).OrderBy(x => x).ToArray(); }
	/// <summary>
	/// Inclusive: Range(46, 53) holds the eight ranks 46 to 53.
	/// </summary>
	static int[] Range(int from, int to) { return Enumerable.Range(from, to - from + 1).ToArray(); }

	[Fact]
	public void Rank_list_loads_100_centres_the_highlighted_player_and_scrolls_recycling_to_both_ends()
	{
		// 120 scores falling by 10, with the local player at index 49, that is rank 50; the list
		// loads only the first 100.
		for (int i = 0; i < 120; i++) Seed(100000 - i * 10, "Bruno", i == 49 ? GameData.Instance.playerId : "p" + i);
		var r = RankList();
		var l = r.rankList;
		Until(() => l.Count > 0, 10);
		Assert.False(r.waiting.activeSelf);
		Assert.Equal(100, l.Count);
		Assert.Equal(Range(1, 100), Enumerable.Range(0, 100).Select(i => l[i].rank).ToArray());
		Assert.Equal(8, Shown(l).Length);
		// Ranks 46 to 53 put the player's entry at position 0, with four entries above it and
		// three below.
		Assert.Equal(Range(46, 53), Ranks(l));
		var me = Shown(l).Single(e => Rank(e) == 50);
		Assert.Equal(0f, me.position, 3);
		Assert.Equal("HighlightRankBarBG", Bg(me));
		Assert.All(Shown(l).Where(e => e != me), e => Assert.Equal("RankBarBG", Bg(e)));
		Assert.Equal("Name_Bruno", ((UISprite)Get(me, "nameSprite")).spriteName);

		var from = new Vector2(400, 40);
		// Dragging up by 100 moves rank 50 to 100; ranks 46 and 47 scroll out and recycled entries
		// show 54 and 55 with the plain background.
		Drag(from, new Vector2(0, 100));
		Assert.Equal(100f, me.position, 3);
		Assert.Equal(Range(48, 55), Ranks(l));
		Assert.Equal(8, Shown(l).Length);
		Assert.Equal("RankBarBG", Bg(Shown(l).Single(e => Rank(e) == 55)));

		// Twenty 400-unit drags reach the bottom, where rank 100 stops at -180 and stays there on
		// a further drag.
		for (int i = 0; i < 20; i++) Drag(from, new Vector2(0, 400));
		Assert.Equal(Range(93, 100), Ranks(l));
		var last = Shown(l).Single(e => Rank(e) == 100);
		Assert.Equal(-180f, last.position, 3);
		Drag(from, new Vector2(0, 400));
		Assert.Equal(-180f, last.position, 3);

		// Drags down from higher on the screen bring the list back to the top, where rank 1 is
		// held at +180.
		for (int i = 0; i < 20; i++) Drag(new Vector2(400, 440), new Vector2(0, -400));
		Assert.Equal(Range(1, 8), Ranks(l));
		Assert.Equal(180f, Shown(l).Single(e => Rank(e) == 1).position, 3);

		Tap(r.startButton);
		Until(() => Host.lastLevelRequested != null, 100);
		Assert.Equal("main_scene", Host.lastLevelRequested);
		NoExceptions();
	}

	[Fact]
	public void Rank_list_with_no_entries_takes_drags_both_ways()
	{
		// With nothing seeded the list loads zero entries, hides Waiting, and drags either way
		// leave nothing shown.
		var r = RankList();
		Frames(5);
		Assert.Equal(0, r.rankList.Count);
		Assert.False(r.waiting.activeSelf);
		Drag(new Vector2(400, 200), new Vector2(0, 100));
		Drag(new Vector2(400, 300), new Vector2(0, -100));
		Assert.Empty(Shown(r.rankList));
		NoExceptions();
	}

	// ---------------------------------------------------------------- Shop

	static ShopUI Shop()
	{
		var ui = UICamera();
		var s = Make<ShopUI>("ShopUI");
		s.bgm = Bgm();
		s.viewer = Viewer();
		s.homeButton = Btn("Home", ui, -350, -200);
		s.buyPanelButton = Btn("BuyPanelButton", ui, -250, -200);
		s.selectButton = Btn("Select", ui, -150, -200);
		// Selected is a sprite, not a button; only its GameObject's visibility is checked.
		s.selectedButton = W<UISprite>("Selected", ui, -50, -200).gameObject;
		s.coinBuyButton = Btn("CoinBuy", ui, 50, -200);
		s.priceLabel = W<UIIntLabel>("Price", s.coinBuyButton.transform);
		// The money-buy button and its price share one parent, so a single active flag shows or
		// hides both.
		s.moneyBuyObjects = Obj("MoneyBuy", ui, true);
		s.moneyBuyButton = Btn("MoneyBuyButton", s.moneyBuyObjects.transform, 150, -200);
		s.moneyPriceLabel = W<UIFloatLabel>("MoneyPrice", s.moneyBuyObjects.transform, 150, -150);
		s.upgradeButton = Btn("Upgrade", ui, 250, -200);
		s.upgradePriceLabel = W<UIIntLabel>("UpgradePrice", s.upgradeButton.transform);
		s.nameSprite = W<UISprite>("Name", ui, 0, -100);
		s.propertyLabel = W<UIFloatLabel>("Property", ui, 200, -100);
		s.levelBar = W<UILevelBar>("LevelBar", ui, -200, -100);
		s.levelBar.valueSprite = W<UIFilledSprite>("Value", s.levelBar.transform);
		// Eleven fill values 0, 0.1 … 1, so level n fills n/10: level 3 shows 0.3.
		s.levelBar.levelValues = Enumerable.Range(0, 11).Select(i => i / 10f).ToArray();
		s.mask = Obj("Mask", ui, false);
		s.failedHint = Hint(ui);

		var area = Obj("RoleSelectArea", ui, false);
		area.transform.localPosition = new Vector3(0, 140, 0);
		area.AddComponent<BoxCollider>().size = new Vector3(800, 200, 1);
		var sel = s.roleSelectArea = area.AddComponent<UIRoleSelectArea>();
		sel.calculater = area.AddComponent<RolePreviewTransformCalculater>();
		sel.calculater.width = 800; sel.calculater.A = 400; sel.calculater.B = 40; sel.calculater.scaleMul = 1000;
		sel.restoreCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		// Activated only after the calculater, the curve and the collider are in place, so its
		// Awake finds them all.
		area.SetActive(true);

		var p = s.buyPanel = W<BuyPanel>("BuyPanel", ui, 0, 0, false);
		p.entities = new UIBuyEntity[3];
		for (int i = 0; i < 3; i++) {
			// The three packs sit 200 apart, at x -200, 0 and 200, inside the hidden panel.
			var e = p.entities[i] = W<UIBuyEntity>("Pack" + (i + 1), p.transform, -200 + 200 * i, 0);
			e.sprite = W<UISprite>("Sprite", e.transform);
			e.buyButton = Btn("Buy", e.transform, 0, 0);
		}
		p.backButton = Btn("Back", p.transform, 350, -100);
		p.failedHint = Hint(p.transform);
		return s;
	}

	/// <summary>
	/// Previews are looked up as children named after their role.
	/// </summary>
	static RolePreview Preview(ShopUI s, string name) { return s.roleSelectArea.transform.Find(name).GetComponent<RolePreview>(); }
	static readonly Vector2 Carousel = new Vector2(400, 380);

	[Fact]
	public void Shop_drag_focuses_the_next_role_and_money_buy_goes_through_billing()
	{
		var s = Shop();
		Frames(2);
		Assert.True(s.selectedButton.activeSelf);
		Assert.Equal("Name_Kevin", s.nameSprite.spriteName);

		// A 150-unit drag to the left moves focus on to Persie, renaming at release; after 20
		// frames Persie is centred at 0 and Kevin sits at -0.5.
		Drag(Carousel, new Vector2(-150, 0));
		Assert.Equal("Name_Persie", s.nameSprite.spriteName);
		Frames(20);
		Assert.Equal(0f, Preview(s, "Persie").position, 3);
		Assert.Equal(-0.5f, Preview(s, "Kevin").position, 3);
		// Persie is unowned and sold for money only: coin buy, select and selected are hidden, the
		// price reads 6, and level 3 gives a 0.3 fill and a 1.7 property.
		Assert.True(s.moneyBuyObjects.activeSelf);
		Assert.False(s.coinBuyButton.gameObject.activeSelf || s.selectButton.gameObject.activeSelf || s.selectedButton.activeSelf);
		Assert.Equal(6f, s.moneyPriceLabel.number, 3);
		Assert.Equal(3, s.levelBar.level);
		Assert.Equal(0.3f, s.levelBar.valueSprite.fillAmount, 3);
		Assert.Equal(1.7f, s.propertyLabel.number, 3);
		Assert.False(s.upgradeButton.gameObject.activeSelf);

		// With no result set the stub answers Failed and the hint shows until it hides within 110
		// frames; Cancelled shows no hint, and only Success buys.
		Tap(s.moneyBuyButton);
		Until(() => s.failedHint.gameObject.activeSelf, 10);
		Assert.False(GameData.Instance.IsRolePurchased("Persie"));
		Frames(110);
		Assert.False(s.failedHint.gameObject.activeSelf);

		com.evlatra.MMPay.NextPayResult = "Cancelled";
		Tap(s.moneyBuyButton);
		Frames(5);
		Assert.False(s.failedHint.gameObject.activeSelf);
		Assert.False(GameData.Instance.IsRolePurchased("Persie"));

		com.evlatra.MMPay.NextPayResult = "Success";
		Tap(s.moneyBuyButton);
		// A money purchase also sets unlocked, and the now-owned role offers select and a 2000
		// upgrade.
		Until(() => GameData.Instance.IsRolePurchased("Persie"), 10);
		Assert.True(GameData.Instance.unlocked);
		Assert.True(s.selectButton.gameObject.activeSelf);
		Assert.False(s.moneyBuyObjects.activeSelf);
		Assert.True(s.upgradeButton.gameObject.activeSelf);
		Assert.Equal(2000, s.upgradePriceLabel.number);
		NoExceptions();
	}

	[Fact]
	public void Shop_coin_buy_needs_the_price_upgrades_stop_at_level_10_then_select_and_home()
	{
		var gd = GameData.Instance;
		gd.coins = 29999;
		var s = Shop();
		Frames(2);
		Drag(Carousel, new Vector2(150, 0));
		Frames(20);
		Assert.Equal("Name_Marco", s.nameSprite.spriteName);
		Assert.Equal(0f, Preview(s, "Marco").position, 3);
		Assert.True(s.coinBuyButton.gameObject.activeSelf);
		Assert.Equal(30000, s.priceLabel.number);

		// 29999 is one coin short, so the tap neither buys nor takes coins; with 119999 the
		// purchase leaves 89999.
		Tap(s.coinBuyButton);
		Assert.False(gd.IsRolePurchased("Marco"));
		Assert.Equal(29999, gd.coins);

		gd.coins = 119999;
		Tap(s.coinBuyButton);
		Assert.True(gd.IsRolePurchased("Marco"));
		Assert.Equal(89999, gd.coins);
		Assert.True(s.selectButton.gameObject.activeSelf);
		Assert.False(s.coinBuyButton.gameObject.activeSelf);
		Assert.Equal(3000, s.upgradePriceLabel.number);

		// Seven upgrades take Marco to level 9 and spend 60000, leaving 29999 against a 30000
		// price; the added coin makes the balance equal the price, which is enough and leaves 0.
		for (int i = 0; i < 7; i++) Tap(s.upgradeButton);
		Assert.Equal(9, gd.GetRoleData("Marco").level);
		Assert.Equal(29999, gd.coins);
		Assert.Equal(30000, s.upgradePriceLabel.number);
		gd.coins++;
		Tap(s.upgradeButton);
		Assert.Equal(10, gd.GetRoleData("Marco").level);
		Assert.Equal(0, gd.coins);
		// At level 10 the bar is full, the property reads 3 and the upgrade button is gone.
		Assert.Equal(10, s.levelBar.level);
		Assert.Equal(3f, s.propertyLabel.number, 3);
		Assert.False(s.upgradeButton.gameObject.activeSelf);

		// Selecting sets roleName and moves the isSelected mark from Kevin to Marco.
		Tap(s.selectButton);
		Assert.Equal("Marco", gd.roleName);
		Assert.True(s.selectedButton.activeSelf);
		Assert.True(Preview(s, "Marco").isSelected);
		Assert.False(Preview(s, "Kevin").isSelected);

		Tap(s.homeButton);
		Until(() => Host.lastLevelRequested != null, 100);
		Assert.Equal("main", Host.lastLevelRequested);
		NoExceptions();
	}

	[Fact]
	public void Shop_hint_buy_opens_the_gift_packs_unpaid_shows_the_hint_paid_banks_and_back_closes()
	{
		// On start the shop opens the gift panel and its mask for this static flag and clears the
		// flag, so it acts only once.
		ShopUI.hintBuy = true;
		var gd = GameData.Instance;
		gd.coins = 5; gd.whistles = 1;
		var s = Shop();
		Frames(2);
		Assert.False(ShopUI.hintBuy);
		Assert.True(s.buyPanel.isVisable);
		Assert.True(s.mask.activeSelf);
		Assert.Equal("Buy_02", s.buyPanel.entities[1].sprite.spriteName);

		// An unpaid pack shows the panel's own hint and banks nothing; a paid pack two adds 40000
		// coins and 30 whistles.
		Tap(s.buyPanel.entities[0].buyButton);
		Until(() => s.buyPanel.failedHint.gameObject.activeSelf, 10);
		Assert.Equal(5, gd.coins);

		com.evlatra.MMPay.NextPayResult = "Success";
		Tap(s.buyPanel.entities[1].buyButton);
		Until(() => gd.coins != 5, 10);
		Assert.Equal(40005, gd.coins);
		Assert.Equal(31, gd.whistles);

		Tap(s.buyPanel.backButton);
		Assert.False(s.buyPanel.isVisable);
		Assert.False(s.mask.activeSelf);
		Tap(s.buyPanelButton);
		Assert.True(s.buyPanel.isVisable);
		Assert.True(s.mask.activeSelf);
		NoExceptions();
	}

	// ---------------------------------------------------------------- Unlock

	// main_scene: the run's systems and its UI, the unlock panel hidden until asked for.
	static MainScene Run()
	{
		var ui = UICamera();
		var m = Make<MainScene>("MainScene");
		m.bgm = Bgm();
		m.cameraSystem = Make<CameraSystem>("MainCamera");
		m.cameraSystem.gameObject.AddComponent<Camera>();
		m.whiteInOut = m.cameraSystem.gameObject.AddComponent<WhiteInOut>();
		m.actionSystem = Make<ActionSystem>("ActionSystem");
		m.rolePosition = new GameObject("RolePosition").transform;
		var s = m.sceneUI = W<SceneUI>("SceneUI", ui);
		s.anchor = s.transform;
		s.scoreLabel = W<UIIntLabel>("Score", s.transform);
		s.coinCountLabel = W<UIIntLabel>("Coins", s.transform);
		s.coinLabelBG = W<UISprite>("CoinBG", s.transform);
		s.coinMulLabel = W<UIFloatLabel>("CoinMul", s.transform);
		s.pauseButton = Btn("Pause", s.transform, 350, 200);
		var rp = s.restartPanel = W<UIRestartPanel>("RestartPanel", s.transform, 0, 0, false);
		rp.reliveButton = Btn("Relive", rp.transform, -100, 0);
		rp.restartButton = Btn("Restart", rp.transform, 100, 0);
		rp.restWhistlesLabel = W<UIIntLabel>("Rest", rp.transform);
		rp.requiredWhistlesLabel = W<UIIntLabel>("Required", rp.transform);
		var pp = s.pausePanel = W<UIPausePanel>("PausePanel", s.transform, 0, 0, false);
		pp.backButton = Btn("Resume", pp.transform, -100, 0);
		pp.quitButton = Btn("Home", pp.transform, 100, 0);
		var cd = s.countdown = W<UIResumeCountdown>("Countdown", s.transform, 0, 0, false);
		cd.label = W<UIIntLabel>("Label", cd.transform);
		s.waterBar = W<UIWaterBar>("WaterBar", s.transform);
		s.waterBar.valueSprite = W<UIFilledSprite>("Value", s.waterBar.transform);
		s.waterWarning = W<WaterWarning>("WaterWarning", s.transform);
		s.waterWarning.warningRenderer = s.waterWarning.gameObject.AddComponent<MeshRenderer>();
		var u = m.unlockPanel = W<UnlockPanel>("UnlockPanel", ui, 0, 0, false);
		u.continueButton = Btn("Continue", u.transform, 200, -200);
		u.unlockButton = Btn("Unlock", u.transform, 300, -200);
		u.failedHint = Hint(u.transform);
		return m;
	}

	/// <summary>
	/// Each page's texture must be on the shared material while only Continue is offered; after
	/// pages.Length - 1 taps, the last page shows Unlock in its place.
	/// </summary>
	static void ToLastPage(UnlockPanel u)
	{
		var pages = GameConfig.UnlockPageData.pages;
		for (int i = 0; i < pages.Length - 1; i++) {
			Assert.Same(pages[i], GameConfig.UnlockPageData.mat.mainTexture);
			Assert.False(u.unlockButton.gameObject.activeSelf);
			Tap(u.continueButton);
		}
		Assert.Same(pages[pages.Length - 1], GameConfig.UnlockPageData.mat.mainTexture);
		Assert.False(u.continueButton.gameObject.activeSelf);
		Assert.True(u.unlockButton.gameObject.activeSelf);
	}

	[Fact]
	public void Unlock_pages_show_at_the_play_limit_pause_play_and_only_a_paid_answer_unlocks()
	{
		var gd = GameData.Instance;
		// One play below the limit, plus this run, reaches it; playCount going from 1 to 2 is this
		// run being counted.
		gd.totalPlayCount = GameConfig.UnlockPlayCountLimit - 1;
		gd.playCount = 1;
		gd.coins = 100; gd.whistles = 1;
		var m = Run();
		Frames(2);
		Assert.Equal(2, gd.playCount);
		Assert.True(gd.needUnlock);
		Assert.True(m.unlockPanel.isVisable);
		// Time.timeScale 0 freezes the run, so distance does not change over 20 frames while the
		// panel is up.
		Assert.Equal(0f, Time.timeScale);
		float d = SceneData.Instance.distance;
		Frames(20);
		Assert.Equal(d, SceneData.Instance.distance);

		ToLastPage(m.unlockPanel);
		Tap(m.unlockPanel.unlockButton);
		Until(() => m.unlockPanel.failedHint.gameObject.activeSelf, 10);
		Assert.False(gd.unlocked);
		Assert.False(gd.IsRolePurchased("Persie"));
		Assert.True(m.unlockPanel.isVisable);
		Assert.Equal(0f, Time.timeScale);

		// Success closes the panel, restores timeScale 1, sets unlocked, takes coins from 100 to
		// 20100 and whistles from 1 to 21, and grants Persie.
		com.evlatra.MMPay.NextPayResult = "Success";
		Tap(m.unlockPanel.unlockButton);
		Until(() => !m.unlockPanel.isVisable, 10);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(gd.unlocked);
		Assert.Equal(20100, gd.coins);
		Assert.Equal(21, gd.whistles);
		Assert.True(gd.IsRolePurchased("Persie"));
		Frames(20);
		Assert.True(SceneData.Instance.distance > d);
		NoExceptions();
	}

	[Fact]
	public void Unlock_gate_waits_for_a_second_play_stays_shut_once_unlocked_and_a_cancel_shows_no_hint()
	{
		var gd = GameData.Instance;
		// totalPlayCount 20 sets needUnlock, yet with playCount left at its starting value the
		// panel stays shut and the run is not paused.
		gd.totalPlayCount = 20;
		var m = Run();
		Frames(2);
		Assert.True(gd.needUnlock);
		Assert.False(m.unlockPanel.isVisable);
		Assert.Equal(1f, Time.timeScale);
		NoExceptions();

		NewWorld();
		// GameData.Instance is read again after NewWorld rather than reusing the earlier
		// reference.
		gd = GameData.Instance;
		gd.unlocked = true; gd.totalPlayCount = 20; gd.playCount = 5;
		m = Run();
		Frames(2);
		Assert.False(gd.needUnlock);
		Assert.False(m.unlockPanel.isVisable);
		Assert.Equal(1f, Time.timeScale);
		NoExceptions();

		// A limit reached in an earlier session keeps the gate even though the count is below it.
		NewWorld();
		gd = GameData.Instance;
		gd.needUnlock = true; gd.totalPlayCount = 1; gd.playCount = 1;
		m = Run();
		Frames(2);
		Assert.True(m.unlockPanel.isVisable);
		ToLastPage(m.unlockPanel);
		// A Cancelled answer leaves the game locked and paused but shows no hint.
		com.evlatra.MMPay.NextPayResult = "Cancelled";
		Tap(m.unlockPanel.unlockButton);
		Frames(5);
		Assert.False(m.unlockPanel.failedHint.gameObject.activeSelf);
		Assert.False(gd.unlocked);
		Assert.Equal(0f, Time.timeScale);
		NoExceptions();
	}

	// ---------------------------------------------------------------- Billing and device bridges

	[Fact]
	public void Billing_bridges_reach_the_java_side_and_answer_through_their_proxies_on_a_later_frame()
	{
		bool? inited = null;
		string mm = null, eg = null, cm = null;
		MMPay.Init("app", "key", ok => inited = ok);
		// Init answers on a later frame, not inside the call.
		Assert.Null(inited);
		Frames(3);
		Assert.True(inited);

		// Each bridge answers with the id it was given and a result word; a result that was never
		// set comes back Failed.
		MMPay.Pay("300008", 1, "", (code, result) => mm = code + ":" + result);
		EgamePay.Init();
		EgamePay.Pay("e1", (id, result) => eg = id + ":" + result);
		CmBillingUnity.Init();
		CmBillingUnity.Billing(true, false, "001", "cp", (idx, result) => cm = idx + ":" + result);
		Assert.True(mm == null && eg == null && cm == null);
		Frames(3);
		Assert.Equal("300008:Failed", mm);
		Assert.Equal("e1:Failed", eg);
		Assert.Equal("001:Failed", cm);

		com.evlatra.MMPay.NextPayResult = "Success";
		com.evlatra.EgamePayWrapper.NextPayResult = "Success";
		// Each provider has its own NextPayResult, so the three calls in one round can get
		// different answers.
		cn.cmgame.billing.api.GameInterface.NextPayResult = "Cancelled";
		MMPay.Pay("300008", 1, "", (code, result) => mm = code + ":" + result);
		EgamePay.Pay("e1", (id, result) => eg = id + ":" + result);
		CmBillingUnity.Billing(true, false, "002", "cp", (idx, result) => cm = idx + ":" + result);
		Frames(3);
		Assert.Equal("300008:Success", mm);
		Assert.Equal("e1:Success", eg);
		Assert.Equal("002:Cancelled", cm);

		cn.cmgame.billing.api.GameInterface.NextPayResult = "Success";
		CmBillingUnity.Billing(true, true, "003", "cp", (idx, result) => cm = idx + ":" + result);
		Frames(3);
		Assert.Equal("003:Success", cm);
		// With NextPayResult not set again, the same call after a Success answers Failed.
		CmBillingUnity.Billing(true, true, "004", "cp", (idx, result) => cm = idx + ":" + result);
		Frames(3);
		Assert.Equal("004:Failed", cm);

		Assert.True(CmBillingUnity.IsMusicEnabled());
		Assert.False(CmBillingUnity.GetActivateFlag("001"));
		NoExceptions();
	}

	[Fact]
	public void Exit_dialog_quits_only_when_confirmed_and_device_bridges_reach_the_activity()
	{
		CmBillingUnity.Init();
		// ExitWithUI quits only when the dialog is confirmed, and the quit request lands after
		// frames pass, not inside the call.
		cn.cmgame.billing.api.GameInterface.ConfirmExit = false;
		CmBillingUnity.ExitWithUI();
		Frames(5);
		Assert.False(Host.quitRequested);
		cn.cmgame.billing.api.GameInterface.ConfirmExit = true;
		CmBillingUnity.ExitWithUI();
		Assert.False(Host.quitRequested);
		Frames(5);
		Assert.True(Host.quitRequested);

		var view = com.unity3d.player.UnityPlayer.currentActivity.getWindow().getDecorView();
		view.setSystemUiVisibility(0);
		// On the Windows player immersive mode leaves the flags at 0; on Android the value is
		// checked as given.
		Host.platform = RuntimePlatform.WindowsPlayer;
		ImmersiveMode.SetImmersiveMode();
		Assert.Equal(0, view.getSystemUiVisibility());
		// Neither platform returns a phone number, and GameConfig.PhoneNumber reads as the empty
		// string.
		Assert.Null(new DeviceInfo().GetPhoneNumber());
		Host.platform = RuntimePlatform.Android;
		ImmersiveMode.SetImmersiveMode();
		Assert.Equal(0x1706, view.getSystemUiVisibility());
		Assert.Null(new DeviceInfo().GetPhoneNumber());
		Assert.Equal(string.Empty, GameConfig.PhoneNumber);
		NoExceptions();
	}
}
