// Stand-in for the Unity engine (Unity is not on this machine): textures as plain pixel arrays
// (row 0 at the bottom, as in Unity), decoded and encoded with StbImageSharp and
// StbImageWriteSharp, render textures, Blit and sprites.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public enum FilterMode { Point, Bilinear }

    public class Texture : Object
    {
        internal Color[] pixels;
        public FilterMode filterMode;

        public int width { get; protected set; }
        public int height { get; protected set; }

        protected void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color[w * h];
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Resize(width, height);
        }

        public TextureFormat format { get; }

        public Color[] GetPixels() => (Color[])pixels.Clone();

        public void SetPixels(Color[] colors) => colors.CopyTo(pixels, 0);

        // Nothing to upload: there is no graphics device.
        public void Apply() { }

        // Copies a block of RenderTexture.active into this texture at destX, destY.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture active = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    pixels[(destY + y) * width + destX + x] = active.pixels[((int)source.y + y) * active.width + (int)source.x + x];
        }

        // Takes the size and pixels of a PNG, JPEG, BMP, GIF or TGA file; false when the bytes are
        // no image.
        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            Resize(image.Width, image.Height);
            for (int i = 0; i < pixels.Length; i++)
            {
                int at = (((height - 1 - i / width) * width) + i % width) * 4;
                pixels[i] = new Color(image.Data[at] / 255f, image.Data[at + 1] / 255f, image.Data[at + 2] / 255f, image.Data[at + 3] / 255f);
            }
            return true;
        }

        public byte[] EncodeToJPG()
        {
            var data = new byte[pixels.Length * 4];
            for (int i = 0; i < pixels.Length; i++)
            {
                Color c = pixels[((height - 1 - i / width) * width) + i % width];
                data[i * 4] = (byte)(Math.Clamp(c.r, 0, 1) * 255);
                data[i * 4 + 1] = (byte)(Math.Clamp(c.g, 0, 1) * 255);
                data[i * 4 + 2] = (byte)(Math.Clamp(c.b, 0, 1) * 255);
                data[i * 4 + 3] = (byte)(Math.Clamp(c.a, 0, 1) * 255);
            }
            using var stream = new MemoryStream();
            new ImageWriter().WriteJpg(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, 75);
            return stream.ToArray();
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public static RenderTexture GetTemporary(int width, int height)
        {
            var texture = new RenderTexture();
            texture.Resize(width, height);
            return texture;
        }

        // GetTemporary makes a new one each time, so releasing only drops its pixels.
        public static void ReleaseTemporary(RenderTexture temp) => temp.pixels = null;
    }

    public static class Graphics
    {
        // Scales the source over the whole target, sampling between the four nearest pixels.
        public static void Blit(Texture source, RenderTexture dest)
        {
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                {
                    float u = Math.Clamp((x + 0.5f) * source.width / dest.width - 0.5f, 0, source.width - 1);
                    float v = Math.Clamp((y + 0.5f) * source.height / dest.height - 0.5f, 0, source.height - 1);
                    int x0 = (int)u, y0 = (int)v, x1 = Math.Min(x0 + 1, source.width - 1), y1 = Math.Min(y0 + 1, source.height - 1);
                    Color bottom = Mix(source.pixels[y0 * source.width + x0], source.pixels[y0 * source.width + x1], u - x0);
                    Color top = Mix(source.pixels[y1 * source.width + x0], source.pixels[y1 * source.width + x1], u - x0);
                    dest.pixels[y * dest.width + x] = Mix(bottom, top, v - y0);
                }
        }

        static Color Mix(Color a, Color b, float t) =>
            new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }
}
