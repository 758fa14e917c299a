// Stand-in for the Unity engine's textures (UnityEngine): Texture, Texture2D, RenderTexture. Pixels are kept in memory; nothing is drawn.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture : Object
	{
		protected int m_Width, m_Height;
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; this.depth = depth; }
		public int depth { get; set; }
		// The render target that ReadPixels reads; null is the screen.
		public static RenderTexture active { get; set; }
	}

	public class Texture2D : Texture
	{
		// Row 0 is the bottom row, as in Unity.
		Color[] m_Pixels;
		byte[] m_Encoded;

		public Texture2D(int width, int height) { Resize(width, height); }

		public override int width { get { return m_Width; } set { throw new InvalidOperationException("Texture2D.width is read-only"); } }
		public override int height { get { return m_Height; } set { throw new InvalidOperationException("Texture2D.height is read-only"); } }
		// The image bytes given to LoadImage (they are not decoded into pixels here).
		internal byte[] encodedBytes { get { return m_Encoded; } }

		void Resize(int w, int h) { m_Width = Math.Max(w, 0); m_Height = Math.Max(h, 0); m_Pixels = new Color[m_Width * m_Height]; }

		public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }
		/// <summary>
		/// Out-of-range coordinates are always clamped to the nearest edge pixel here, while Unity
		/// clamps or repeats them according to the texture's wrap mode, which this stub does not
		/// have.
		/// </summary>
		public Color GetPixel(int x, int y) { return m_Pixels[Mathf.Clamp(y, 0, m_Height - 1) * m_Width + Mathf.Clamp(x, 0, m_Width - 1)]; }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) m_Pixels[y * m_Width + x] = c; }
		public void SetPixels(Color[] colors) { SetPixels(0, 0, m_Width, m_Height, colors); }
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			if (colors == null || colors.Length < blockWidth * blockHeight)
				throw new ArgumentException("Array size must be at least width*height");
			if (x < 0 || y < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height)
				throw new ArgumentException("Texture rectangle is out of bounds");
			for (int j = 0; j < blockHeight; j++)
				Array.Copy(colors, j * blockWidth, m_Pixels, (y + j) * m_Width + x, blockWidth);
		}
		/// <summary>
		/// Both Apply overloads do nothing here. In Unity they upload pending pixel changes to the
		/// GPU, but this stub keeps pixels only in memory, so SetPixel results show in GetPixel and
		/// EncodeToPNG at once.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }

		// Copies from the active render target; nothing is rendered here, so the area reads as clear.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int j = 0; j < (int)source.height; j++)
				for (int i = 0; i < (int)source.width; i++)
					SetPixel(destX + i, destY + j, Color.clear);
		}

		// Reads the size from a PNG or JPEG header and keeps the bytes; false (and an 8x8 texture) when neither.
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!ReadImageSize(data, out w, out h)) { Resize(8, 8); m_Encoded = null; return false; }
			Resize(w, h);
			m_Encoded = (byte[])data.Clone();
			return true;
		}

		static int BE(byte[] d, int i, int n) { int v = 0; for (int k = 0; k < n; k++) v = (v << 8) | d[i + k]; return v; }

		static bool ReadImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null) return false;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G' && BE(d, 12, 4) == 0x49484452)
			{
				w = BE(d, 16, 4); h = BE(d, 20, 4);
				return w > 0 && h > 0;
			}
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length && d[i] == 0xFF)
				{
					int marker = d[i + 1];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						h = BE(d, i + 5, 2); w = BE(d, i + 7, 2);
						return w > 0 && h > 0;
					}
					i += 2 + BE(d, i + 2, 2);
				}
			}
			return false;
		}

		// A PNG (8-bit RGBA) of the pixel buffer.
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
				for (int y = m_Height - 1; y >= 0; y--)
				{
					z.WriteByte(0);
					for (int x = 0; x < m_Width; x++)
					{
						Color32 c = m_Pixels[y * m_Width + x];
						z.WriteByte(c.r); z.WriteByte(c.g); z.WriteByte(c.b); z.WriteByte(c.a);
					}
				}
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			var ihdr = new byte[13];
			PutBE(ihdr, 0, m_Width); PutBE(ihdr, 4, m_Height);
			ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void PutBE(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }

		static uint[] s_Crc;
		static void Chunk(Stream s, string type, byte[] data)
		{
			if (s_Crc == null)
			{
				var t = new uint[256];
				for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; }
				s_Crc = t;
			}
			var head = new byte[8];
			PutBE(head, 0, data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			uint crc = 0xFFFFFFFFu;
			for (int i = 4; i < 8; i++) crc = s_Crc[(crc ^ head[i]) & 0xFF] ^ (crc >> 8);
			foreach (byte b in data) crc = s_Crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
			var tail = new byte[4];
			PutBE(tail, 0, (int)(crc ^ 0xFFFFFFFFu));
			s.Write(head, 0, 8); s.Write(data, 0, data.Length); s.Write(tail, 0, 4);
		}
	}
}
