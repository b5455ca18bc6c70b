/*
 * Extension helpers on Unity Color for reading or replacing alpha and for RGBA hex output.
 */
using System;
using UnityEngine;

namespace Architecture
{
    public static class ColorEx
    {
        /// <summary>
        /// Returns new color with new alpha.
        /// </summary>
        public static Color GetColorWithNewAlpha(this Color color, float alphaNormalized)
        {
            return new Color(color.r, color.g, color.b, alphaNormalized);
        }

        public static float GetAlpha(this Color color)
        {
            return color.a;
        }

        public static bool IsAlphaMax(this Color color)
        {
            // Alpha within 0.01 of 1 counts as full, so 0.995 passes, while IsAlphaMin needs
            // exactly zero.
            return Math.Abs(color.a - 1) < 0.01;
        }

        public static bool IsAlphaMin(this Color color)
        {
            return color.a == 0;
        }

        public static string AsHTMLHEXColorString(this Color color)
        {
            // Gives eight hex digits with no leading hash.
            return ColorUtility.ToHtmlStringRGBA(color);
        }
    }
}
