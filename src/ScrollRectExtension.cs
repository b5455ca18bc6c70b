/*
 * Jumps a ScrollRect to one end. A normalized y of 1 is the top and 0 the bottom, and both methods
 * also set the horizontal position to 0, the left.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Architecture
{
    public static class ScrollRectExtension
    {
        public static void ScrollToTop(this ScrollRect scrollRect)
        {
            scrollRect.normalizedPosition = new Vector2(0, 1);
        }

        public static void ScrollToBottom(this ScrollRect scrollRect)
        {
            scrollRect.normalizedPosition = new Vector2(0, 0);
        }
    }
}
