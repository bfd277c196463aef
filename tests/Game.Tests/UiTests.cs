/*
 * Tests the Pixel2D widget, batching, anchor and input layers and two game screens by building
 * scene objects in code, stepping frames and asserting on generated meshes, transforms, event logs
 * and saved volumes. The helpers build widgets at a chosen pivot and elements with a known
 * collider. Quad and SpriteQuad check each generated quad against expected corners and atlas UVs.
 * Each test sets properties, runs a frame so widgets rebuild, then checks, and any later change is
 * checked only after another frame. Button and check box asserts follow a Touch call directly, so
 * each touch is handled without stepping a frame.
 */
using System.Collections.Generic;
using Pixel2D;
using UnityEngine;
using Xunit;

// The Pixel2D UI (drawing, input) and the screens built on it: main menu and sound settings.
// Screens are laid out as their scenes would be, under an orthographic UI camera in screen pixels
// (800 x 480, so a world point (x, y) shows at screen (x + 400, y + 240)), and driven by touches.
public class UiTests : World
{
	/// <summary>
	/// Multiplying an atlas pixel coordinate by K gives a UV: pixel 512 maps to 0.5 and pixel 1024
	/// to 1.
	/// </summary>
	const float K = 1f / 1024;	// one pixel of the 1024 x 1024 UI atlas texture

	/// <summary>
	/// Only a widget that draws itself has a MeshFilter; batched widgets have none, so their
	/// geometry is read through DrawCall instead.
	/// </summary>
	static Mesh MeshOf(Component c) { return c.GetComponent<MeshFilter>().sharedMesh; }

	// Quad q of the mesh covers (x0, y0) top-left to (x1, y1) bottom-right, those corners carrying
	// the UVs (u0, v0) and (u1, v1); its two triangles use its own four vertices.
	static void Quad(Mesh m, int q, float x0, float y0, float x1, float y1, float u0, float v0, float u1, float v1)
	{
		// Unity hands back a fresh copy of the vertex and UV arrays on each access, so both are
		// read once before the search.
		Vector3[] vs = m.vertices;
		Vector2[] uvs = m.uv;
		// Corners run top-left, top-right, bottom-right, bottom-left, each paired with its UV, so
		// u1 belongs to the right edge and v1 to the bottom edge.
		var corners = new[] { new[] { x0, y0, u0, v0 }, new[] { x1, y0, u1, v0 }, new[] { x1, y1, u1, v1 }, new[] { x0, y1, u0, v1 } };
		foreach (var c in corners) {
			bool found = false;
			// Only the quad's own four vertices are searched, in any order, with a pixel tolerance
			// of 1e-3 and a UV tolerance of 1e-5, well under one atlas pixel (K is about 9.8e-4).
			for (int i = 4 * q; i < 4 * q + 4; i++)
				found |= Mathf.Abs(vs[i].x - c[0]) < 1e-3f && Mathf.Abs(vs[i].y - c[1]) < 1e-3f
					&& Mathf.Abs(uvs[i].x - c[2]) < 1e-5f && Mathf.Abs(uvs[i].y - c[3]) < 1e-5f;
			Assert.True(found, "quad " + q + " of " + m.name + " lacks corner (" + string.Join(", ", c) + ")");
		}
		// The six indices are fixed, so vertex order within the quad matters after all: for q = 1,
		// triangle slots 6 to 11 must hold 4, 5, 6, 4, 6, 7, two triangles sharing the 4 to 6
		// diagonal.
		Assert.Equal(new[] { 4 * q, 4 * q + 1, 4 * q + 2, 4 * q, 4 * q + 2, 4 * q + 3 }, new List<int>(m.triangles).GetRange(6 * q, 6));
	}

	// An atlas sprite's texture coordinates from its pixel rect (origin top-left).
	static void SpriteQuad(Mesh m, int q, float x0, float y0, float x1, float y1, float px, float py, float pw, float ph)
	{
		// V is flipped because atlas rects count down from the top while UVs count up; for the
		// rect (512, 782, 24, 32) the top edge gets v = 1 - 782/1024 = 0.2363 and the bottom v = 1
		// - 814/1024 = 0.2051.
		Quad(m, q, x0, y0, x1, y1, px * K, 1 - py * K, (px + pw) * K, 1 - (py + ph) * K);
	}

	static void AllColours(Mesh m, Color c)
	{
		// Without this check an empty colour array would pass the loop below unchecked.
		Assert.NotEmpty(m.colors);
		foreach (Color x in m.colors) Assert.Equal(c, x);
	}

	static T Widget<T>(string name, UIWidget.Pivot pivot, Transform parent = null) where T : UIWidget
	{
		var w = Make<T>(name, parent);
		// Zeroing the local position makes every expected coordinate relative to the widget's own
		// pivot.
		w.transform.localPosition = Vector3.zero;
		w.pivot = pivot;
		return w;
	}

	static UIFont NewFont()
	{
		var f = Make<UIFont>("Font");
		// The label tests read glyph UVs back from this Font with GetCharacterInfo, so they depend
		// on what labels have requested from it.
		f.font = new Font("Text");
		return f;
	}

