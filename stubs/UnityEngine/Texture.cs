// Stand-in for UnityEngine.Texture, Texture2D and RenderTexture: sizes and a pixel array; LoadImage reads PNG/JPEG sizes; nothing is drawn.
using System;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34 }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.format = format;
			Resize(width, height);
		}

		public TextureFormat format { get; private set; }

		void Resize(int width, int height)
		{
			this.width = Math.Max(0, width);
			this.height = Math.Max(0, height);
			pixels = new Color[this.width * this.height];
			for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.white;
		}

		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, pixels, pixels.Length);
		}
		/// <summary>
		/// Does nothing here, whereas Unity uploads the pixel changes to the GPU.
		/// </summary>
		public void Apply(bool updateMipmaps) { }

		// Reads the image size from a PNG or JPEG header and resizes to it; the pixels are not decoded.
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!ImageSize(data, out w, out h)) return false;
			// Only the size changes here, whereas Unity also decodes the pixels and switches the
			// format, to RGB24 for JPEG and ARGB32 for PNG.
			Resize(w, h);
			return true;
		}

		static bool ImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null) return false;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == (byte)'P' && d[2] == (byte)'N' && d[3] == (byte)'G')
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return w > 0 && h > 0;
			}
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length)
				{
					if (d[i] != 0xFF) { i++; continue; }
					byte m = d[i + 1];
					if (m == 0xFF || m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7)) { i += 2; continue; }
					int len = (d[i + 2] << 8) | d[i + 3];
					if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
					{
						h = (d[i + 5] << 8) | d[i + 6];
						w = (d[i + 7] << 8) | d[i + 8];
						return w > 0 && h > 0;
					}
					i += 2 + len;
				}
			}
			return false;
		}
	}

	public class RenderTexture : Texture
	{
		public int depth;

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}
	}
}
