// Stand-in for Unity's Input System package: a Keyboard and a Mouse that the host or a test presses
// and moves (Keyboard.Press, Mouse.Move/Click are extras); a press lasts the next frame.
// There is no gamepad: Gamepad.current is null.
using System;
using System.Collections.Generic;
using System.Linq;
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
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, OEM1, OEM2, OEM3, OEM4, OEM5, IMESelected,
        AltGr = RightAlt, LeftWindows = LeftMeta, LeftApple = LeftMeta, LeftCommand = LeftMeta, RightWindows = RightMeta, RightApple = RightMeta, RightCommand = RightMeta,
    }

    public abstract class InputDevice
    {
        public string displayName => GetType().Name;
        public string name => GetType().Name;
        public bool added => true;
        public int deviceId => GetType().Name.Length;
        public double lastUpdateTime => Time.realtimeSinceStartupAsDouble;
    }

    public class Keyboard : InputDevice
    {
        private static readonly Keyboard keyboard = new Keyboard();
        private readonly Dictionary<Key, KeyControl> keys = new Dictionary<Key, KeyControl>();
        private readonly HashSet<Key> pending = new HashSet<Key>();

        public static Keyboard current => keyboard;
        public AnyKeyControl anyKey { get; } = new AnyKeyControl();

        private Keyboard()
        {
            foreach (Key k in Enum.GetValues(typeof(Key)))
                if (k != Key.None && !keys.ContainsKey(k)) keys[k] = new KeyControl(k);
        }

        public KeyControl this[Key key] => keys.TryGetValue(key, out var c) ? c : keys[Key.IMESelected];
        public IEnumerable<KeyControl> allKeys => keys.Values;

        /// <summary>Stand-in extra: the key is pressed during the next frame, then released.</summary>
        public void Press(Key key) { lock (pending) pending.Add(key); }

        public KeyControl spaceKey => this[Key.Space];
        public KeyControl enterKey => this[Key.Enter];
        public KeyControl numpadEnterKey => this[Key.NumpadEnter];
        public KeyControl escapeKey => this[Key.Escape];
        public KeyControl tabKey => this[Key.Tab];
        public KeyControl backspaceKey => this[Key.Backspace];
        public KeyControl deleteKey => this[Key.Delete];
        public KeyControl upArrowKey => this[Key.UpArrow];
        public KeyControl downArrowKey => this[Key.DownArrow];
        public KeyControl leftArrowKey => this[Key.LeftArrow];
        public KeyControl rightArrowKey => this[Key.RightArrow];
        public KeyControl leftShiftKey => this[Key.LeftShift];
        public KeyControl rightShiftKey => this[Key.RightShift];
        public KeyControl leftCtrlKey => this[Key.LeftCtrl];
        public KeyControl rightCtrlKey => this[Key.RightCtrl];
        public KeyControl leftAltKey => this[Key.LeftAlt];
        public KeyControl aKey => this[Key.A];
        public KeyControl dKey => this[Key.D];
        public KeyControl eKey => this[Key.E];
        public KeyControl qKey => this[Key.Q];
        public KeyControl sKey => this[Key.S];
        public KeyControl wKey => this[Key.W];
        public KeyControl xKey => this[Key.X];
        public KeyControl zKey => this[Key.Z];
        public KeyControl backquoteKey => this[Key.Backquote];
        public KeyControl f1Key => this[Key.F1];

        internal void BeginFrame()
        {
            HashSet<Key> down;
            lock (pending) { down = new HashSet<Key>(pending); pending.Clear(); }
            foreach (var kv in keys) kv.Value.Advance(down.Contains(kv.Key));
            anyKey.Advance(down.Count > 0);
        }

        internal void Clear()
        {
            lock (pending) pending.Clear();
            foreach (var k in keys.Values) k.Clear();
            anyKey.Clear();
        }
    }

    public class Mouse : InputDevice
    {
        private static readonly Mouse mouse = new Mouse();
        private Vector2 pendingDelta, pendingScroll;
        private bool pendingLeft, pendingRight;

        public static Mouse current => mouse;
        public Vector2Control position { get; } = new Vector2Control();
        public Vector2Control delta { get; } = new Vector2Control();
        public Vector2Control scroll { get; } = new Vector2Control();
        public ButtonControl leftButton { get; } = new ButtonControl();
        public ButtonControl rightButton { get; } = new ButtonControl();
        public ButtonControl middleButton { get; } = new ButtonControl();

        private Mouse() { position.value = new Vector2(Screen.width / 2f, Screen.height / 2f); }

        public void WarpCursorPosition(Vector2 newPosition) => position.value = newPosition;

        /// <summary>Stand-in extra: the mouse moves by delta during the next frame.</summary>
        public void Move(Vector2 d) { lock (this) pendingDelta += d; }
        /// <summary>Stand-in extra: the left (or right) button is pressed during the next frame.</summary>
        public void Click(bool left = true) { lock (this) { if (left) pendingLeft = true; else pendingRight = true; } }

        internal void BeginFrame()
        {
            lock (this)
            {
                delta.value = pendingDelta;
                position.value += pendingDelta;
                scroll.value = pendingScroll;
                leftButton.Advance(pendingLeft);
                rightButton.Advance(pendingRight);
                middleButton.Advance(false);
                pendingDelta = pendingScroll = Vector2.zero;
                pendingLeft = pendingRight = false;
            }
        }

        internal void Clear()
        {
            lock (this)
            {
                pendingDelta = pendingScroll = Vector2.zero;
                pendingLeft = pendingRight = false;
                delta.value = scroll.value = Vector2.zero;
                position.value = new Vector2(Screen.width / 2f, Screen.height / 2f);
                leftButton.Clear(); rightButton.Clear(); middleButton.Clear();
            }
        }
    }

    public class Gamepad : InputDevice
    {
        public static Gamepad current => null;
        public static IReadOnlyList<Gamepad> all => new Gamepad[0];
        public ButtonControl buttonSouth { get; } = new ButtonControl();
        public ButtonControl buttonEast { get; } = new ButtonControl();
        public ButtonControl buttonWest { get; } = new ButtonControl();
        public ButtonControl buttonNorth { get; } = new ButtonControl();
        public ButtonControl startButton { get; } = new ButtonControl();
        public ButtonControl selectButton { get; } = new ButtonControl();
        public ButtonControl leftShoulder { get; } = new ButtonControl();
        public ButtonControl rightShoulder { get; } = new ButtonControl();
        public ButtonControl leftTrigger { get; } = new ButtonControl();
        public ButtonControl rightTrigger { get; } = new ButtonControl();
        public DpadControl dpad { get; } = new DpadControl();
        public StickControl leftStick { get; } = new StickControl();
        public StickControl rightStick { get; } = new StickControl();
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl
    {
        internal float value;
        public float ReadValue() => value;
    }

    public class ButtonControl : AxisControl
    {
        private bool down, downBefore;
        public bool isPressed => down;
        public bool wasPressedThisFrame { get; private set; }
        public bool wasReleasedThisFrame => downBefore && !down;
        public new float ReadValue() => down ? 1f : 0f;
        public bool IsPressed(float threshold = 0f) => down;

        internal void Advance(bool pressedNow)
        {
            downBefore = down;
            down = pressedNow;
            wasPressedThisFrame = pressedNow;
            value = pressedNow ? 1f : 0f;
        }
        internal void Clear() { down = downBefore = wasPressedThisFrame = false; value = 0f; }
    }

    public class KeyControl : ButtonControl
    {
        public KeyControl(Key key) { keyCode = key; }
        public Key keyCode { get; }
        public string displayName => keyCode.ToString();
    }

    public class AnyKeyControl : ButtonControl { }

    public class Vector2Control
    {
        internal Vector2 value;
        public Vector2 ReadValue() => value;
        public AxisControl x => new AxisControl { value = value.x };
        public AxisControl y => new AxisControl { value = value.y };
    }

    public class StickControl : Vector2Control
    {
        public ButtonControl up { get; } = new ButtonControl();
        public ButtonControl down { get; } = new ButtonControl();
        public ButtonControl left { get; } = new ButtonControl();
        public ButtonControl right { get; } = new ButtonControl();
    }

    public class DpadControl : Vector2Control
    {
        public ButtonControl up { get; } = new ButtonControl();
        public ButtonControl down { get; } = new ButtonControl();
        public ButtonControl left { get; } = new ButtonControl();
        public ButtonControl right { get; } = new ButtonControl();
    }
}
