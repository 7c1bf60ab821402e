// Stand-in for Unity's Input System: a Keyboard and a Mouse that the host or a test presses and
// moves (Keyboard.Press and Mouse.Move are extras); a press lasts the next frame.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        None, Enter, X, Escape, LeftArrow, RightArrow, UpArrow, DownArrow, NumpadEnter,
    }

    public class Keyboard
    {
        private readonly Dictionary<Key, KeyControl> keys = new Dictionary<Key, KeyControl>();
        private readonly HashSet<Key> pending = new HashSet<Key>();

        /// <summary>
        /// Keyboard.current here is never null, whereas Unity's gives null when no keyboard is
        /// connected.
        /// </summary>
        public static Keyboard current { get; } = new Keyboard();
        public KeyControl this[Key key] => keys.TryGetValue(key, out var c) ? c : keys[key] = new KeyControl();

        /// <summary>The key is pressed during the next frame, then released.</summary>
        public void Press(Key key) { lock (pending) pending.Add(key); }

        internal void BeginFrame()
        {
            lock (pending)
            {
                foreach (var k in pending) _ = this[k];
                foreach (var kv in keys) kv.Value.Advance(pending.Contains(kv.Key));
                pending.Clear();
            }
        }

        internal void Clear()
        {
            lock (pending) pending.Clear();
            foreach (var k in keys.Values) k.Advance(false);
        }
    }

    public class Mouse
    {
        private Vector2 pendingDelta;

        /// <summary>
        /// Mouse.current here is never null, whereas Unity's gives null when no mouse is present.
        /// </summary>
        public static Mouse current { get; } = new Mouse();
        public Vector2Control position { get; } = new Vector2Control();
        public Vector2Control delta { get; } = new Vector2Control();
        public ButtonControl leftButton { get; } = new ButtonControl();
        public ButtonControl rightButton { get; } = new ButtonControl();

        public void WarpCursorPosition(Vector2 newPosition) => position.value = newPosition;
        /// <summary>The mouse moves by delta during the next frame.</summary>
        public void Move(Vector2 d) { lock (this) pendingDelta += d; }

        internal void BeginFrame()
        {
            lock (this)
            {
                delta.value = pendingDelta;
                position.value += pendingDelta;
                pendingDelta = Vector2.zero;
            }
        }

        internal void Clear()
        {
            lock (this) pendingDelta = Vector2.zero;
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
        /// <summary>
        /// In this stub wasPressedThisFrame always equals isPressed, so a key pressed on two frames
        /// in a row reports a fresh press on both; in Unity it is true only on the first frame of a
        /// press.
        /// </summary>
        internal void Advance(bool pressed) => isPressed = wasPressedThisFrame = pressed;
    }

    public class KeyControl : ButtonControl { }

    public class Vector2Control
    {
        internal Vector2 value;
        public Vector2 ReadValue() => value;
    }
}
