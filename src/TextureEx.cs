using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Architecture
{
    public static class TextureEx
    {
        /// <summary>
        /// Renders through the GPU into the active render target, then reads those pixels into a
        /// new texture. The result is not yet applied.
        /// </summary>
        public static Texture2D Scaled(Texture2D src, int width, int height, FilterMode mode = FilterMode.Trilinear)
        {
            Rect texR = new Rect(0,0,width,height);
            RenderTexture previous = RenderTexture.active;
            RenderTexture rtt = _gpu_scale(src,width,height,mode);

            //Get rendered data back to a new texture
            Texture2D result = new Texture2D(width, height, TextureFormat.ARGB32, true);
            result.Reinitialize(width, height);
            result.ReadPixels(texR,0,0,true);
            RenderTexture.active = previous;
            UnityEngine.Object.Destroy(rtt);
            return result;
        }

        /// <summary>
        /// Resizes tex in place. Apply uploads the new pixels and rebuilds mips.
        /// </summary>
        public static void Scale(Texture2D tex, int width, int height, FilterMode mode = FilterMode.Trilinear)
        {
            Rect texR = new Rect(0,0,width,height);
            RenderTexture previous = RenderTexture.active;
            RenderTexture rtt = _gpu_scale(tex,width,height,mode);

            // Update new texture
            tex.Reinitialize(width, height);
            tex.ReadPixels(texR,0,0,true);
            tex.Apply(true);
            RenderTexture.active = previous;
            UnityEngine.Object.Destroy(rtt);
        }
        
        /// <summary>
        /// Leaves the new render texture set as the render target, because ReadPixels reads from
        /// there afterwards. The caller then restores the previous target and destroys it.
        /// </summary>
        static RenderTexture _gpu_scale ( Texture2D src, int width, int height, FilterMode fmode )
        {
            //We need the source texture in VRAM because we render with it
            src.filterMode = fmode;
            // Upload so the GPU samples the current pixels.
            src.Apply(true);        

            //Using RTT for best quality and performance. Thanks, Unity 5
            RenderTexture rtt = new RenderTexture(width, height, 32);

            Graphics.SetRenderTarget(rtt);

            //Setup 2D matrix in range 0..1, so nobody needs to care about sized
            GL.LoadPixelMatrix(0,1,1,0);

            //Then clear & draw the texture to fill the entire RTT.
            GL.Clear(true,true,new Color(0,0,0,0));
            // Draws the texture stretched over the full target.
            Graphics.DrawTexture(new Rect(0,0,1,1), src);
            return rtt;
        }

        public static string EncodeToJPGBase64(Texture2D previewImage)
        {
            // JPG drops alpha and is lossy.
            return Convert.ToBase64String(previewImage.EncodeToJPG());
        }

        [CanBeNull]
        public static Texture2D DecodePreviewTexture(string previewBase64)
        {
            // Returns null for empty input or undecodable image bytes. Malformed Base64 throws.
            if (string.IsNullOrEmpty(previewBase64))
            {
                return null;
            }
            var encodedTexture = Convert.FromBase64String(previewBase64);
            // LoadImage resizes the texture to the size of the image.
            Texture2D texture2D = new Texture2D(0, 0);
            if (!texture2D.LoadImage(encodedTexture))
            {
                return null;
            }
            return texture2D;
        }
    }
}