	[Fact]
	public void Widgets_fill_their_own_meshes_by_their_rules_through_the_ui_root()
	{
		UIAtlas atlas = Atlas();
		// The padding fractions are relative to the sprite's content; the sprite test below works
		// out the resulting cell.
		atlas.sprites.Add(new Pixel2D.Sprite { name = "Padded", outer = new Rect(0, 900, 20, 10),
			padding = new Padding { left = 0.1f, right = 0.1f, top = 0.2f } });

		var number = Widget<UIIntLabel>("Int", UIWidget.Pivot.Center);
		number.atlas = atlas;
		number.numbersAtlasName = "Numbers";
		// Six digit places pad 1205 with leading zeros to 001205.
		number.digitBits = 6;
		number.digitSize = new Vector2(24, 32);
		number.digitInterval = 2;
		number.number = 1205;
		number.color = new Color(1, 0, 0, 1);

		var real = Widget<UIFloatLabel>("Float", UIWidget.Pivot.Right);
		real.atlas = atlas;
		real.numbersAtlasName = "Numbers";
		// One integer place and one decimal place.
		real.digitBits = 1;
		real.decimalsBits = 1;
		real.digitSize = new Vector2(24, 32);
		real.digitInterval = 2;
		real.dotOffset = 1;
		real.decimalsOffset = 3;
		real.number = 2.5f;

		var sprite = Widget<UISprite>("Sprite", UIWidget.Pivot.BottomLeft);
		sprite.atlas = atlas;
		sprite.spriteName = "Padded";
		sprite.size = new Vector2(48, 24);
		var green = new Color(0, 1, 0, 0.5f);
		sprite.color = green;

		var tiled = Widget<UITiledSprite>("Tiled", UIWidget.Pivot.Center);
		tiled.atlas = atlas;
		tiled.spriteName = "White";
		tiled.size = new Vector2(20, 12);

		var filled = Widget<UIFilledSprite>("Filled", UIWidget.Pivot.TopLeft);
		filled.atlas = atlas;
		filled.spriteName = "Bar";
		filled.size = new Vector2(256, 24);
		filled.fillAmount = 0.25f;

		var texture = Widget<UITexture>("Texture", UIWidget.Pivot.BottomRight);
		var mat = new Material(Shader.Find("Unlit/Transparent"));
		texture.material = mat;
		texture.size = new Vector2(100, 50);

		UIFont font = NewFont();
		var text = Widget<UITextLabel>("Text", UIWidget.Pivot.Center);
		text.font = font;
		text.size = 20;
		text.text = "ab\nc";

		var board = Widget<UIDynamicBoard>("Board", UIWidget.Pivot.TopLeft);
		board.atlas = atlas;
		board.size = new Vector2(100, 100);
		board.Add(new Vector2(90, 10), "Icon_Kevin");
		board.Add(new Vector2(-16, -8), "Icon_Kevin");

		Frames(1);
		NoExceptions();

		// 000 1205: six glyphs 24 wide, 2 apart, 154 x 32 centred on the pivot.
		Mesh m = MeshOf(number);
		// Six glyph quads of four vertices each.
		Assert.Equal(24, m.vertices.Length);
		int[] digits = { 0, 0, 1, 2, 0, 5 };
		for (int i = 0; i < 6; i++)
			SpriteQuad(m, i, -77 + 26 * i, 16, -53 + 26 * i, -16, 512 + 24 * digits[i], 782, 24, 32);
		AllColours(m, new Color(1, 0, 0, 1));
		Assert.Same(atlas.material, number.GetComponent<MeshRenderer>().sharedMaterial);

		// "2.5": the dot moves back one interval and on by dotOffset, the decimals likewise; 76 wide, right pivot.
		m = MeshOf(real);
		Assert.Equal(12, m.vertices.Length);
		// The integer 2 spans -76 to -52, the first 24 of the 76-wide row ending at the right
		// pivot.
		SpriteQuad(m, 0, -76, 16, -52, -16, 512 + 48, 782, 24, 32);
		// The next slot would start at -50; moving back one interval gives -52 and dotOffset 1
		// gives -51, so the dot spans -51 to -27.
		SpriteQuad(m, 1, -51, 16, -27, -16, 512 + 240, 782, 24, 32);
		// The decimal starts at -27 + 2 - 2 + 3 = -24 and ends on the pivot at 0; the 5 reads
		// pixel 512 + 120.
		SpriteQuad(m, 2, -24, 16, 0, -16, 512 + 120, 782, 24, 32);

		// A 48 x 24 cell whose padding takes 0.1/1.2 of the width each side and 0.2/1.2 of the height on top.
		m = MeshOf(sprite);
		Assert.Equal(4, m.vertices.Length);
		// Width 48 is the content times 1.2, so the content is 40 and each side pad is 4 (x 4 to
		// 44); height 24 over 1.2 gives 20 of content with a top pad of 4 and no bottom pad, so y
		// runs 0 to 20 from the bottom-left pivot.
		SpriteQuad(m, 0, 4, 20, 44, 0, 0, 900, 20, 10);
		AllColours(m, green);

		// 20 x 12 of an 8 x 8 tile: 2.5 by 1.5 tiles, the last column and row cropped with their UVs.
		m = MeshOf(tiled);
		// Three columns by two rows give six quads, numbered row by row from the top-left.
		Assert.Equal(24, m.vertices.Length);
		SpriteQuad(m, 0, -10, 6, -2, -2, 512, 822, 8, 8);
		// Quad 2 is the third column, cropped to 4 wide, with its UV width cut to 4 pixels as
		// well.
		SpriteQuad(m, 2, 6, 6, 10, -2, 512, 822, 4, 8);
		// Quad 5 is the cropped corner tile, 4 by 4 in both position and UV.
		SpriteQuad(m, 5, 6, -2, 10, -6, 512, 822, 4, 4);
		AllColours(m, Color.white);

		m = MeshOf(filled);
		// A quarter of 256 gives 64 wide, and the UV covers 64 pixels too, so the bar is cut
		// rather than squashed.
		SpriteQuad(m, 0, 0, 0, 64, -24, 256, 822, 64, 24);

		m = MeshOf(texture);
		// Bottom-right pivot puts the 100 × 50 texture at x -100 to 0 and y 0 to 50, with the full
		// 0 to 1 UV range and v = 1 at the top.
		Quad(m, 0, -100, 50, 0, 0, 0, 1, 1, 0);
		Assert.Same(mat, texture.GetComponent<MeshRenderer>().sharedMaterial);

		// Glyphs 12 wide, 16 high around a baseline of 16; the second line 20 lower; 24 x 40 centred.
		m = MeshOf(text);
		// The newline yields no quad, leaving three glyphs.
		Assert.Equal(12, m.vertices.Length);
		string chars = "abc";
		float[,] at = { { -12, 18 }, { 0, 18 }, { -12, -2 } };
		for (int i = 0; i < 3; i++) {
			CharacterInfo ci;
			// GetCharacterInfo succeeds only for glyphs already in the font texture at that size,
			// so this also shows the label requested them.
			Assert.True(font.font.GetCharacterInfo(chars[i], out ci, 20, FontStyle.Normal));
			// The top-left corner carries uv.xMin and uv.yMin as the label writes them.
			Quad(m, i, at[i, 0], at[i, 1], at[i, 0] + 12, at[i, 1] - 16, ci.uv.xMin, ci.uv.yMin, ci.uv.xMax, ci.uv.yMax);
		}
		Assert.Same(font.font.material, text.GetComponent<MeshRenderer>().sharedMaterial);

		// One icon cut at the board's right edge, one at its left and top edges.
		m = MeshOf(board);
		// Two icon quads, both clipped.
		Assert.Equal(8, m.vertices.Length);
		// The icon's local y of 10 lands at -10, so board y counts downward; its 64-wide image is
		// cut at x 100 to 10 wide, and the UV width shrinks to match.
		SpriteQuad(m, 0, 90, -10, 100, -74, 256, 526, 10, 64);
		// At (-16, -8) the icon loses 16 columns on the left and 8 rows at the top, so its atlas
		// rect moves from (256, 526) to (272, 534) at 48 × 56.
		SpriteQuad(m, 1, 0, 0, 48, -56, 272, 534, 48, 56);

		// A change is drawn on the next frame.
		number.number = 7;
		number.hideHeadZero = true;
		filled.fillAmount = 0.5f;
		real.number = 2.96f;	// rounds up to 3.0
		Frames(1);
		m = MeshOf(number);
		// With leading zeros hidden, 7 is one quad centred at -12 to 12.
		Assert.Equal(4, m.vertices.Length);
		SpriteQuad(m, 0, -12, 16, 12, -16, 512 + 24 * 7, 782, 24, 32);
		m = MeshOf(real);
		Assert.Equal(12, m.vertices.Length);
		// 2.96 with one decimal place shows as 3.0: a 3 at pixel 512 + 72, and at 192 a 0 at 512.
		SpriteQuad(m, 0, -76, 16, -52, -16, 512 + 72, 782, 24, 32);
		SpriteQuad(m, 2, -24, 16, 0, -16, 512, 782, 24, 32);
		// Half of 256 is 128, in both width and UV.
		SpriteQuad(MeshOf(filled), 0, 0, 0, 128, -24, 256, 822, 128, 24);
		NoExceptions();
	}

