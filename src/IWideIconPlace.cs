/*
 * Declares a place that shows a wide icon Sprite or hides it.
 */
using UnityEngine;

namespace Architecture
{
    public interface IWideIconPlace
    {
        void PopulateWideIcon(Sprite wideIcon);
        void HideWideIcon();
    }
}
