// Stand-in for the engine's immediate-mode GUI (UnityEngine.GUI, GUIStyle). Nothing is rendered:
// each frame's calls are recorded in a draw list with their screen rects, and a tap given to the
// loop (Tap) or typed text (Type) is answered by the button or text field under it. A group clips:
// what lies outside it is neither recorded nor tapped. A drag (Drag) comes to the next frame as
// Event.current, as the engine hands a touch drag to the GUI.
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

    public enum EventType { Repaint, MouseDrag }

    /// <summary>The input event of this frame's GUI calls.</summary>
    public class Event
    {
        public static Event current = new Event();
        public EventType type;
        public Vector2 mousePosition;
        public Vector2 delta;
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
        static readonly Stack<Rect> _clips = new Stack<Rect>();
        static Vector2 _offset;
        static Rect _clip;
        static Event _pendingDrag;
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
        /// <summary>A drag from screen point x,y by dx,dy, seen by the next frame as Event.current.</summary>
        public static void Drag(float x, float y, float dx, float dy) =>
            _pendingDrag = new Event { type = EventType.MouseDrag, mousePosition = new Vector2(x, y), delta = new Vector2(dx, dy) };

        internal static void BeginFrame()
        {
            _tap = _pendingTap;
            _pendingTap = null;
            if (_tap != null) lastTapTaken = null;
            Event.current = _pendingDrag ?? new Event();
            _pendingDrag = null;
            _drawing = new List<GUIDraw>();
            _offsets.Clear();
            _clips.Clear();
            _offset = Vector2.zero;
            _clip = new Rect(0, 0, Screen.width, Screen.height);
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
            _pendingDrag = null;
            _focusedField = -1;
            lastFrame = new List<GUIDraw>();
        }

        static Rect ToScreen(Rect r)
        {
            Vector3 p = matrix.MultiplyPoint3x4(new Vector3(r.x + _offset.x, r.y + _offset.y, 0));
            return new Rect(p.x, p.y, r.width * matrix.m00, r.height * matrix.m11);
        }

        // The part of a screen rect inside the current clip; empty when none is.
        static Rect Clip(Rect r)
        {
            float x = Math.Max(r.x, _clip.x), y = Math.Max(r.y, _clip.y);
            return new Rect(x, y, Math.Max(0, Math.Min(r.xMax, _clip.xMax) - x), Math.Max(0, Math.Min(r.yMax, _clip.yMax) - y));
        }

        static Rect Record(string kind, Rect position, string text)
        {
            Rect screen = Clip(ToScreen(position));
            if (screen.width > 0 && screen.height > 0) _drawing.Add(new GUIDraw { kind = kind, rect = screen, text = text });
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
            _clips.Push(_clip);
            _clip = Clip(ToScreen(position));
            _offset = new Vector2(_offset.x + position.x, _offset.y + position.y);
        }

        public static void EndGroup()
        {
            if (_offsets.Count > 0) _offset = _offsets.Pop();
            if (_clips.Count > 0) _clip = _clips.Pop();
        }

        // A drag inside the view's area moves its content with it, within the view.
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal = false, bool alwaysShowVertical = false)
        {
            BeginGroup(position);
            Event e = Event.current;
            if (e.type == EventType.MouseDrag && enabled && _clip.Contains(e.mousePosition))
            {
                scrollPosition.x = Mathf.Clamp(scrollPosition.x - e.delta.x, 0, Math.Max(0, viewRect.width - position.width));
                scrollPosition.y = Mathf.Clamp(scrollPosition.y - e.delta.y, 0, Math.Max(0, viewRect.height - position.height));
            }
            _offset = new Vector2(_offset.x - scrollPosition.x - viewRect.x, _offset.y - scrollPosition.y - viewRect.y);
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
            Rect screen = Clip(ToScreen(position));
            GUIDraw field = new GUIDraw { kind = kind, rect = screen, text = shown };
            if (screen.width > 0 && screen.height > 0) _drawing.Add(field);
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
