// Stand-in for Unity's Texture2D and ImageConversion (UnityEngine): pixels kept in memory with (0, 0)
// the bottom-left pixel, as in Unity; PNG files are read and written through the BigGustave package.
using System.IO;
using BigGustave;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp,
        Mirror,
        MirrorOnce
    }

    public class Texture2D : Object
    {
        private readonly Color[] pixels;

        /// <summary>
        /// mipChain and linear are ignored here, whereas Unity uses them to build mipmaps and pick
        /// linear color space.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            pixels = new Color[width * height];
        }

        public int width { get; }
        public int height { get; }
        public TextureFormat format { get; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }

        public Color GetPixel(int x, int y)
        {
            // Unity clamps or repeats out-of-range coordinates by wrapMode, but this stub indexes
            // the array directly. An x past the width reads the next row, and other overruns
            // throw.
            return pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            pixels[y * width + x] = color;
        }

        // Unity uploads the pixels to the graphics card here; this stand-in keeps them in memory only.
        public void Apply()
        {
        }

        internal static Texture2D LoadPNG(string path)
        {
            Png png = Png.Open(path);
            var texture = new Texture2D(png.Width, png.Height, TextureFormat.RGBA32, false, false);
            for (int x = 0; x < png.Width; x++)
            {
                for (int y = 0; y < png.Height; y++)
                {
                    Pixel pixel = png.GetPixel(x, png.Height - 1 - y);
                    texture.SetPixel(x, y, new Color(pixel.R / 255f, pixel.G / 255f, pixel.B / 255f, pixel.A / 255f));
                }
            }
            return texture;
        }
    }

    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            PngBuilder builder = PngBuilder.Create(tex.width, tex.height, true);
            for (int x = 0; x < tex.width; x++)
            {
                for (int y = 0; y < tex.height; y++)
                {
                    Color color = tex.GetPixel(x, y);
                    var pixel = new Pixel(ColorUtility.ToByte(color.r), ColorUtility.ToByte(color.g), ColorUtility.ToByte(color.b), ColorUtility.ToByte(color.a), false);
                    builder.SetPixel(pixel, x, tex.height - 1 - y);
                }
            }
            using var stream = new MemoryStream();
            builder.Save(stream);
            return stream.ToArray();
        }
    }
}
