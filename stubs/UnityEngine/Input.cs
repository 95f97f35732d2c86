// Stand-in for the Unity engine's legacy input (UnityEngine.Input, KeyCode, TouchScreenKeyboard),
// reading the keyboard and mouse state of the UnityEngine.InputSystem stand-in.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Backspace, Delete, Tab, Clear, Return, Pause, Escape, Space,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Exclaim, DoubleQuote, Hash, Dollar, Percent, Ampersand, Quote, LeftParen, RightParen, Asterisk, Plus, Comma, Minus,
        Period, Slash, Colon, Semicolon, Less, Equals, Greater, Question, At, LeftBracket, Backslash, RightBracket, Caret,
        Underscore, Backquote,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftCurlyBracket, Pipe, RightCurlyBracket, Tilde, Numlock, CapsLock, ScrollLock,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, LeftCommand, RightCommand, Print, Menu,
        Mouse0, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6,
        JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13,
        JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19
    }

    public static class Input
    {
        static readonly Dictionary<KeyCode, InputSystem.ButtonControl> map = new Dictionary<KeyCode, InputSystem.ButtonControl>();

        static InputSystem.ButtonControl Control(KeyCode key)
        {
            if (map.TryGetValue(key, out var c)) return c;
            string n = key.ToString();
            if (n.StartsWith("Mouse")) c = Mouse.current.Button(n[5] - '0');
            else
            {
                n = n == "Return" ? "Enter" : n == "Print" ? "PrintScreen" : n == "Numlock" ? "NumLock" : n == "Menu" ? "ContextMenu" : n;
                n = n.Replace("Alpha", "Digit").Replace("Keypad", "Numpad").Replace("Control", "Ctrl").Replace("Command", "Meta");
                if (Enum.TryParse<Key>(n, out var k) && k != Key.None) c = Keyboard.current[k];
            }
            return map[key] = c;
        }

        static bool Down(Key key) => Keyboard.current[key].isPressed;

        /// <summary>
        /// A KeyCode with no Key of the same name after the renames reads false here, for example
        /// joystick buttons, F13 or Mouse3. Unity reads these keys.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => Control(key)?.wasPressedThisFrame ?? false;
        public static bool GetMouseButton(int button) => Mouse.current.Button(button)?.isPressed ?? false;
        /// <summary>
        /// Only "Fire1" can be true. Unity reads any button the Input Manager defines and throws
        /// for undefined names.
        /// </summary>
        public static bool GetButtonDown(string buttonName) =>
            buttonName == "Fire1" && (Mouse.current.leftButton.wasPressedThisFrame || Keyboard.current[Key.LeftCtrl].wasPressedThisFrame);

        /// <summary>
        /// This gives raw -1, 0 or 1 at once, and 0 for other names. Unity smooths these axes over
        /// frames and throws for undefined names.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            if (axisName == "Horizontal") return (Down(Key.RightArrow) || Down(Key.D) ? 1 : 0) - (Down(Key.LeftArrow) || Down(Key.A) ? 1 : 0);
            if (axisName == "Vertical") return (Down(Key.UpArrow) || Down(Key.W) ? 1 : 0) - (Down(Key.DownArrow) || Down(Key.S) ? 1 : 0);
            return 0;
        }

        public static Vector3 mousePosition => Mouse.current.position.value;
        public static Vector2 mouseScrollDelta => Mouse.current.scroll.value;
    }

    public enum TouchScreenKeyboardType { Default }

    public class TouchScreenKeyboard
    {
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType) => null;
    }
}
