// Stand-in for Unity's input (UnityEngine.Input and UnityEngine.InputSystem's Keyboard, Mouse, Key):
// the host presses and releases keys and moves the pointer; "this frame" flags clear at the frame's end.
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>(), Down = new HashSet<KeyCode>(), Up = new HashSet<KeyCode>();

        static Input()
        {
            Frames.OnFrameEnd += () => { Down.Clear(); Up.Clear(); };
            Frames.OnReset += () => { Held.Clear(); Down.Clear(); Up.Clear(); };
        }

        public static bool GetKey(KeyCode key) => Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => Up.Contains(key);

        /// <summary>Host: presses or releases a key; a change counts for the frame now running or the next one.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down ? Held.Add(key) : Held.Remove(key)) (down ? Down : Up).Add(key);
        }
    }
}

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        None,
        Space, Enter, Tab, Backquote, Quote, Semicolon, Comma, Period, Slash, Backslash, LeftBracket, RightBracket, Minus, Equals,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
        LeftShift, RightShift, LeftAlt, RightAlt, LeftCtrl, RightCtrl, LeftMeta, RightMeta,
        Escape, LeftArrow, RightArrow, UpArrow, DownArrow, Backspace, Delete, Home, End, PageUp, PageDown,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public class Keyboard
    {
        private readonly Dictionary<Key, KeyControl> _keys = new Dictionary<Key, KeyControl>();

        static Keyboard()
        {
            Frames.OnFrameEnd += () => { foreach (var k in current._keys.Values) k.EndFrame(); };
            Frames.OnReset += () => current = new Keyboard();
        }

        public static Keyboard current { get; private set; } = new Keyboard();

        public KeyControl this[Key key] => _keys.TryGetValue(key, out var c) ? c : _keys[key] = new KeyControl();

        /// <summary>Host: the key goes down (wasPressedThisFrame for the frame now running or the next one).</summary>
        public void Press(Key key) => this[key].Set(true);

        /// <summary>Host: the key goes up.</summary>
        public void Release(Key key) => this[key].Set(false);
    }

    public class Mouse
    {
        static Mouse() => Frames.OnReset += () => current = new Mouse();

        public static Mouse current { get; private set; } = new Mouse();

        public Vector2Control position { get; } = new Vector2Control();

        /// <summary>Host: moves the pointer to a screen position.</summary>
        public void SetPosition(Vector2 screenPosition) => position.value = screenPosition;
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        public bool isPressed { get; private set; }
        public bool wasPressedThisFrame { get; private set; }
        public bool wasReleasedThisFrame { get; private set; }

        internal void Set(bool down)
        {
            if (isPressed == down) return;
            isPressed = down;
            if (down) wasPressedThisFrame = true;
            else wasReleasedThisFrame = true;
        }

        internal void EndFrame() => wasPressedThisFrame = wasReleasedThisFrame = false;
    }

    public class KeyControl : ButtonControl
    {
    }

    public class Vector2Control
    {
        internal Vector2 value;

        public Vector2 ReadValue() => value;
    }
}
