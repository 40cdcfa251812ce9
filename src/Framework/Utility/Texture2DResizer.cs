/*
 * Resamples a texture to a new size with bilinear filtering and writes the result back into the
 * same texture. Each target pixel's centre is mapped into source coordinates, clamped to the edge
 * pixels, and blended from the two source rows and two columns around it. All source pixels are
 * read before the texture is resized.
 */
using System;
using UnityEngine;

namespace Framework.Utility
{
    public static class Texture2DResizer
    {
        /// <summary>
        /// Resizes the texture in place to width by height, each new pixel blended from the four
        /// source pixels nearest its centre.
        /// </summary>
        public static void Bilinear(Texture2D texture, int width, int height)
        {
            // Zero or negative sizes throw before the texture is read or changed.
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("Size must be positive: " + width + " x " + height);
            }

            Color[] source = texture.GetPixels();
            int sourceWidth = texture.width;
            int sourceHeight = texture.height;
            var result = new Color[width * height];
            float ratioX = (float) sourceWidth / width;
            float ratioY = (float) sourceHeight / height;

            for (int y = 0; y < height; y++)
            {
                // Maps pixel centres: shrinking 4 rows to 2 gives ratio 2, so row 0 samples 0.5
                // and row 1 samples 2.5, blending rows 0 and 1, then 2 and 3, half and half.
                float sy = Mathf.Clamp((y + 0.5f) * ratioY - 0.5f, 0f, sourceHeight - 1);
                int y0 = (int) sy;
                // On the last row y1 equals y0, so the edge row repeats instead of reading past
                // the array.
                int y1 = Math.Min(y0 + 1, sourceHeight - 1);
                float fy = sy - y0;
                for (int x = 0; x < width; x++)
                {
                    float sx = Mathf.Clamp((x + 0.5f) * ratioX - 0.5f, 0f, sourceWidth - 1);
                    int x0 = (int) sx;
                    int x1 = Math.Min(x0 + 1, sourceWidth - 1);
                    float fx = sx - x0;
                    Color bottom = Color.Lerp(source[y0 * sourceWidth + x0], source[y0 * sourceWidth + x1], fx);
                    Color top = Color.Lerp(source[y1 * sourceWidth + x0], source[y1 * sourceWidth + x1], fx);
                    result[y * width + x] = Color.Lerp(bottom, top, fy);
                }
            }

            // Resize leaves the contents undefined, so the samples are taken beforehand and
            // written back with SetPixels and Apply.
            texture.Resize(width, height);
            texture.SetPixels(result);
            texture.Apply();
        }
    }
}
