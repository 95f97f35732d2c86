// Stand-in for the Unity Input System package (UnityEngine.InputSystem): one keyboard and one mouse
// whose state the host sets, no gamepad or joystick, and PlayerInput delivering "On<Action>" messages.
// "This frame" flags hold during the frame after a change and clear when the frame ends.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        None, Space, Enter, Tab, Backquote, Quote, Semicolon, Comma, Period, Slash, Backslash, LeftBracket, RightBracket, Minus, Equals,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
        LeftShift, RightShift, LeftAlt, RightAlt, LeftCtrl, RightCtrl, LeftMeta, RightMeta, ContextMenu, Escape,
        LeftArrow, RightArrow, UpArrow, DownArrow, Backspace, PageDown, PageUp, Home, End, Insert, Delete,
        CapsLock, NumLock, PrintScreen, ScrollLock, Pause, NumpadEnter, NumpadDivide, NumpadMultiply, NumpadPlus, NumpadMinus,
        NumpadPeriod, NumpadEquals, Numpad0, Numpad1, Numpad2, Numpad3, Numpad4, Numpad5, Numpad6, Numpad7, Numpad8, Numpad9,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public class ButtonControl
    {
        static readonly List<ButtonControl> all = new List<ButtonControl>();
        static ButtonControl() { Engine.FrameEnded += () => { foreach (var b in all) b.EndFrame(); }; }
        public ButtonControl() { all.Add(this); }
        bool pendingUp;
        public bool isPressed { get; private set; }
        public bool wasPressedThisFrame { get; private set; }
        public bool wasReleasedThisFrame { get; private set; }
        public bool IsPressed() => isPressed;
        public float ReadValue() => isPressed ? 1 : 0;
        internal void Press() { if (!isPressed) isPressed = wasPressedThisFrame = true; }
        internal void Release() { if (isPressed) { isPressed = false; wasReleasedThisFrame = true; } }
        internal void Tap() { Press(); pendingUp = true; }
        void EndFrame()
        {
            wasPressedThisFrame = wasReleasedThisFrame = false;
            if (pendingUp) { pendingUp = false; Release(); }
        }
    }

    public class KeyControl : ButtonControl { }

    public class AxisControl
    {
        public float value { get; internal set; }
        public float ReadValue() => value;
    }

    public class Vector2Control
    {
        public AxisControl x { get; } = new AxisControl();
        public AxisControl y { get; } = new AxisControl();
        public Vector2 value { get => new Vector2(x.value, y.value); internal set { x.value = value.x; y.value = value.y; } }
        public Vector2 ReadValue() => value;
    }

    public abstract class InputDevice
    {
        public string displayName { get; protected set; }
    }

    public class Keyboard : InputDevice
    {
        /// <summary>
        /// This is never null, unlike Unity's Keyboard.current, which is null when no keyboard is
        /// connected.
        /// </summary>
        public static Keyboard current { get; } = new Keyboard();
        readonly Dictionary<Key, KeyControl> keys = new Dictionary<Key, KeyControl>();
        Keyboard() { displayName = "Keyboard"; }
        public KeyControl this[Key key] { get { if (!keys.TryGetValue(key, out var k)) keys[key] = k = new KeyControl(); return k; } }
        public void Press(Key key) => this[key].Press();
        public void Release(Key key) => this[key].Release();
        public void Tap(Key key) => this[key].Tap();
    }

    public class Mouse : InputDevice
    {
        /// <summary>
        /// Likewise this is never null, unlike Unity's Mouse.current when no mouse is present.
        /// </summary>
        public static Mouse current { get; } = new Mouse();
        Mouse() { displayName = "Mouse"; }
        public Vector2Control position { get; } = new Vector2Control();
        public Vector2Control scroll { get; } = new Vector2Control();
        public ButtonControl leftButton { get; } = new ButtonControl();
        public ButtonControl rightButton { get; } = new ButtonControl();
        public ButtonControl middleButton { get; } = new ButtonControl();
        internal ButtonControl Button(int button) => button == 0 ? leftButton : button == 1 ? rightButton : button == 2 ? middleButton : null;
        public void WarpCursorPosition(Vector2 position) => this.position.value = position;
        public void SetPosition(Vector2 position) => this.position.value = position;
        public void Click(int button) => Button(button)?.Tap();
    }

    public class Gamepad : InputDevice
    {
        public static Gamepad current => null;
        public static IReadOnlyList<Gamepad> all { get; } = new Gamepad[0];
    }

    public class Joystick : InputDevice
    {
        public static Joystick current => null;
        public static IReadOnlyList<Joystick> all { get; } = new Joystick[0];
        public ButtonControl trigger { get; } = new ButtonControl();
    }

    public class InputValue
    {
        readonly object value;
        public InputValue(object value) { this.value = value; }
        /// <summary>
        /// A value of another type gives default here, whereas Unity throws when the requested type
        /// does not match the control's value type.
        /// </summary>
        public T Get<T>() => value is T t ? t : default;
        public bool isPressed => value is bool b ? b : value is float f && f >= 0.5f;
    }

    public class InputActionMap
    {
        public InputActionMap(string name) { this.name = name; }
        public string name { get; }
    }

    public class PlayerInput : MonoBehaviour
    {
        public InputActionMap currentActionMap { get; set; }
        public string currentControlScheme { get; private set; }
        /// <summary>
        /// Any name is accepted and wrapped in a new map. Unity looks the map up in the actions
        /// asset and logs an error for unknown names.
        /// </summary>
        public void SwitchCurrentActionMap(string mapNameOrId) => currentActionMap = new InputActionMap(mapNameOrId);
        /// <summary>
        /// This returns true without setting currentControlScheme. Unity picks a scheme that
        /// matches the devices and returns false if none does.
        /// </summary>
        public bool SwitchCurrentControlScheme(params InputDevice[] devices) => true;
        public bool SwitchCurrentControlScheme(string controlScheme, params InputDevice[] devices) { currentControlScheme = controlScheme; return true; }

        // Host-facing: sends "On" + actionName with the value wrapped in an InputValue to the GameObject
        // of every enabled PlayerInput in an active GameObject.
        public static void Send(string actionName, object value)
        {
            var arg = new InputValue(value);
            foreach (var pi in FindObjectsOfType<PlayerInput>())
                if (pi.enabled) pi.gameObject.SendMessage("On" + actionName, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
