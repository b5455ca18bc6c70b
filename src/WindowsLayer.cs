/*
 * Tracks the windows open on one layer in a list, opening a window's view when it is pushed and
 * closing it when it is popped. PushAndOpenWindow enforces neither HasSpaceForNewWindow nor
 * IsAllowedTypeOfWindow. Open and close run via Forget, so the list changes without waiting for
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;

namespace Architecture
{
    public class WindowsLayer
    {
        public List<IWindow> allWindows;

        public WindowsLayer()
        {
            allWindows = new List<IWindow>();
        }

        public void PushAndOpenWindow(IWindow window)
        {
            // A window already present is not added twice, but its OpenAsync still runs again.
            if (!allWindows.Contains(window)) allWindows.Add(window);

            window.GetViewMono().OpenAsync().Forget();
        }

        public void PopWindow(IWindow window)
        {
            IWindow closeWindow = allWindows.Find(e => e == window);
            if (closeWindow == null) return;

            // Closing starts before removal but is not awaited, so the list drops the window at
            // once.
            closeWindow.GetViewMono().CloseAsync().Forget();
            allWindows.Remove(closeWindow);
        }

        public void PopAndCloseAllWindows()
        {
            foreach (var window in allWindows) window.GetViewMono().CloseAsync().Forget();

            allWindows.Clear();
        }

        public int NumberOfActiveWindows => allWindows.Count;

        public bool HasWindow(IWindow window)
        {
            return allWindows.Contains(window);
        }


        public bool HasWindowWithType(Type type)
        {
            return TryGetWindowWithType(type, out var _);
        }

        public bool TryGetWindowWithType(Type type, out IWindow window)
        {
            window = null;
            // Searches from the end, so the most recently pushed window of that exact type wins,
            // and subclasses do not match.
            for (var i = allWindows.Count - 1; i >= 0; i--)
                if (allWindows[i].GetType() == type)
                {
                    window = allWindows[i];
                    return true;
                }

            return false;
        }

        public bool HasSpaceForNewWindow()
        {
            if (allWindows.Any(e => e.GetWindowLayerSizeLimitation() == WindowLayerSizeLimitation.SINGLE))
                return false;

            // A DOUBLE window blocks only once two windows are open, so with one DOUBLE window
            // open there is still room.
            if (allWindows.Any(e => e.GetWindowLayerSizeLimitation() == WindowLayerSizeLimitation.DOUBLE) &&
                allWindows.Count >= 2) return false;
            return true;
        }

        /// <summary>
        /// True when every open window accepts the given type. With no windows open it returns true.
        /// </summary>
        public bool IsAllowedTypeOfWindow(Type type)
        {
            return allWindows.All(e => e.CanJoinOnLayerWindowOfType(type));
        }

        public int WindowCount => allWindows.Count;
    }
}
