// Stands in for Unity's textures (Texture, Texture2D, RenderTexture, WebCamTexture and their formats).
// Texture2D holds its pixels (row 0 at the bottom, like Unity) and reads/writes real PNG bytes (BigGustave);
// a RenderTexture has nothing drawn on it (it reads as black); the device has one (front) camera whose frames are
// blank (black) at the size asked for.
using System;
using BigGustave;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }

	public partial class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public partial class Texture2D : Texture
	{
		private Color32[] m_Pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			format = textureFormat;
			Resize(width, height);
		}

		public TextureFormat format { get; private set; }

		private void Resize(int w, int h)
		{
			base.width = w;
			base.height = h;
			m_Pixels = new Color32[w * h];
		}

		public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }

		public void SetPixels(Color[] colors)
		{
			if (colors.Length != m_Pixels.Length)
				throw new ArgumentException("Array size must be at least width*height");
			for (int i = 0; i < colors.Length; i++)
				m_Pixels[i] = colors[i];
		}

		public void SetPixels32(Color32[] colors)
		{
			if (colors.Length != m_Pixels.Length)
				throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, m_Pixels, colors.Length);
		}

		public void Apply() { }

		// Copies the active RenderTexture's rectangle to (destX, destY); nothing is rendered, so it is black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height && destY + y < height; y++)
				for (int x = 0; x < (int)source.width && destX + x < width; x++)
					m_Pixels[(destY + y) * width + destX + x] = new Color32(0, 0, 0, 255);
		}

		public byte[] EncodeToPNG()
		{
			// Always RGBA (BigGustave can't read back the RGB images it writes); RGB24 textures are opaque.
			bool alpha = format != TextureFormat.RGB24;
			PngBuilder png = PngBuilder.Create(width, height, true);
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					Color32 c = m_Pixels[y * width + x];
					png.SetPixel(new Pixel(c.r, c.g, c.b, alpha ? c.a : (byte)255, false), x, height - 1 - y);
				}
			return png.Save();
		}

		// Replaces size and pixels with the PNG's; false (texture unchanged) when the bytes are no PNG.
		public bool LoadImage(byte[] data)
		{
			Png png;
			try
			{
				png = Png.Open(data);
			}
			catch (Exception)
			{
				return false;
			}
			Resize(png.Width, png.Height);
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					Pixel p = png.GetPixel(x, height - 1 - y);
					m_Pixels[y * width + x] = new Color32(p.R, p.G, p.B, p.A);
				}
			return true;
		}
	}

	public partial class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
		}

		public static RenderTexture active { get; set; }

		// nothing is drawn on it, so it never holds a surface to release
		public bool IsCreated() { return false; }
		public void Release() { }
	}

	public partial struct WebCamDevice
	{
		public string name { get; set; }
		public bool isFrontFacing { get; set; }
	}

	// The device's one camera, front-facing: a texture on it is Unity's 16x16 placeholder until played, then a new
	// blank (black) frame every frame at the requested size, upright.
	public partial class WebCamTexture : Texture
	{
		private readonly int m_RequestedWidth, m_RequestedHeight;
		private bool m_Playing;

		public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
		{
			m_RequestedWidth = requestedWidth;
			m_RequestedHeight = requestedHeight;
			width = 16;
			height = 16;
		}

		public static WebCamDevice[] devices { get { return new[] { new WebCamDevice { name = "camera", isFrontFacing = true } }; } }

		public bool didUpdateThisFrame { get { return m_Playing; } }
		public int videoRotationAngle { get { return 0; } }

		public void Play()
		{
			m_Playing = true;
			width = m_RequestedWidth;
			height = m_RequestedHeight;
		}

		public void Stop() { m_Playing = false; }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) { return Blank<Color>(blockWidth * blockHeight, Color.black); }
		public Color32[] GetPixels32() { return Blank<Color32>(width * height, Color.black); }

		private static C[] Blank<C>(int count, C black)
		{
			C[] pixels = new C[count];
			Array.Fill(pixels, black);
			return pixels;
		}
	}
}
