// Stand-in for Unity's Input System: a Keyboard and a Mouse that the host or a test presses and
// moves (Keyboard.Press, Mouse.Move and Mouse.Click are extras); a press lasts the next frame.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        None, Space, Enter, Tab, Backquote, Quote, Semicolon, Comma, Period, Slash, Backslash, LeftBracket, RightBracket, Minus, Equals,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
        LeftShift, RightShift, LeftAlt, RightAlt, LeftCtrl, RightCtrl, LeftMeta, RightMeta, ContextMenu, Escape,
        LeftArrow, RightArrow, UpArrow, DownArrow, Backspace, PageDown, PageUp, Home, End, Insert, Delete, CapsLock, NumLock, PrintScreen, ScrollLock, Pause,
        NumpadEnter, NumpadDivide, NumpadMultiply, NumpadPlus, NumpadMinus, NumpadPeriod, NumpadEquals,
        Numpad0, Numpad1, Numpad2, Numpad3, Numpad4, Numpad5, Numpad6, Numpad7, Numpad8, Numpad9,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
    }

    public class Keyboard
    {
        private readonly Dictionary<Key, KeyControl> keys = new Dictionary<Key, KeyControl>();
        private readonly HashSet<Key> pending = new HashSet<Key>();

        public static Keyboard current { get; } = new Keyboard();
        public ButtonControl anyKey { get; } = new ButtonControl();
        public KeyControl this[Key key] => keys.TryGetValue(key, out var c) ? c : keys[key] = new KeyControl();

        /// <summary>The key is pressed during the next frame, then released.</summary>
        public void Press(Key key) { lock (pending) pending.Add(key); }

        internal void BeginFrame()
        {
            lock (pending)
            {
                foreach (var k in pending) _ = this[k];
                foreach (var kv in keys) kv.Value.Advance(pending.Contains(kv.Key));
                anyKey.Advance(pending.Count > 0);
                pending.Clear();
            }
        }

        internal void Clear()
        {
            lock (pending) pending.Clear();
            foreach (var k in keys.Values) k.Advance(false);
            anyKey.Advance(false);
        }
    }

    public class Mouse
    {
        private Vector2 pendingDelta;
        private bool pendingLeft, pendingRight;

        public static Mouse current { get; } = new Mouse();
        public Vector2Control position { get; } = new Vector2Control();
        public Vector2Control delta { get; } = new Vector2Control();
        public ButtonControl leftButton { get; } = new ButtonControl();
        public ButtonControl rightButton { get; } = new ButtonControl();

        public void WarpCursorPosition(Vector2 newPosition) => position.value = newPosition;
        /// <summary>The mouse moves by delta during the next frame.</summary>
        public void Move(Vector2 d) { lock (this) pendingDelta += d; }
        /// <summary>The left (or right) button is pressed during the next frame.</summary>
        public void Click(bool left = true) { lock (this) { if (left) pendingLeft = true; else pendingRight = true; } }

        internal void BeginFrame()
        {
            lock (this)
            {
                delta.value = pendingDelta;
                position.value += pendingDelta;
                leftButton.Advance(pendingLeft);
                rightButton.Advance(pendingRight);
                pendingDelta = Vector2.zero;
                pendingLeft = pendingRight = false;
            }
        }

        internal void Clear()
        {
            lock (this) { pendingLeft = pendingRight = false; pendingDelta = Vector2.zero; }
            BeginFrame();
            position.value = Vector2.zero;
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        public bool isPressed { get; private set; }
        public bool wasPressedThisFrame { get; private set; }
        public float ReadValue() => isPressed ? 1f : 0f;
        internal void Advance(bool pressed) => isPressed = wasPressedThisFrame = pressed;
    }

    public class KeyControl : ButtonControl { }

    public class Vector2Control
    {
        internal Vector2 value;
        public Vector2 ReadValue() => value;
    }
}