	[Fact]
	public void Text_labels_follow_their_font_texture_rebuilds_and_let_go_of_the_font()
	{
		UIFont a = NewFont(), b = NewFont();
		var labels = new UITextLabel[2];
		for (int i = 0; i < 2; i++) {
			// The labels start inactive with private fields set by name, as a scene load would set
			// them, so their setup runs only on activation.
			GameObject go = Inactive("Label" + i);
			labels[i] = go.AddComponent<UITextLabel>();
			Set(labels[i], "font_", a);
			Set(labels[i], "text_", "ab");
			Set(labels[i], "size_", 20);
			go.SetActive(true);
		}
		Frames(1);

		// Cleared then destroyed, or moved to another font: neither label is still called by font a.
		labels[0].text = "";
		Object.Destroy(labels[0].gameObject);
		labels[1].font = b;
		Frames(1);
		// A null callback on font a shows that neither label still listens to it.
		Assert.Null(Get(a, "textureRebuildCallback"));

		// Big glyphs grow b's texture, which moves every glyph; the moved label is refilled.
		var big = Widget<UITextLabel>("Big", UIWidget.Pivot.Center);
		big.font = b;
		// Glyphs at size 200 enlarge the font texture of b, shifting the UVs of glyphs already in
		// it.
		big.size = 200;
		big.text = "xyz";
		Frames(1);
		CharacterInfo ci;
		Assert.True(b.font.GetCharacterInfo('a', out ci, 20, FontStyle.Normal));
		// The moved label's first vertex must hold the current top-right UV of 'a' at size 20,
		// which holds only if the label refilled its mesh after the rebuild.
		Assert.Equal(new Vector2(ci.uv.xMax, ci.uv.yMax), MeshOf(labels[1]).uv[0]);
		NoExceptions();
	}

	static Mesh DrawCall(Transform parent, string material)
	{
		// A draw call is a child named "DrawCall " plus its material name; the assert fails if the
		// child is missing.
		Transform t = parent.Find("DrawCall " + material);
		Assert.NotNull(t);
		return MeshOf(t);
	}

