// Stand-in for Unity 4's dynamic Font and CharacterInfo (engine, not rebuilt): plain box glyphs packed into a blank texture.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

	public struct CharacterInfo
	{
		public int index;
		public Rect uv;
		public Rect vert;
		public float width;
		public int size;
		public FontStyle style;
		public bool flipped;
	}

	public sealed class Font : Object
	{
		public delegate void FontTextureRebuildCallback();

		const int DefaultSize = 16;

		// A glyph's cell in the font texture, in pixels from the top-left corner.
		struct Glyph { public CharacterInfo info; public int px, py, pw, ph; }

		readonly Dictionary<long, Glyph> glyphs = new Dictionary<long, Glyph>();
		readonly List<long> order = new List<long>();
		Texture2D texture;
		Material m_Material;
		int cursorX, cursorY, rowHeight;

		public FontTextureRebuildCallback textureRebuildCallback { get; set; }

		public Font() { }
		public Font(string name) { this.name = name; }

		public Material material
		{
			get
			{
				if (m_Material == null)
				{
					m_Material = new Material(Shader.Find("GUI/Text Shader"));
					m_Material.name = "Font Material";
					m_Material.mainTexture = FontTexture();
				}
				return m_Material;
			}
			set { m_Material = value; }
		}

		Texture2D FontTexture()
		{
			if (texture == null) { texture = new Texture2D(256, 256, TextureFormat.Alpha8, false); texture.name = "Font Texture"; }
			return texture;
		}

		static long Key(char c, int size, FontStyle style) { return ((long)size << 24) | ((long)style << 16) | c; }

		public void RequestCharactersInTexture(string characters) { RequestCharactersInTexture(characters, 0, FontStyle.Normal); }
		public void RequestCharactersInTexture(string characters, int size) { RequestCharactersInTexture(characters, size, FontStyle.Normal); }

		// Adds missing glyphs; when any was added the texture counts as rebuilt and the callback fires.
		public void RequestCharactersInTexture(string characters, int size, FontStyle style)
		{
			if (characters == null) return;
			if (size <= 0) size = DefaultSize;
			bool added = false;
			foreach (char c in characters)
			{
				if (c < ' ') continue;
				long key = Key(c, size, style);
				if (glyphs.ContainsKey(key)) continue;
				glyphs[key] = Place(Metrics(c, size, style));
				order.Add(key);
				added = true;
			}
			if (added && textureRebuildCallback != null) textureRebuildCallback();
		}

		public bool GetCharacterInfo(char ch, out CharacterInfo info) { return GetCharacterInfo(ch, out info, 0, FontStyle.Normal); }
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size) { return GetCharacterInfo(ch, out info, size, FontStyle.Normal); }
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
		{
			Glyph g;
			if (glyphs.TryGetValue(Key(ch, size <= 0 ? DefaultSize : size, style), out g)) { info = Info(g); return true; }
			info = new CharacterInfo();
			return false;
		}

		// Plain metrics: ascent 0.7 and descent 0.1 of the size; wide (CJK) characters advance a full size, others 0.6.
		static CharacterInfo Metrics(char c, int size, FontStyle style)
		{
			int ascent = (int)Math.Round(size * 0.7f), descent = (int)Math.Round(size * 0.1f);
			int advance = c >= 0x1100 ? size : (int)Math.Round(size * 0.6f);
			CharacterInfo i = new CharacterInfo();
			i.index = c;
			i.size = size;
			i.style = style;
			i.width = advance;
			i.vert = new Rect(0, -descent, advance, ascent + descent);
			return i;
		}

		// Shelf packing; a full texture doubles in size and every glyph is placed again.
		Glyph Place(CharacterInfo info)
		{
			Texture2D t = FontTexture();
			Glyph g = new Glyph { info = info, pw = Math.Max(1, (int)info.vert.width), ph = Math.Max(1, (int)info.vert.height) };
			if (cursorX + g.pw > t.width) { cursorX = 0; cursorY += rowHeight; rowHeight = 0; }
			if (g.pw > t.width || cursorY + g.ph > t.height)
			{
				t.Resize(t.width * 2, t.height * 2);
				cursorX = cursorY = rowHeight = 0;
				foreach (long k in order) glyphs[k] = Place(glyphs[k].info);
				return Place(info);
			}
			g.px = cursorX; g.py = cursorY;
			cursorX += g.pw;
			rowHeight = Math.Max(rowHeight, g.ph);
			return g;
		}

		// UVs run top to bottom (negative height), as Unity 4 gives them for unflipped glyphs.
		CharacterInfo Info(Glyph g)
		{
			Texture2D t = FontTexture();
			CharacterInfo i = g.info;
			float u0 = (float)g.px / t.width, u1 = (float)(g.px + g.pw) / t.width;
			float vTop = 1f - (float)g.py / t.height, vBottom = 1f - (float)(g.py + g.ph) / t.height;
			i.uv = new Rect(u0, vTop, u1 - u0, vBottom - vTop);
			return i;
		}
	}
}
