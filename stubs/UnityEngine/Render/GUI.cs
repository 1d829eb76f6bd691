// Stand-in for the Unity engine's immediate-mode GUI, written for this project: draws nothing; a button (or grid item) is pressed
// only when the host presses it by its label (GUI.Press), in the next OnGUI pass; Event.current follows Input.
namespace UnityEngine
{
    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Ignore = 11, Used = 12 }

    [System.Flags]
    public enum EventModifiers { None = 0, Shift = 1, Control = 2, Alt = 4, Command = 8, Numeric = 16, CapsLock = 32, FunctionKey = 64 }

    public sealed class Event
    {
        static Event custom;
        // Outside a GUI pass there is none in Unity; here it is built from the input of this frame unless one was set:
        // a key or button pressed or released this frame, else a drag or move of the mouse.
        public static Event current
        {
            get
            {
                if (custom != null) return custom;
                var e = new Event { type = EventType.Layout, mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y), delta = Input.mouseScrollDelta };
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) e.modifiers |= EventModifiers.Shift;
                if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) e.modifiers |= EventModifiers.Control;
                if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt)) e.modifiers |= EventModifiers.Alt;
                bool moved = Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0;
                if (moved) e.type = EventType.MouseMove;
                for (int b = 2; b >= 0; b--)
                    if (moved && Input.GetMouseButton(b)) { e.type = EventType.MouseDrag; e.button = b; }
                for (int b = 0; b < 3; b++)
                {
                    if (Input.GetMouseButtonDown(b)) { e.type = EventType.MouseDown; e.button = b; }
                    else if (Input.GetMouseButtonUp(b)) { e.type = EventType.MouseUp; e.button = b; }
                }
                KeyCode key = Input.KeyDownThisFrame();
                if (key != KeyCode.None) { e.type = EventType.KeyDown; e.keyCode = key; }
                if (e.delta != Vector2.zero) e.type = EventType.ScrollWheel;
                return e;
            }
            set { custom = value; }
        }

        public EventType type { get; set; } = EventType.Layout;
        public EventModifiers modifiers { get; set; }
        public Vector2 mousePosition { get; set; }
        public Vector2 delta { get; set; }
        public int button { get; set; }
        public int clickCount { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public bool shift { get { return (modifiers & EventModifiers.Shift) != 0; } }
        public bool control { get { return (modifiers & EventModifiers.Control) != 0; } }
        public bool alt { get { return (modifiers & EventModifiers.Alt) != 0; } }
        public bool command { get { return (modifiers & EventModifiers.Command) != 0; } }
        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
        public bool isMouse { get { return type <= EventType.MouseDrag; } }
        public void Use() { type = EventType.Used; }
    }

    public class GUIContent
    {
        public string text { get; set; } = "";
        public Texture image { get; set; }
        public string tooltip { get; set; } = "";
        public static GUIContent none { get { return new GUIContent(""); } }
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
        public GUIContent(string text, Texture image, string tooltip) : this(text, tooltip) { this.image = image; }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
        public Texture2D background { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public Font font { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; }
        public GUIStyle() { }
        /// <summary>
        /// Copies the state objects by reference and leaves richText at its default, unlike Unity's
        /// copy, which carries every setting over.
        /// </summary>
        public GUIStyle(GUIStyle other) { normal = other.normal; hover = other.hover; active = other.active; fontSize = other.fontSize; fontStyle = other.fontStyle; font = other.font; wordWrap = other.wordWrap; }
        public static GUIStyle none { get { return new GUIStyle(); } }
        /// <summary>
        /// Size is estimated as 0.6 of the font size per character and 1.2 of it in height, with at
        /// least 12 used. For example, "Hello" at size 0 gives 5 × 12 × 0.6 = 36 by 14.4. Unity
        /// measures the glyphs of the font instead.
        /// </summary>
        public Vector2 CalcSize(GUIContent content) { return new Vector2((content.text ?? "").Length * Mathf.Max(fontSize, 12) * 0.6f, Mathf.Max(fontSize, 12) * 1.2f); }
    }

    public sealed class GUILayoutOption { }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool changed { get; set; }
        public static bool enabled { get; set; } = true;
        public static int depth { get; set; }
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Label(Rect position, GUIContent content) { }
        public static void Box(Rect position, string text) { }
        public static void Box(Rect position, GUIContent content) { }
        public static bool Button(Rect position, string text) { return Pressed(text); }
        public static bool Button(Rect position, GUIContent content) { return Pressed(content.text); }
        public static void DrawTexture(Rect position, Texture image) { }
        /// <summary>
        /// Keyboard focus and control names are ignored in this stub, unlike Unity, which tracks
        /// which named control has focus.
        /// </summary>
        public static void FocusControl(string name) { }
        public static void SetNextControlName(string name) { }

        // The host's side: the control labelled text is pressed in the next OnGUI pass of this frame.
        static string pressed;
        static GUI() { EngineLoop.EndOfFrame += () => pressed = null; }
        public static void Press(string text) { pressed = text; }
        internal static bool Pressed(string text)
        {
            if (pressed == null || pressed != text) return false;
            pressed = null;
            return true;
        }
        internal static int PressedItem(int selected, string[] texts)
        {
            for (int i = 0; texts != null && i < texts.Length; i++)
                if (Pressed(texts[i])) return i;
            return selected;
        }
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Pressed(text); }
        public static bool Button(GUIContent content, params GUILayoutOption[] options) { return GUI.Pressed(content.text); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Pressed(text); }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static void Label(GUIContent content, params GUILayoutOption[] options) { }
        /// <summary>
        /// Always hands back the value it was given, so a toggle never flips, unlike Unity, where
        /// clicking it returns the opposite.
        /// </summary>
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
        public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options) { return value; }
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return GUI.PressedItem(selected, texts); }
        public static int SelectionGrid(int selected, GUIContent[] contents, int xCount, params GUILayoutOption[] options) { return GUI.PressedItem(selected, System.Array.ConvertAll(contents ?? new GUIContent[0], c => c.text)); }
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        /// <summary>
        /// The option carries no size, unlike Unity, where it fixes the width or height of the
        /// control in the layout.
        /// </summary>
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
    }
}