	[Fact]
	public void Batch_and_static_draws_merge_their_widgets_into_one_mesh_per_material()
	{
		UIAtlas atlas = Atlas();
		UIFont font = NewFont();
		var batch = Make<UIBatchDraw>("List");
		// The batch sits at (10, 20), yet expected coordinates stay local, so the merged mesh is
		// built in the batch's own space.
		batch.transform.position = new Vector3(10, 20, 0);
		var a = Widget<UISprite>("A", UIWidget.Pivot.TopLeft, batch.transform);
		var b = Widget<UISprite>("B", UIWidget.Pivot.TopLeft, batch.transform);
		var label = Widget<UITextLabel>("Label", UIWidget.Pivot.TopLeft, batch.transform);
		b.transform.localPosition = new Vector3(100, -5, 0);
		label.transform.localPosition = new Vector3(0, -50, 0);
		foreach (var w in new UISprite[] { a, b }) {
			w.atlas = atlas;
			w.spriteName = w == a ? "Button" : "Panel";
			// MakePixelPerfect takes the sprite's pixel size: 128 × 64 for Button and 64 × 64 for
			// Panel, as the quads below show.
			w.MakePixelPerfect();
		}
		label.font = font;
		label.size = 20;
		label.text = "ok";
		var rank = Widget<UIIntLabel>("Rank", UIWidget.Pivot.TopLeft, batch.transform);
		rank.transform.localPosition = new Vector3(0, -100, 0);
		rank.atlas = atlas;
		rank.numbersAtlasName = "Numbers";
		rank.digitSize = new Vector2(24, 32);
		rank.number = 7;
		foreach (var w in new UIStandardWidget[] { a, b, label, rank }) w.batchDraw = batch;
		Frames(1);

		Mesh m = DrawCall(batch.transform, "UIAtlas");
		// Both sprites and the rank digit share the atlas material: three quads. The two-glyph
		// text goes to its own font draw call of 8 vertices.
		Assert.Equal(12, m.vertices.Length);
		SpriteQuad(m, 0, 0, 0, 128, -64, 128, 718, 128, 64);
		SpriteQuad(m, 1, 100, -5, 164, -69, 256, 718, 64, 64);
		SpriteQuad(m, 2, 0, -100, 24, -132, 512 + 24 * 7, 782, 24, 32);
		Assert.Same(atlas.material, batch.transform.Find("DrawCall UIAtlas").GetComponent<MeshRenderer>().sharedMaterial);
		Assert.Equal(8, DrawCall(batch.transform, "Font Material").vertices.Length);
		Assert.Equal(6, batch.transform.childCount);	// four widgets and two draw calls
		// Batched widgets keep no mesh of their own.
		foreach (var w in new UIStandardWidget[] { a, b, label, rank }) Assert.Null(w.GetComponent<MeshFilter>());

		// Moved, recoloured and destroyed widgets show in the merged mesh on the next frame.
		a.transform.localPosition = new Vector3(0, 10, 0);
		b.color = new Color(0, 0, 1, 1);
		Frames(1);
		m = DrawCall(batch.transform, "UIAtlas");
		SpriteQuad(m, 0, 0, 10, 128, -54, 128, 718, 128, 64);
		SpriteQuad(m, 1, 100, -5, 164, -69, 256, 718, 64, 64);
		// colors[4] is the first vertex of quad 1, which is B, while A's vertices stay white.
		Assert.Equal(new Color(0, 0, 1, 1), m.colors[4]);
		Assert.Equal(Color.white, m.colors[0]);
		Object.Destroy(a.gameObject);
		// Object.Destroy only takes effect at the end of a frame, so the check waits two frames.
		Frames(2);
		m = DrawCall(batch.transform, "UIAtlas");
		// Only B and the rank digit remain, and B moves up to quad 0.
		Assert.Equal(8, m.vertices.Length);
		SpriteQuad(m, 0, 100, -5, 164, -69, 256, 718, 64, 64);

		// Switched out of batching a widget leaves the batch and draws itself; switched in, it joins its parent's batch.
		b.isBatch = false;
		var c = Widget<UISprite>("C", UIWidget.Pivot.TopLeft, batch.transform);
		c.atlas = atlas;
		c.spriteName = "White";
		c.size = new Vector2(8, 8);
		Frames(1);
		// With B out and C not yet batched, only the rank quad is left. B now draws itself from
		// its own origin, at 0 to 64.
		Assert.Equal(4, DrawCall(batch.transform, "UIAtlas").vertices.Length);
		SpriteQuad(MeshOf(b), 0, 0, 0, 64, -64, 256, 718, 64, 64);
		b.isBatch = true;
		c.isBatch = true;
		Frames(2);
		m = DrawCall(batch.transform, "UIAtlas");
		Assert.Equal(12, m.vertices.Length);
		// C is appended as quad 2 at its own local origin in the batch.
		SpriteQuad(m, 2, 0, 0, 8, -8, 512, 822, 8, 8);
		Assert.Null(c.GetComponent<MeshFilter>());

		// A static panel as a scene loads it: its widgets marked static before they wake.
		var panel = new GameObject("Static");
		panel.SetActive(false);
		panel.transform.position = new Vector3(-50, 0, 0);
		var draw = panel.AddComponent<UIStaticDraw>();
		var bg = Widget<UISprite>("Bg", UIWidget.Pivot.Center, panel.transform);
		var icon = Widget<UISprite>("Icon", UIWidget.Pivot.Center, panel.transform);
		icon.transform.localPosition = new Vector3(0, 30, 0);
		foreach (var w in new[] { bg, icon }) {
			// The private static flag is set while the panel is inactive, so it holds before the
			// widgets wake.
			Set(w, "mIsStatic", true);
			w.atlas = atlas;
			w.spriteName = w == bg ? "Panel" : "White";
			w.size = w == bg ? new Vector2(64, 64) : new Vector2(8, 8);
		}
		panel.SetActive(true);
		Frames(1);
		m = DrawCall(panel.transform, "UIAtlas");
		Assert.Equal(8, m.vertices.Length);
		SpriteQuad(m, 0, -32, 32, 32, -32, 256, 718, 64, 64);
		// The icon at local y 30 spans y 26 to 34.
		SpriteQuad(m, 1, -4, 34, 4, 26, 512, 822, 8, 8);
		// Unity's overloaded == reports a destroyed component as null, so the static draw removes
		// itself after merging. Assert.Null would test the plain reference and fail.
		Assert.True(draw == null);
		Assert.Null(bg.GetComponent<MeshFilter>());
		NoExceptions();
	}

