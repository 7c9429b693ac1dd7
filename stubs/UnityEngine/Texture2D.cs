// Stand-in for the Unity engine (UnityEngine.Texture2D): a texture whose pixels are kept in memory (Get/SetPixels, raw data).
using System;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, RGBA4444 = 13, BGRA32 = 14 }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public TextureFormat format { get; private set; }
        public int mipmapCount { get; private set; }

        // A blank placeholder (e.g. missing art loaded by Resources): 1x1, clear.
        public Texture2D() : this(1, 1) { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture size must not be negative");
            base.width = width;
            base.height = height;
            this.format = format;
            // The mipmap argument is ignored and mipmapCount stays 1, while Unity builds a full
            // mip chain when it is true.
            mipmapCount = 1;
        }

        // Pixels are made on first use so that large blank placeholders cost nothing.
        Color[] Pixels
        {
            get
            {
                if (pixels == null)
                {
                    pixels = new Color[base.width * base.height];
                    // Unity fills a new texture with a default colour; plain opaque white is used here.
                    for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color(1f, 1f, 1f, 1f);
                }
                return pixels;
            }
        }

        public override int width { get { return base.width; } set { throw new NotSupportedException("Texture2D width is fixed; use Resize"); } }
        public override int height { get { return base.height; } set { throw new NotSupportedException("Texture2D height is fixed; use Resize"); } }

        public bool Resize(int width, int height)
        {
            base.width = width;
            base.height = height;
            pixels = null;
            return true;
        }

        int Index(int x, int y)
        {
            // Unity's default wrap mode is Repeat.
            int w = base.width, h = base.height;
            // The texture's wrapMode is never read here, so coordinates always repeat, where Unity
            // clamps or repeats according to wrapMode.
            x %= w; if (x < 0) x += w;
            y %= h; if (y < 0) y += h;
            return y * w + x;
        }

        public Color GetPixel(int x, int y)
        {
            if (Pixels.Length == 0) return new Color(0f, 0f, 0f, 0f);
            return Pixels[Index(x, y)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (Pixels.Length == 0) return;
            Pixels[Index(x, y)] = color;
        }

        public Color GetPixelBilinear(float u, float v)
        {
            // Takes the nearest texel (for example, u 0.5 on a width of 4 reads x 2) instead of
            // blending the four nearest texels as Unity does.
            return GetPixel(Mathf.FloorToInt(u * base.width), Mathf.FloorToInt(v * base.height));
        }

        public Color[] GetPixels() { return (Color[])Pixels.Clone(); }

        /// <summary>
        /// miplevel is ignored here, as it is in SetPixels below; Unity reads or writes that mip
        /// level.
        /// </summary>
        public Color[] GetPixels(int miplevel) { return GetPixels(); }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    result[j * blockWidth + i] = Pixels[CheckedIndex(x + i, y + j)];
            return result;
        }

        int CheckedIndex(int x, int y)
        {
            if (x < 0 || y < 0 || x >= base.width || y >= base.height)
                throw new ArgumentException("Pixel block is outside the texture");
            return y * base.width + x;
        }

        public void SetPixels(Color[] colors) { SetPixels(colors, 0); }

        public void SetPixels(Color[] colors, int miplevel)
        {
            if (colors == null || colors.Length != Pixels.Length)
                throw new ArgumentException("Array size must match texture width * height");
            Array.Copy(colors, Pixels, Pixels.Length);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight)
                throw new ArgumentException("Array size must be at least blockWidth * blockHeight");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    Pixels[CheckedIndex(x + i, y + j)] = colors[j * blockWidth + i];
        }

        public Color32[] GetPixels32()
        {
            var result = new Color32[Pixels.Length];
            for (int i = 0; i < Pixels.Length; i++) result[i] = ToColor32(Pixels[i]);
            return result;
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length != Pixels.Length)
                throw new ArgumentException("Array size must match texture width * height");
            for (int i = 0; i < Pixels.Length; i++) Pixels[i] = FromColor32(colors[i]);
        }

        // Raw bytes in this texture's format (Alpha8: one alpha byte per pixel; RGB24; RGBA32; ARGB32; BGRA32).
        public void LoadRawTextureData(byte[] data)
        {
            int n = Pixels.Length;
            int bpp = BytesPerPixel();
            if (data == null || data.Length < n * bpp) throw new ArgumentException("Not enough data provided");
            for (int i = 0; i < n; i++)
            {
                int o = i * bpp;
                switch (format)
                {
                    case TextureFormat.Alpha8: Pixels[i] = new Color(1f, 1f, 1f, data[o] / 255f); break;
                    case TextureFormat.RGB24: Pixels[i] = new Color(data[o] / 255f, data[o + 1] / 255f, data[o + 2] / 255f, 1f); break;
                    case TextureFormat.ARGB32: Pixels[i] = new Color(data[o + 1] / 255f, data[o + 2] / 255f, data[o + 3] / 255f, data[o] / 255f); break;
                    case TextureFormat.BGRA32: Pixels[i] = new Color(data[o + 2] / 255f, data[o + 1] / 255f, data[o] / 255f, data[o + 3] / 255f); break;
                    default: Pixels[i] = new Color(data[o] / 255f, data[o + 1] / 255f, data[o + 2] / 255f, data[o + 3] / 255f); break;
                }
            }
        }

        public byte[] GetRawTextureData()
        {
            int bpp = BytesPerPixel();
            var data = new byte[Pixels.Length * bpp];
            for (int i = 0; i < Pixels.Length; i++)
            {
                Color32 c = ToColor32(Pixels[i]);
                int o = i * bpp;
                switch (format)
                {
                    case TextureFormat.Alpha8: data[o] = c.a; break;
                    case TextureFormat.RGB24: data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b; break;
                    case TextureFormat.ARGB32: data[o] = c.a; data[o + 1] = c.r; data[o + 2] = c.g; data[o + 3] = c.b; break;
                    case TextureFormat.BGRA32: data[o] = c.b; data[o + 1] = c.g; data[o + 2] = c.r; data[o + 3] = c.a; break;
                    default: data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b; data[o + 3] = c.a; break;
                }
            }
            return data;
        }

        int BytesPerPixel()
        {
            switch (format)
            {
                case TextureFormat.Alpha8: return 1;
                case TextureFormat.RGB24: return 3;
                // RGB565, R16 and the 4444 formats fall here and are read and written as four
                // bytes of RGBA, whereas Unity stores them in two bytes per pixel.
                default: return 4;
            }
        }

        // Uploading to a graphics card: nothing to do, Pixels are already the texture.
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        /// <summary>
        /// makeNoLongerReadable has no effect here and the pixels stay readable, while Unity drops
        /// the CPU copy.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        static byte ToByte(float f) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f); }
        static Color32 ToColor32(Color c) { return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a)); }
        static Color FromColor32(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
    }
}
