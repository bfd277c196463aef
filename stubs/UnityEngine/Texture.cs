// Stand-in for Unity's Texture, Texture2D and RenderTexture (engine, not rebuilt): sizes and a pixel buffer; frames read back blank.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7 }

	public class Texture : Object
	{
		internal int m_Width, m_Height;

		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
	}

	public sealed class Texture2D : Texture
	{
		Color32[] m_Pixels;
		bool m_Readable = true;

		public TextureFormat format { get; private set; }
		public bool mipmap { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Width = width; m_Height = height;
			this.format = format; this.mipmap = mipmap;
		}

		// Pixels are kept bottom row first, allocated on first use.
		Color32[] Pixels()
		{
			if (m_Pixels == null || m_Pixels.Length != m_Width * m_Height) m_Pixels = new Color32[m_Width * m_Height];
			return m_Pixels;
		}

		// Texture sizes change only for font textures growing.
		internal void Resize(int w, int h) { m_Width = w; m_Height = h; m_Pixels = null; }

		// Copies the given area of the active render target; nothing is rendered, so the frame is opaque black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			if (!m_Readable) { Debug.LogError("Texture '" + name + "' is not readable."); return; }
			Color32[] p = Pixels();
			Color32 blank = new Color32(0, 0, 0, 255);
			// Only the size of source is used; its x and y are ignored, unlike Unity, which copies
			// from that position of the render target.
			int w = (int)source.width, h = (int)source.height;
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					int dx = destX + x, dy = destY + y;
					if (dx >= 0 && dy >= 0 && dx < m_Width && dy < m_Height) p[dy * m_Width + dx] = blank;
				}
		}

		public void Apply() { Apply(true, false); }
		public void Apply(bool updateMipmaps) { Apply(updateMipmaps, false); }
		/// <summary>
		/// Unlike Unity, nothing is uploaded and no mipmaps are built. The only effect is that
		/// makeNoLongerReadable drops the pixels, after which ReadPixels and EncodeToPNG log an
		/// error.
		/// </summary>
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
			if (makeNoLongerReadable) { m_Readable = false; m_Pixels = null; }
		}

		// 8-bit PNG, RGB for RGB24 textures and RGBA otherwise, top row first.
		public byte[] EncodeToPNG()
		{
			if (!m_Readable) { Debug.LogError("Texture '" + name + "' is not readable."); return null; }
			Color32[] p = Pixels();
			bool rgb = format == TextureFormat.RGB24;
			int bpp = rgb ? 3 : 4;
			byte[] raw = new byte[(m_Width * bpp + 1) * m_Height];
			int k = 0;
			for (int y = m_Height - 1; y >= 0; y--)
			{
				raw[k++] = 0;
				for (int x = 0; x < m_Width; x++)
				{
					Color32 c = p[y * m_Width + x];
					raw[k++] = c.r; raw[k++] = c.g; raw[k++] = c.b;
					if (!rgb) raw[k++] = c.a;
				}
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);

			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] ihdr = new byte[13];
			BigEndian(ihdr, 0, (uint)m_Width);
			BigEndian(ihdr, 4, (uint)m_Height);
			ihdr[8] = 8;
			ihdr[9] = (byte)(rgb ? 2 : 6);
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void BigEndian(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			BigEndian(head, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = Crc32(head, 4, 4, 0xFFFFFFFFu);
			crc = Crc32(data, 0, data.Length, crc) ^ 0xFFFFFFFFu;
			byte[] tail = new byte[4];
			BigEndian(tail, 0, crc);
			s.Write(tail, 0, 4);
		}

		static uint[] crcTable;
		static uint Crc32(byte[] data, int start, int count, uint crc)
		{
			if (crcTable == null)
			{
				uint[] t = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int j = 0; j < 8; j++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					t[n] = c;
				}
				crcTable = t;
			}
			for (int i = start; i < start + count; i++) crc = crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			return crc;
		}
	}

	public sealed class RenderTexture : Texture
	{
		public int depth;
		public RenderTextureFormat format;

		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			m_Width = width; m_Height = height; this.depth = depth; this.format = format;
		}
	}
}