	[Fact]
	public void Anchors_sit_on_their_side_of_the_camera_area_and_follow_it()
	{
		var ortho = Make<UIOrthoCamera>("UICamera");
		var topRight = Make<UIAnchor>("TopRight", ortho.transform);
		topRight.side = UIWidget.Pivot.TopRight;
		topRight.transform.localPosition = new Vector3(0, 0, 10);
		var bottom = Make<UIAnchor>("Bottom", ortho.transform);
		bottom.side = UIWidget.Pivot.Bottom;
		bottom.transform.localPosition = new Vector3(5, 5, 20);

		var persp = Make<UIPerspectiveCamera>("3DCamera");
		persp.transform.position = new Vector3(1000, 0, 0);
		var left = Make<UIAnchor>("Left", persp.transform);
		left.side = UIWidget.Pivot.Left;
		left.transform.localPosition = new Vector3(0, 3, 10);
		Frames(1);

		// Half of the 480-pixel screen height gives one world unit per pixel.
		Assert.Equal(240f, ortho.cam.orthographicSize);
		// An anchor replaces x and y with its side of the camera area but keeps its own z. The
		// bottom anchor's local (5, 5) offset is likewise overwritten at 354.
		Assert.Equal(new Vector3(400, 240, 10), topRight.transform.position);
		Assert.Equal(new Vector3(0, -240, 20), bottom.transform.position);
		// Half the view height at depth 10 for a half-angle of 30 degrees is about 5.77; times the
		// 800/480 aspect it gives a half-width of about 9.62, so the left anchor sits near x
		// 990.38.
		float half = 10 * Mathf.Tan(30 * Mathf.Deg2Rad);
		Vector3 l = left.transform.position;
		Assert.Equal(1000 - half * 800f / 480f, l.x, 3);
		Assert.Equal(0f, l.y, 3);

		// A new screen shape reaches the anchors once the camera is told its area changed.
		Host.SetScreen(1024, 600, 240);
		ortho.MarkAsChanged();
		Frames(1);
		// The new area is 1024 × 600, so the top-right corner moves to (512, 300).
		Assert.Equal(new Vector3(512, 300, 10), topRight.transform.position);
		Assert.Equal(new Vector3(0, -300, 20), bottom.transform.position);
		NoExceptions();
	}

