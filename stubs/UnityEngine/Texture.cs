// Stand-in for Unity's textures and drawing (Texture, Texture2D, RenderTexture, Graphics, GL, ImageConversion):
// pixels live in Color arrays, row 0 at the bottom; encoding and decoding hand on to StbImageWriteSharp/StbImageSharp.
using System;
using System.IO;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal Color[] pixels = Array.Empty<Color>();

        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        internal void Allocate(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color[w * h];
        }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// mipChain is ignored and no mip levels are kept, while Unity builds a mip chain when it
        /// is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Allocate(width, height);
            format = textureFormat;
        }

        public Color[] GetPixels() => (Color[])pixels.Clone();

        public void SetPixels(Color[] colors) => Array.Copy(colors, pixels, pixels.Length);

        /// <summary>
        /// Coordinates outside the texture are always clamped to the edge, whereas Unity's GetPixel
        /// follows the texture's wrap mode and repeats under Repeat.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];

        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;

        public bool Reinitialize(int width, int height)
        {
            Allocate(width, height);
            return true;
        }

        /// <summary>
        /// This does nothing because reads and draws use the pixel array directly, so changes show
        /// without Apply, unlike Unity, where the GPU copy only updates on Apply.
        /// </summary>
        public void Apply(bool updateMipmaps = true) { }

        /// <summary>Copies the source rect of the active render target (the screen when none is set) to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            var from = RenderTexture.Target;
            int sx = (int)source.x, sy = (int)source.y;
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int tx = destX + x, ty = destY + y, fx = sx + x, fy = sy + y;
                    if (tx < 0 || ty < 0 || tx >= width || ty >= height || fx < 0 || fy < 0 || fx >= from.width || fy >= from.height) continue;
                    pixels[ty * width + tx] = from.pixels[fy * from.width + fx];
                }
            }
        }
    }

    public class RenderTexture : Texture
    {
        private static RenderTexture _screen;

        static RenderTexture() => Frames.OnReset += () => active = null;

        /// <summary>The current render target; null means the screen.</summary>
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth) => Allocate(width, height);

        /// <summary>The active target, or a blank screen of Screen.width by Screen.height.</summary>
        internal static RenderTexture Target
        {
            get
            {
                if (active != null) return active;
                if (_screen == null || _screen.width != Screen.width || _screen.height != Screen.height)
                {
                    _screen = new RenderTexture(Screen.width, Screen.height, 24) { name = "Screen" };
                }
                return _screen;
            }
        }
    }

    public static class Graphics
    {
        public static void SetRenderTarget(RenderTexture rt) => RenderTexture.active = rt;

        /// <summary>Draws the texture upright, nearest-sampled, over the rect mapped through GL's pixel matrix.</summary>
        public static void DrawTexture(Rect screenRect, Texture texture)
        {
            var to = RenderTexture.Target;
            var m = GL.Matrix ?? (0f, to.width, 0f, to.height);
            float ToX(float x) => (x - m.left) / (m.right - m.left) * to.width;
            float ToY(float y) => (y - m.bottom) / (m.top - m.bottom) * to.height;
            float x0 = Math.Min(ToX(screenRect.xMin), ToX(screenRect.xMax)), x1 = Math.Max(ToX(screenRect.xMin), ToX(screenRect.xMax));
            float y0 = Math.Min(ToY(screenRect.yMin), ToY(screenRect.yMax)), y1 = Math.Max(ToY(screenRect.yMin), ToY(screenRect.yMax));
            if (texture.width == 0 || texture.height == 0 || x1 <= x0 || y1 <= y0) return;
            for (int y = Math.Max(0, (int)y0); y < Math.Min(to.height, (int)Math.Ceiling(y1)); y++)
            {
                for (int x = Math.Max(0, (int)x0); x < Math.Min(to.width, (int)Math.Ceiling(x1)); x++)
                {
                    // u and v pick the one texel under the pixel centre whatever filterMode is
                    // set, whereas Unity would blend neighbouring texels under Bilinear.
                    int u = Math.Clamp((int)((x + 0.5f - x0) / (x1 - x0) * texture.width), 0, texture.width - 1);
                    int v = Math.Clamp((int)((y + 0.5f - y0) / (y1 - y0) * texture.height), 0, texture.height - 1);
                    to.pixels[y * to.width + x] = texture.pixels[v * texture.width + u];
                }
            }
        }
    }

    public static class GL
    {
        static GL() => Frames.OnReset += () => Matrix = null;

        /// <summary>left, right, bottom, top of the pixel matrix; null maps to the target's pixels.</summary>
        internal static (float left, float right, float bottom, float top)? Matrix;

        public static void LoadPixelMatrix(float left, float right, float bottom, float top) => Matrix = (left, right, bottom, top);

        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f)
        {
            if (clearColor) Array.Fill(RenderTexture.Target.pixels, backgroundColor);
        }
    }

    public static class ImageConversion
    {
        public static byte[] EncodeToJPG(this Texture2D tex, int quality = 75)
        {
            var data = new byte[tex.width * tex.height * 4];
            for (int y = 0; y < tex.height; y++)
            {
                for (int x = 0; x < tex.width; x++)
                {
                    var c = tex.pixels[(tex.height - 1 - y) * tex.width + x];
                    int i = (y * tex.width + x) * 4;
                    data[i] = ToByte(c.r);
                    data[i + 1] = ToByte(c.g);
                    data[i + 2] = ToByte(c.b);
                    data[i + 3] = ToByte(c.a);
                }
            }
            using var stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WriteJpg(data, tex.width, tex.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, quality);
            return stream.ToArray();
        }

        /// <summary>Decodes PNG/JPG/... bytes into the texture, resizing it; false for bytes that are no image.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            StbImageSharp.ImageResult image;
            try { image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (image?.Data == null) return false;
            tex.Reinitialize(image.Width, image.Height);
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    int i = ((image.Height - 1 - y) * image.Width + x) * 4;
                    tex.pixels[y * image.Width + x] = new Color(image.Data[i] / 255f, image.Data[i + 1] / 255f, image.Data[i + 2] / 255f, image.Data[i + 3] / 255f);
                }
            }
            return true;
        }

        private static byte ToByte(float f) => (byte)Math.Round(Math.Clamp(f, 0f, 1f) * 255f);
    }
}
