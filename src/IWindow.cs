/*
 * Declares what a window exposes: its GameObject, its ViewMono, its layer size limit, whether it
 * is important, and which window types it accepts joining on a layer with.
 */
using System;
using UnityEngine;

namespace Architecture
{
    public interface IWindow
    {
        GameObject GetGameObject();
        ViewMono GetViewMono();
        WindowLayerSizeLimitation GetWindowLayerSizeLimitation();
        bool CanJoinOnLayerWindowOfType(Type type);
        bool IsImportant();
    }
}
