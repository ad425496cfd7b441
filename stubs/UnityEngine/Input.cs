// Stand-in for the Unity engine (UnityEngine): Input read by the game and driven by the start program (keys, mouse, touches, axes); not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }
    public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }
    public enum IMECompositionMode { Auto = 0, On = 1, Off = 2 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public TouchType type { get; set; }
        public float pressure { get; set; }
        public float maximumPossiblePressure { get; set; }
        public float radius { get; set; }
        public float radiusVariance { get; set; }
        public float altitudeAngle { get; set; }
        public float azimuthAngle { get; set; }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude { get; set; } = Quaternion.identity;
        public Vector3 rotationRate { get; set; }
        public Vector3 rotationRateUnbiased { get; set; }
        public Vector3 gravity { get; set; } = new Vector3(0f, -1f, 0f);
        public Vector3 userAcceleration { get; set; }
        public float updateInterval { get; set; } = 0.0167f;
    }

    /// <summary>
    /// Input as the game reads it. The start program drives it between frames with the Set*/Press*/Release*
    /// methods; a press made between frames is "down" during the next frame, one made inside a frame during that frame.
    /// </summary>
    public static class Input
    {
        sealed class Btn { public bool held; public int down = -1, up = -1; }
        sealed class TouchRec { public Touch t; public int frame; }

        static readonly Btn[] s_Mouse = Enumerable.Range(0, 7).Select(i => new Btn()).ToArray();
        static readonly Dictionary<KeyCode, Btn> s_Keys = new Dictionary<KeyCode, Btn>();
        static readonly Dictionary<string, Btn> s_Buttons = new Dictionary<string, Btn>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static readonly List<TouchRec> s_Touches = new List<TouchRec>();
        static Vector3 s_MousePos;
        static Vector2 s_Scroll;
        static Vector3 s_Accel = new Vector3(0f, 0f, -1f);
        static string s_InputString = "";
        static int s_InputStringFrame = -1;
        static readonly Gyroscope s_Gyro = new Gyroscope();

        static int DriveFrame { get { return Engine.InFrame ? Time.frameCount : Time.frameCount + 1; } }
        static void Set(Btn b, bool pressed)
        {
            if (b.held == pressed) return;
            b.held = pressed;
            if (pressed) b.down = DriveFrame; else b.up = DriveFrame;
        }
        static Btn Get<TK>(Dictionary<TK, Btn> d, TK k) { Btn b; if (!d.TryGetValue(k, out b)) d[k] = b = new Btn(); return b; }

        // ---- drivers (start program, tests) ----
        public static void SetMousePosition(Vector3 position) { s_MousePos = position; }
        public static void SetMouseButton(int button, bool pressed) { if (button >= 0 && button < s_Mouse.Length) Set(s_Mouse[button], pressed); }
        public static void PressMouse(int button = 0) { SetMouseButton(button, true); }
        public static void ReleaseMouse(int button = 0) { SetMouseButton(button, false); }
        public static void SetMouseScroll(Vector2 delta) { s_Scroll = delta; }
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6) { SetMouseButton(key - KeyCode.Mouse0, pressed); return; }
            Set(Get(s_Keys, key), pressed);
        }
        public static void PressKey(KeyCode key) { SetKey(key, true); }
        public static void ReleaseKey(KeyCode key) { SetKey(key, false); }
        public static void SetButton(string buttonName, bool pressed) { Set(Get(s_Buttons, buttonName), pressed); }
        public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }
        public static void SetAcceleration(Vector3 value) { s_Accel = value; }
        public static void SetInputString(string typed) { s_InputString = typed ?? ""; s_InputStringFrame = DriveFrame; }
        /// <summary>Replaces the touches. Began/Moved become Stationary after their frame; Ended/Canceled ones vanish after it.</summary>
        public static void SetTouches(params Touch[] touches)
        {
            s_Touches.Clear();
            if (touches != null) foreach (Touch t in touches) s_Touches.Add(new TouchRec { t = t, frame = DriveFrame });
        }
        public static void BeginTouch(int fingerId, Vector2 position) { PutTouch(fingerId, position, TouchPhase.Began); }
        public static void MoveTouch(int fingerId, Vector2 position) { PutTouch(fingerId, position, TouchPhase.Moved); }
        public static void EndTouch(int fingerId) { TouchRec r = s_Touches.FirstOrDefault(x => x.t.fingerId == fingerId); if (r != null) PutTouch(fingerId, r.t.position, TouchPhase.Ended); }
        public static void ClearTouches() { s_Touches.Clear(); }
        static void PutTouch(int fingerId, Vector2 position, TouchPhase phase)
        {
            Prune();
            TouchRec r = s_Touches.FirstOrDefault(x => x.t.fingerId == fingerId);
            if (r == null) { r = new TouchRec { t = new Touch { fingerId = fingerId, position = position, tapCount = 1, pressure = 1f, maximumPossiblePressure = 1f } }; s_Touches.Add(r); }
            Touch t = r.t;
            t.deltaPosition = phase == TouchPhase.Began ? Vector2.zero : position - t.position;
            t.position = position; t.rawPosition = position; t.phase = phase; t.deltaTime = Time.deltaTime;
            r.t = t; r.frame = DriveFrame;
        }
        static void Prune() { int f = DriveFrame; s_Touches.RemoveAll(r => (r.t.phase == TouchPhase.Ended || r.t.phase == TouchPhase.Canceled) && r.frame < f); }
        public static void ResetAll()
        {
            foreach (Btn b in s_Mouse) { b.held = false; b.down = b.up = -1; }
            s_Keys.Clear(); s_Buttons.Clear(); s_Axes.Clear(); s_Touches.Clear();
            s_MousePos = Vector3.zero; s_Scroll = Vector2.zero; s_InputString = ""; s_InputStringFrame = -1;
        }

        // ---- Unity API ----
        public static Vector3 mousePosition { get { return s_MousePos; } }
        /// <summary>
        /// The stub keeps the last value given to SetMouseScroll in every later frame, whereas
        /// Unity reports only the scroll made during the current frame and gives zero after it.
        /// </summary>
        public static Vector2 mouseScrollDelta { get { return s_Scroll; } }
        /// <summary>
        /// Always true in this stub, whereas Unity reports whether a mouse is actually detected.
        /// </summary>
        public static bool mousePresent { get { return true; } }
        public static bool GetMouseButton(int button) { return button >= 0 && button < s_Mouse.Length && s_Mouse[button].held; }
        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < s_Mouse.Length && s_Mouse[button].down == Time.frameCount; }
        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < s_Mouse.Length && s_Mouse[button].up == Time.frameCount; }

        static Btn KeyBtn(KeyCode key)
        {
            if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6) return s_Mouse[key - KeyCode.Mouse0];
            Btn b; return s_Keys.TryGetValue(key, out b) ? b : null;
        }
        public static bool GetKey(KeyCode key) { Btn b = KeyBtn(key); return b != null && b.held; }
        public static bool GetKeyDown(KeyCode key) { Btn b = KeyBtn(key); return b != null && b.down == Time.frameCount; }
        public static bool GetKeyUp(KeyCode key) { Btn b = KeyBtn(key); return b != null && b.up == Time.frameCount; }
        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }
        static KeyCode KeyFromName(string name)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Input Key named: " + name + " is unknown");
            string n = name.Replace(" ", "");
            if (n.Length == 1 && char.IsDigit(n[0])) return KeyCode.Alpha0 + (n[0] - '0');
            if (n.Length == 3 && n[0] == '[' && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
            if (n == "enter") return KeyCode.Return;
            KeyCode k;
            if (Enum.TryParse(n, true, out k)) return k;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
        public static bool anyKey { get { return s_Keys.Values.Any(b => b.held) || s_Mouse.Any(b => b.held); } }
        public static bool anyKeyDown { get { int f = Time.frameCount; return s_Keys.Values.Any(b => b.down == f) || s_Mouse.Any(b => b.down == f); } }
        public static string inputString { get { return s_InputStringFrame == Time.frameCount ? s_InputString : ""; } }

        /// <summary>
        /// A name never passed to SetButton gives false in these three methods, whereas Unity
        /// throws ArgumentException for a button that is not set up in its input settings.
        /// </summary>
        public static bool GetButton(string buttonName) { Btn b; return s_Buttons.TryGetValue(buttonName, out b) && b.held; }
        public static bool GetButtonDown(string buttonName) { Btn b; return s_Buttons.TryGetValue(buttonName, out b) && b.down == Time.frameCount; }
        public static bool GetButtonUp(string buttonName) { Btn b; return s_Buttons.TryGetValue(buttonName, out b) && b.up == Time.frameCount; }
        /// <summary>
        /// An axis name that was never set gives 0 here, except for the scroll wheel, whereas Unity
        /// throws ArgumentException for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float v;
            if (s_Axes.TryGetValue(axisName, out v)) return v;
            if (axisName == "Mouse ScrollWheel") return s_Scroll.y;
            return 0f;
        }
        /// <summary>
        /// The stub reduces the value to its sign, so 0.3 gives 1 and -0.2 gives -1, whereas Unity
        /// returns the unsmoothed value itself, which can be fractional for joystick or mouse axes.
        /// </summary>
        public static float GetAxisRaw(string axisName) { float v = GetAxis(axisName); return v > 0f ? 1f : v < 0f ? -1f : 0f; }
        /// <summary>
        /// Only the stored axis values are cleared here, and keys, mouse buttons and named buttons
        /// stay as they were, whereas Unity resets all of them for a frame.
        /// </summary>
        public static void ResetInputAxes() { s_Axes.Clear(); }
        /// <summary>
        /// Always empty in this stub, whereas Unity lists the connected joysticks.
        /// </summary>
        public static string[] GetJoystickNames() { return new string[0]; }

        static Touch Effective(TouchRec r)
        {
            Touch t = r.t;
            if ((t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved) && Time.frameCount > r.frame) { t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; }
            return t;
        }
        static IEnumerable<TouchRec> Live
        {
            get
            {
                int f = Time.frameCount;
                return s_Touches.Where(r => r.frame <= f && !((r.t.phase == TouchPhase.Ended || r.t.phase == TouchPhase.Canceled) && f > r.frame));
            }
        }
        public static int touchCount { get { return Live.Count(); } }
        public static Touch[] touches { get { return Live.Select(Effective).ToArray(); } }
        public static Touch GetTouch(int index)
        {
            TouchRec[] live = Live.ToArray();
            if (index < 0 || index >= live.Length) throw new ArgumentException("Index out of bounds.");
            return Effective(live[index]);
        }
        public static bool multiTouchEnabled { get; set; } = true;
        /// <summary>
        /// Both touch flags are fixed values in this stub, whereas Unity reports them for the
        /// device in use.
        /// </summary>
        public static bool touchSupported { get { return true; } }
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static bool touchPressureSupported { get { return false; } }
        public static Vector3 acceleration { get { return s_Accel; } }
        /// <summary>
        /// Always 0 in this stub, whereas Unity counts the acceleration samples taken during the
        /// last frame.
        /// </summary>
        public static int accelerationEventCount { get { return 0; } }
        public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.LandscapeLeft;
        public static Gyroscope gyro { get { return s_Gyro; } }
        /// <summary>
        /// IME state is fixed here, never selected and with no composition text, unlike Unity,
        /// which reports the active input method.
        /// </summary>
        public static bool imeIsSelected { get { return false; } }
        public static string compositionString { get { return ""; } }
        public static IMECompositionMode imeCompositionMode { get; set; }
        public static Vector2 compositionCursorPos { get; set; }
        public static bool eatKeyPressOnTextFieldFocus { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293, F13 = 294, F14 = 295, F15 = 296,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313,
        Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329,
        JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333, JoystickButton4 = 334, JoystickButton5 = 335,
        JoystickButton6 = 336, JoystickButton7 = 337, JoystickButton8 = 338, JoystickButton9 = 339
    }
}