	// An element with an 80 x 40 collider at (x, y), 10 in front of the camera.
	static T Element<T>(string name, float x, float y, Transform parent = null) where T : UIElement
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		// z 10 puts the element in front of a UI camera at the origin looking along +z.
		go.transform.localPosition = new Vector3(x, y, 10);
		go.AddComponent<BoxCollider>().size = new Vector3(80, 40, 1);
		return go.AddComponent<T>();
	}

	static void Touch(TouchPhase phase, float x, float y)
	{
		// Maps world coordinates to screen pixels for the 800 × 480 camera at the origin: world
		// (0, 0) is screen (400, 240).
		Touch(new Vector2(x + 400, y + 240), phase);
	}

	static void Tap(Component c)
	{
		// The tap lands on the element's centre.
		Vector3 p = c.transform.position;
		Touch(TouchPhase.Began, p.x, p.y);
		Touch(TouchPhase.Ended, p.x, p.y);
	}

	[Fact]
	public void A_touch_released_over_the_button_it_pressed_clicks_it_once()
	{
		var cam = UiCamera();
		var button = Element<UIScaleButton>("Start", 100, 50);
		button.hovered = new Vector3(1.1f, 1.1f, 1);
		button.pressed = new Vector3(0.9f, 0.9f, 1);
		int clicks = 0;
		object sender = null;
		button.onClick += (s, a) => { clicks++; sender = s; };
		Frames(1);

		// The collider of a button at (100, 50) spans x 60 to 140 and y 30 to 70, so (120, 60) is
		// inside.
		Touch(TouchPhase.Began, 120, 60);
		Assert.Equal(new Vector3(0.9f, 0.9f, 1), button.transform.localScale);
		Touch(TouchPhase.Stationary, 120, 60);
		Touch(TouchPhase.Ended, 120, 60);
		Assert.Equal(1, clicks);
		Assert.Same(button, sender);
		// Once the touch ends the scale returns to one, not to the hover scale.
		Assert.Equal(Vector3.one, button.transform.localScale);

		// Moved off before it ends, or pressed elsewhere: no click.
		Touch(TouchPhase.Began, 100, 50);
		Touch(TouchPhase.Moved, 100, 0);
		Touch(TouchPhase.Moved, 100, -50);
		// The touch ends at y -50, outside the collider. In the next press the touch starts off
		// the button, so returning over it at 418 does not count.
		Touch(TouchPhase.Ended, 100, -50);
		Touch(TouchPhase.Began, 100, -50);
		Touch(TouchPhase.Moved, 100, 50);
		Touch(TouchPhase.Ended, 100, 50);
		Assert.Equal(1, clicks);
		Assert.Equal(Vector3.one, button.transform.localScale);

		// Only layers the UI camera renders are hit.
		button.gameObject.layer = 8;
		// Removing layer 8 from the culling mask makes the button unhittable, so the tap adds no
		// click.
		cam.cam.cullingMask = ~(1 << 8);
		Tap(button);
		Assert.Equal(1, clicks);
		NoExceptions();
	}

	[Fact]
	public void A_check_box_flips_on_click_and_swaps_its_sprite()
	{
		UIAtlas atlas = Atlas();
		UiCamera();
		var box = Element<UICheckBox>("Sound", 0, 0);
		box.sprite = Widget<UISprite>("Mark", UIWidget.Pivot.Center, box.transform);
		box.sprite.atlas = atlas;
		box.checkedSpriteName = "CheckBox_On";
		box.uncheckedSpriteName = "CheckBox_Off";
		var seen = new List<bool>();
		box.onClick += (s, a) => seen.Add(((UICheckBox)s).isChecked);
		Frames(1);
		Rect off = atlas.GetSprite("CheckBox_Off").outer, on = atlas.GetSprite("CheckBox_On").outer;
		// The mark takes the pixel size of the current sprite and is centred on the box.
		Assert.Equal(new Vector2(off.width, off.height), box.sprite.size);
		SpriteQuad(MeshOf(box.sprite), 0, -off.width / 2, off.height / 2, off.width / 2, -off.height / 2, off.x, off.y, off.width, off.height);

		Tap(box);
		Assert.True(box.isChecked);
		Assert.Equal("CheckBox_On", box.sprite.spriteName);
		SpriteQuad(MeshOf(box.sprite), 0, -on.width / 2, on.height / 2, on.width / 2, -on.height / 2, on.x, on.y, on.width, on.height);
		Tap(box);
		// The callback reads isChecked already flipped, so the state changes before onClick fires.
		Assert.Equal(new[] { true, false }, seen);
		Assert.Equal("CheckBox_Off", box.sprite.spriteName);
		NoExceptions();
	}

	// An element that takes every capability and records what the generator sends it.
	class Probe : UIElement
	{
		public readonly List<string> log = new List<string>();
		public override bool canDrag { get { return true; } }
		public override bool canDrop { get { return true; } }
		public override bool canSelect { get { return true; } }
		/// <summary>
		/// Drop targets log the dragged element's name, so B records "drop A".
		/// </summary>
		public override object dragData { get { return name; } }
		public override void OnUIMouseEnter(UIEventGenerator g) { log.Add("enter"); }
		public override void OnUIMouseExit(UIEventGenerator g) { log.Add("exit"); }
		public override void OnUIMouseDown(UIEventGenerator g, int b) { log.Add("down" + b); }
		public override void OnUIMouseUp(UIEventGenerator g, int b) { log.Add("up" + b); }
		public override void OnUIMouseUpAsButton(UIEventGenerator g, int b) { log.Add("click" + b); }
		public override void OnUISelect(UIEventGenerator g) { log.Add("select"); }
		public override void OnUIDragStart(UIEventGenerator g) { log.Add("dragstart"); }
		public override void OnUIDrag(UIEventGenerator g) { log.Add("drag"); }
		public override void OnUIDragEnd(UIEventGenerator g) { log.Add("dragend"); }
		public override void OnUIDragEnter(UIEventGenerator g, object d) { log.Add("dragenter " + d); }
		public override void OnUIDragExit(UIEventGenerator g, object d) { log.Add("dragexit " + d); }
		public override void OnUIDragDrop(UIEventGenerator g, object d) { log.Add("drop " + d); }
		public override void OnUIKeyDown(UIEventGenerator g, KeyCode k) { log.Add("keydown " + k); }
		public override void OnUIKeyUp(UIEventGenerator g, KeyCode k) { log.Add("keyup " + k); }
	}

	[Fact]
	public void The_generator_drags_drops_selects_and_sends_keys_from_touches_and_gui_mouse_events()
	{
		UiCamera();
		var a = Element<Probe>("A", -100, 0);
		var b = Element<Probe>("B", 100, 0);
		Frames(1);
		Touch(TouchPhase.Began, -100, 0);
		Touch(TouchPhase.Moved, -90, 0);
		Touch(TouchPhase.Moved, 100, 0);
		Touch(TouchPhase.Ended, 100, 0);
		Host.QueueGuiKeyDown(KeyCode.Return);
		Host.QueueGuiKeyUp(KeyCode.Return);
		Frames(1);
		// The 10-pixel move on A logs nothing; reaching B logs exit, dragstart and drag. The
		// release over B ends the drag with no click, and the key events go to A, the selected
		// element.
		Assert.Equal(new[] { "enter", "down0", "select", "exit", "dragstart", "drag", "up0", "dragend", "keydown Return", "keyup Return" }, a.log);
		Assert.Equal(new[] { "dragenter A", "drop A" }, b.log);

		// Two fingers: when the first lifts, the second keeps its own hover and press.
		a.log.Clear();
		b.log.Clear();
		// Screen (300, 240) and (500, 240) are world (-100, 0) and (100, 0), the centres of A and
		// B.
		Vector2 onA = new Vector2(300, 240), onB = new Vector2(500, 240);
		Host.SetTouches(new Touch(0, onA, Vector2.zero, TouchPhase.Began));
		Frames(1);
		Host.SetTouches(new Touch(0, onA, Vector2.zero, TouchPhase.Stationary), new Touch(1, onB, Vector2.zero, TouchPhase.Began));
		Frames(1);
		Host.SetTouches(new Touch(0, onA, Vector2.zero, TouchPhase.Ended), new Touch(1, onB, Vector2.zero, TouchPhase.Stationary));
		Frames(1);
		Host.SetTouches(new Touch(1, onB, Vector2.zero, TouchPhase.Stationary));
		Frames(1);
		Host.SetTouches(new Touch(1, onB, Vector2.zero, TouchPhase.Ended));
		Frames(1);
		foreach (var p in new[] { a, b })
			Assert.Equal(new[] { "enter", "down0", "select", "up0", "click0", "exit" }, p.log);

		// Off the device the mouse drives it: hover by position, buttons by GUI events.
		Host.Reset();
		// A desktop platform switches input from touches to the mouse position and queued GUI
		// events.
		Host.platform = RuntimePlatform.WindowsPlayer;
		UiCamera();
		a = Element<Probe>("A", -100, 0);
		b = Element<Probe>("B", 100, 0);
		Host.SetMousePosition(new Vector3(300, 240, 0));
		Frames(1);
		Host.QueueGuiMouseDown(new Vector2(300, 240), 1);
		Host.QueueGuiMouseUp(new Vector2(300, 240), 1);
		Host.QueueGuiMouseDown(new Vector2(300, 240), 0);
		Host.QueueGuiMouseUp(new Vector2(300, 240), 0);
		Frames(1);
		Host.QueueGuiMouseDown(new Vector2(300, 240), 0);
		Host.QueueGuiMouseDrag(new Vector2(310, 240), 0);
		Frames(1);
		Host.SetMousePosition(new Vector3(500, 240, 0));
		Frames(1);
		Host.QueueGuiMouseUp(new Vector2(500, 240), 0);
		Frames(1);
		// Button 1 logs only down and up, with no select or click; each press of button 0 logs
		// select. The drag starts once the pointer leaves A.
		Assert.Equal(new[] { "enter", "down1", "up1", "down0", "select", "up0", "click0", "down0", "select", "exit", "dragstart", "drag", "drag", "up0", "dragend" }, a.log);
		Assert.Equal(new[] { "dragenter A", "drop A" }, b.log);
		NoExceptions();
	}

	// The main menu scene: camera, music, six buttons, the character, and the inactive panels and dialog template.
	static MainUI MainMenu()
	{
		var cam = UiCamera();
		var ui = new GameObject("MainUI").AddComponent<MainUI>();
		ui.anchor = new GameObject("Anchor").transform;
		ui.anchor.parent = cam.transform;
		ui.bgm = Make<BGMPlayer>("Music");
		// 441000 samples at 44100 Hz on one channel make a ten-second clip.
		ui.bgm.clips = new[] { AudioClip.Create("menu", 441000, 1, 44100, false) };
		ui.startButton = Element<UIButton>("Start", 0, 0);
		ui.shopButton = Element<UIButton>("Shop", -200, 0);
		ui.listButton = Element<UIButton>("List", 200, 0);
		ui.tutorialButton = Element<UIButton>("Tutorial", -200, -150);
		ui.aboutButton = Element<UIButton>("About", 200, -150);
		ui.moreGameButton = Element<UIButton>("More", 0, -150);
		ui.characterRen = Make<MeshRenderer>("Character");
		ui.characterRen.sharedMaterial = new Material(Shader.Find("Unlit/Texture"));

		// The dialog is kept inactive as a template; Escape spawns an active copy under the
		// anchor.
		var dialog = Inactive("ConfirmDialog").AddComponent<ConfirmDialog>();
		dialog.yesButton = Element<UIButton>("Yes", -100, 100, dialog.transform);
		dialog.noButton = Element<UIButton>("No", 100, 100, dialog.transform);
		ui.confirmDialogPrefab = dialog;

		var tutorial = Inactive("Tutorial").AddComponent<TutorialPanel>();
		tutorial.page = Widget<UITexture>("Page", UIWidget.Pivot.Center, tutorial.transform);
		tutorial.page.material = new Material(Shader.Find("Unlit/Texture"));
		tutorial.nextPageButton = Element<UIButton>("Next", 300, 150, tutorial.transform);
		// Next and IKnown share one spot, and the panel keeps only one of them active at a time.
		tutorial.iknownButton = Element<UIButton>("IKnown", 300, 150, tutorial.transform);
		tutorial.pages = new Texture[3];
		for (int i = 0; i < 3; i++) tutorial.pages[i] = new Texture2D(4, 4) { name = "Page" + i };
		ui.tutorialPanel = tutorial;

		var about = Inactive("About").AddComponent<AboutPanel>();
		about.backButton = Element<UIButton>("Back", 0, 150, about.transform);
		ui.aboutPanel = about;
		return ui;
	}

	[Fact]
	public void Main_menu_shows_the_role_fades_the_music_into_each_level_and_steps_its_panels()
	{
		GameData.Instance.roleName = "Bruno";
		MainUI ui = MainMenu();
		Frames(30);
		Assert.Equal("Bruno", ui.characterRen.material.mainTexture.name);
		// The more-games button is switched off by the menu on start.
		Assert.False(ui.moreGameButton.gameObject.activeSelf);
		var music = (AudioManager.Player)Get(ui.bgm, "player");
		Assert.True(music.isPlaying);
		Assert.Equal(1f, music.volume);

		Tap(ui.aboutButton);
		Assert.True(ui.aboutPanel.gameObject.activeSelf);
		Tap(ui.aboutPanel.backButton);
		Assert.False(ui.aboutPanel.gameObject.activeSelf);

		TutorialPanel t = ui.tutorialPanel;
		Tap(ui.tutorialButton);
		Assert.True(t.gameObject.activeSelf);
		for (int i = 0; i < 3; i++) {
			Assert.Equal("Page" + i, t.page.material.mainTexture.name);
			// Next shows on the first two pages and IKnown only on the last, and tapping IKnown
			// closes the panel.
			Assert.Equal(i < 2, t.nextPageButton.gameObject.activeSelf);
			Assert.Equal(i == 2, t.iknownButton.gameObject.activeSelf);
			Tap(i < 2 ? t.nextPageButton : t.iknownButton);
		}
		Assert.False(t.gameObject.activeSelf);

		// Escape asks to confirm with time stopped; "no" resumes.
		Host.PressKey(KeyCode.Escape);
		Frames(2);
		Assert.Equal(0f, Time.timeScale);
		// FindObjectOfType skips inactive objects, so this finds the spawned copy, not the
		// template.
		var dialog = (ConfirmDialog)Object.FindObjectOfType(typeof(ConfirmDialog));
		Assert.NotNull(dialog);
		Assert.Same(ui.anchor, dialog.transform.parent);
		Tap(dialog.noButton);
		Assert.Equal(1f, Time.timeScale);
		// "No" destroys the copy as well as restoring time.
		Assert.Null(Object.FindObjectOfType(typeof(ConfirmDialog)));
		Assert.False(Host.quitRequested);

		// Each of the three buttons fades the music out, then loads its level.
		foreach (string level in new[] { "main_scene", "shop", "rank_list" }) {
			UIButton b = level == "main_scene" ? ui.startButton : level == "shop" ? ui.shopButton : ui.listButton;
			Tap(b);
			Assert.True(ui.bgm.isFading);
			int frames = 0;
			// Frames are counted until a level load is requested, so frames × frameStep measures
			// the fade.
			Until(() => { frames++; return Host.lastLevelRequested != null; });
			Assert.Equal(level, Host.lastLevelRequested);
			Assert.InRange(frames * Host.frameStep, ui.bgm.fadeTime - 0.05f, ui.bgm.fadeTime + 0.05f);
			Assert.Equal(0f, music.volume);
			Frames(1);
			// Loading a level destroys the menu, which Unity's == reports as null. A fresh menu is
			// built for the next button.
			Assert.True(ui == null);
			Host.lastLevelRequested = null;
			ui = MainMenu();
			Frames(30);
			music = (AudioManager.Player)Get(ui.bgm, "player");
		}

		Host.PressKey(KeyCode.Escape);
		Frames(2);
		Tap(((ConfirmDialog)Object.FindObjectOfType(typeof(ConfirmDialog))).yesButton);
		Assert.True(Host.quitRequested);
		NoExceptions();
	}

	static void Volumes(float sound, float music)
	{
		// The saved setting and the live mixer must agree for each volume.
		Assert.Equal(sound, GameData.Instance.soundVolume);
		Assert.Equal(sound, AudioManager.effectVolume);
		Assert.Equal(music, GameData.Instance.musicVolume);
		Assert.Equal(music, AudioManager.backgroundVolume);
	}

	[Fact]
	public void Sound_check_boxes_set_the_saved_volumes_and_the_mixer()
	{
		UiCamera();
		var panel = new GameObject("Settings").AddComponent<SettingsPanel>();
		panel.sound = Element<UICheckBox>("Sound", -100, 0, panel.transform);
		panel.music = Element<UICheckBox>("Music", 100, 0, panel.transform);
		panel.mask = Element<UIButton>("Mask", 0, 0, panel.transform);
		// The full-screen mask sits at z 20, behind the boxes at z 10, so taps on a box hit the
		// box first and other taps hit the mask.
		panel.mask.transform.localPosition = new Vector3(0, 0, 20);
		panel.mask.GetComponent<BoxCollider>().size = new Vector3(800, 480, 1);
		Frames(1);
		Assert.True(panel.sound.isChecked && panel.music.isChecked);

		Tap(panel.sound);
		// Turning sound off leaves music at 0.5.
		Volumes(0, 0.5f);
		Tap(panel.music);
		Volumes(0, 0);
		Tap(panel.sound);
		Tap(panel.music);
		Volumes(1, 0.5f);
		Assert.True(panel.isVisable);
		Tap(panel.mask);
		// Tapping the mask hides the panel.
		Assert.False(panel.isVisable);

		// The pause panel's single sound button, from saved silence: on gives 1 and 0.5, off both 0.
		GameData.Instance.soundVolume = 0;
		var button = new GameObject("SoundButton").AddComponent<UISoundButton>();
		button.audioButton = Element<UICheckBox>("Check", 0, 0, button.transform);
		Frames(1);
		// A saved sound volume of 0 starts the single button unchecked.
		Assert.False(button.audioButton.isChecked);
		Tap(button.audioButton);
		Assert.True(button.audioButton.isChecked);
		Volumes(1, 0.5f);
		Tap(button.audioButton);
		Volumes(0, 0);
		NoExceptions();
	}
}
