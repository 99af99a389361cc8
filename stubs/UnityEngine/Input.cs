// Stand-in for the Unity engine: input state, set by the player (stubs/Player) instead of a device.
using System.Collections.Generic;

namespace UnityEngine {
    public static class Input {
        static readonly HashSet<KeyCode> ourHeld = new HashSet<KeyCode>(), ourDown = new HashSet<KeyCode>(), ourUp = new HashSet<KeyCode>();
        static readonly bool[] ourMouse = new bool[3], ourMouseDown = new bool[3], ourMouseUp = new bool[3];

        /// <summary>
        /// Settable in this stub, whereas Unity's Input.mousePosition is read-only and follows the
        /// device.
        /// </summary>
        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key) => ourHeld.Contains(key);
        public static bool GetKeyDown(KeyCode key) => ourDown.Contains(key);
        public static bool GetMouseButtonDown(int button) => ourMouseDown[button];
        public static bool GetMouseButtonUp(int button) => ourMouseUp[button];

        /// <summary>Stand-in setter: presses or releases a key; the down/up edge lasts until the frame ends.</summary>
        public static void SetKeyState(KeyCode key, bool pressed) {
            if (pressed && ourHeld.Add(key)) ourDown.Add(key);
            if (!pressed && ourHeld.Remove(key)) ourUp.Add(key);
        }

        /// <summary>Stand-in setter: presses or releases a mouse button (0 left, 1 right, 2 middle).</summary>
        public static void SetMouseButton(int button, bool pressed) {
            if (pressed != ourMouse[button]) (pressed ? ourMouseDown : ourMouseUp)[button] = true;
            ourMouse[button] = pressed;
        }

        internal static void endFrame() {
            ourDown.Clear();
            ourUp.Clear();
            for (int i = 0; i < 3; i++) ourMouseDown[i] = ourMouseUp[i] = false;
        }

        internal static void reset() {
            endFrame();
            ourHeld.Clear();
            for (int i = 0; i < 3; i++) ourMouse[i] = false;
            mousePosition = Vector3.zero;
        }
    }

    public enum KeyCode {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote, Hash, Dollar, Percent, Ampersand, Quote, LeftParen, RightParen, Asterisk, Plus, Comma,
        Minus, Period, Slash,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon, Less, Equals, Greater, Question, At,
        LeftBracket = 91, Backslash, RightBracket, Caret, Underscore, BackQuote,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftCurlyBracket = 123, Pipe, RightCurlyBracket, Tilde, Delete,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312,
        AltGr = 313, Help = 315, Print, SysReq, Break, Menu,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }
}
