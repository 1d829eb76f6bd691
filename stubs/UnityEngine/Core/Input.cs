// Stand-in for the Unity engine's Input: keys, mouse buttons, mouse position and axes, fed by the host's commands.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightCommand = 309, LeftCommand = 310,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public static partial class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static string typed = "";

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static string inputString { get { return typed; } }
        public static bool anyKey { get { return held.Count > 0; } }
        public static bool anyKeyDown { get { return down.Count > 0; } }
        public static bool mousePresent { get { return true; } }
        public static int touchCount { get { return 0; } }
        public static bool multiTouchEnabled { get; set; }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetKey(string key) { return GetKey(Parse(key)); }
        public static bool GetKeyDown(string key) { return GetKeyDown(Parse(key)); }
        public static bool GetKeyUp(string key) { return GetKeyUp(Parse(key)); }
        static KeyCode Parse(string key)
        {
            key = key.Replace(" ", "");
            // A key name that matches no KeyCode gives None here, so the query returns false,
            // unlike Unity, which throws for an unknown key name.
            return Enum.TryParse(key, true, out KeyCode k) ? k : KeyCode.None;
        }
        public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }
        /// <summary>
        /// An axis that was never set gives 0 here, unlike Unity, which throws for an axis not set
        /// up in its input settings.
        /// </summary>
        public static float GetAxis(string axis) { return axes.TryGetValue(axis, out float v) ? v : 0f; }
        public static float GetAxisRaw(string axis) { return GetAxis(axis); }
        public static bool GetButton(string button) { return GetAxis(button) != 0; }
        /// <summary>
        /// True on every frame the axis is nonzero, unlike Unity, where GetButtonDown is true only
        /// on the frame the button goes down.
        /// </summary>
        public static bool GetButtonDown(string button) { return GetAxis(button) != 0; }
        public static void ResetInputAxes() { axes.Clear(); }

        // The host's side: what happens during the next frame.
        public static void PressKey(KeyCode key) { if (held.Add(key)) down.Add(key); }
        public static void ReleaseKey(KeyCode key) { if (held.Remove(key)) up.Add(key); }
        public static void SetAxis(string axis, float value) { axes[axis] = value; }
        public static void TypeText(string text) { typed += text; }
        public static void MoveMouse(Vector3 position)
        {
            Vector3 old = mousePosition;
            mousePosition = position;
            axes["Mouse X"] = (position.x - old.x) / 10f;
            axes["Mouse Y"] = (position.y - old.y) / 10f;
        }
        /// <summary>Called at the end of each frame: presses and releases last one frame.</summary>
        public static void EndFrame()
        {
            down.Clear(); up.Clear(); typed = "";
            mouseScrollDelta = Vector2.zero;
            axes["Mouse X"] = 0; axes["Mouse Y"] = 0; axes["Mouse ScrollWheel"] = 0;
        }
        static Input() { EngineLoop.EndOfFrame += EndFrame; }
    }
}
