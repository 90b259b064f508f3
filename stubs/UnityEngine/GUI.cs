// Stand-in for the engine's immediate-mode GUI (UnityEngine.GUI, GUIStyle). Nothing is rendered:
// each frame's calls are recorded in a draw list with their screen rects, and a tap given to the
// loop (Tap) or typed text (Type) is answered by the button or text field under it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.white;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState active = new GUIStyleState();
        public GUIStyleState hover = new GUIStyleState();
        public TextAnchor alignment;
        public int fontSize;
        public bool wordWrap;
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
            active = new GUIStyleState { background = other.active.background, textColor = other.active.textColor };
            alignment = other.alignment;
            fontSize = other.fontSize;
            wordWrap = other.wordWrap;
        }
        public static GUIStyle none => new GUIStyle();
    }

    /// <summary>One thing a frame drew, with its rect on the screen.</summary>
    public class GUIDraw
    {
        public string kind;
        public string text;
        public Rect rect;
        public override string ToString() => kind + " " + rect + (string.IsNullOrEmpty(text) ? "" : " " + text.Replace("\n", "\\n"));
    }

    public static class GUI
    {
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static Color color = Color.white;
        public static bool enabled = true;

        static readonly Stack<Vector2> _offsets = new Stack<Vector2>();
        static Vector2 _offset;
        static List<GUIDraw> _drawing = new List<GUIDraw>();
        static Vector2? _pendingTap, _tap;
        static string _pendingText;
        static int _fieldId, _focusedField = -1;

        /// <summary>The control that took the last tap; null when it hit none.</summary>
        public static GUIDraw lastTapTaken { get; private set; }

        /// <summary>What the last whole frame drew.</summary>
        public static List<GUIDraw> lastFrame { get; private set; } = new List<GUIDraw>();

        /// <summary>A tap at screen point x,y, seen by the next frame's controls.</summary>
        public static void Tap(float x, float y) => _pendingTap = new Vector2(x, y);
        /// <summary>The text field tapped last holds this text from the next frame on.</summary>
        public static void Type(string text) => _pendingText = text;

        internal static void BeginFrame()
        {
            _tap = _pendingTap;
            _pendingTap = null;
            if (_tap != null) lastTapTaken = null;
            _drawing = new List<GUIDraw>();
            _offsets.Clear();
            _offset = Vector2.zero;
            _fieldId = 0;
            matrix = Matrix4x4.identity;
            color = Color.white;
            enabled = true;
        }

        internal static void EndFrame()
        {
            lastFrame = _drawing;
            _tap = null;
        }

        internal static void Reset()
        {
            _pendingTap = null;
            _pendingText = null;
            _focusedField = -1;
            lastFrame = new List<GUIDraw>();
        }

        static Rect ToScreen(Rect r)
        {
            Vector3 p = matrix.MultiplyPoint3x4(new Vector3(r.x + _offset.x, r.y + _offset.y, 0));
            return new Rect(p.x, p.y, r.width * matrix.m00, r.height * matrix.m11);
        }

        static Rect Record(string kind, Rect position, string text)
        {
            Rect screen = ToScreen(position);
            _drawing.Add(new GUIDraw { kind = kind, rect = screen, text = text });
            return screen;
        }

        // The first control under a tap takes it.
        static bool Hit(Rect screen)
        {
            if (_tap == null || !enabled || !screen.Contains(_tap.Value)) return false;
            _tap = null;
            lastTapTaken = _drawing.LastOrDefault(d => d.rect.Equals(screen));
            return true;
        }

        public static void BeginGroup(Rect position)
        {
            _offsets.Push(_offset);
            _offset = new Vector2(_offset.x + position.x, _offset.y + position.y);
        }

        public static void EndGroup()
        {
            if (_offsets.Count > 0) _offset = _offsets.Pop();
        }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal = false, bool alwaysShowVertical = false)
        {
            _offsets.Push(_offset);
            _offset = new Vector2(_offset.x + position.x - scrollPosition.x - viewRect.x, _offset.y + position.y - scrollPosition.y - viewRect.y);
            return scrollPosition;
        }

        public static void EndScrollView() => EndGroup();

        public static void Label(Rect position, string text) => Record("label", position, text);
        public static void Label(Rect position, string text, GUIStyle style) => Record("label", position, text);

        public static void DrawTexture(Rect position, Texture image)
        {
            if (color.a > 0) Record("texture", position, image == null ? "(none)" : image.name);
        }

        public static bool Button(Rect position, string text) => Hit(Record("button", position, text));
        public static bool Button(Rect position, string text, GUIStyle style) =>
            Hit(Record("button", position, string.IsNullOrEmpty(text) && style?.normal.background != null ? style.normal.background.name : text));
        public static bool Button(Rect position, Texture image) => Hit(Record("button", position, image?.name));
        public static bool Button(Rect position, Texture image, GUIStyle style) => Hit(Record("button", position, image?.name));

        public static string TextField(Rect position, string text, int maxLength) => Field("textfield", position, text, maxLength, text);
        public static string TextField(Rect position, string text, int maxLength, GUIStyle style) => TextField(position, text, maxLength);
        public static string PasswordField(Rect position, string password, char maskChar, int maxLength) =>
            Field("passwordfield", position, password, maxLength, new string(maskChar, password.Length));

        static string Field(string kind, Rect position, string text, int maxLength, string shown)
        {
            int id = _fieldId++;
            Rect screen = ToScreen(position);
            GUIDraw field = new GUIDraw { kind = kind, rect = screen, text = shown };
            _drawing.Add(field);
            if (Hit(screen)) _focusedField = id;
            if (id == _focusedField && _pendingText != null)
            {
                text = _pendingText.Length > maxLength ? _pendingText.Substring(0, maxLength) : _pendingText;
                field.text = kind == "textfield" ? text : new string('*', text.Length);
                _pendingText = null;
            }
            return text;
        }
    }
}
