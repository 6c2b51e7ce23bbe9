// Stand-in for the Unity engine: the immediate-mode GUI (GUI, GUILayout, styles, skins, events) and
// GUIText/GUITexture. A plain renderer: nothing is drawn, but each repaint records what would be drawn
// (rect in screen space, text or texture) for the host to read, and mouse and key events reach the
// controls as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum EventType
    {
        MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6,
        Repaint = 7, Layout = 8, Ignore = 11, Used = 12,
        mouseDown = 0, mouseUp = 1, mouseMove = 2, mouseDrag = 3, keyDown = 4, keyUp = 5, repaint = 7, layout = 8, used = 12
    }

    public class Event
    {
        public EventType type;
        public Vector2 mousePosition;
        public int button;
        public KeyCode keyCode;
        public char character;
        public bool alt, shift, control;
        public Event() { }
        internal Event(EventType type) { this.type = type; }
        public static Event current;
        public void Use() { type = EventType.Used; }
        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
        public bool isMouse { get { return type <= EventType.MouseDrag; } }
    }

    /// <summary>One thing the GUI drew in the last repaint (screen rect, and text or texture).</summary>
    public class GUIDrawn
    {
        public string kind;
        public Rect rect;
        public string text;
        public Texture image;
        public Color color;
        public override string ToString()
        {
            return kind + " " + rect + (string.IsNullOrEmpty(text) ? "" : " \"" + text + "\"") + (image != null ? " [" + image.name + "]" : "");
        }
    }

    public static class GUI
    {
        public static Color color = Color.white;
        public static Color backgroundColor = Color.white;
        public static Color contentColor = Color.white;
        public static bool enabled = true;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static int depth;
        static GUISkin m_skin;
        static GUISkin defaultSkin;
        public static GUISkin skin { get { return m_skin ?? (m_skin = DefaultSkin()); } set { m_skin = value ?? DefaultSkin(); } }
        static GUISkin DefaultSkin() { return defaultSkin ?? (defaultSkin = new GUISkin { name = "GameSkin" }); }

        /// <summary>What the last frame's repaint drew, in order.</summary>
        public static readonly List<GUIDrawn> drawn = new List<GUIDrawn>();
        static readonly List<GUIDrawn> drawing = new List<GUIDrawn>();
        static readonly Dictionary<MonoBehaviour, int> depths = new Dictionary<MonoBehaviour, int>();
        static readonly Stack<Vector2> scrolls = new Stack<Vector2>();
        static Vector2 scrollOffset;
        static string nextControlName, focused;
        static int controlIndex;

        internal static void Reset()
        {
            drawn.Clear(); drawing.Clear(); depths.Clear(); scrolls.Clear();
            focused = nextControlName = null;
            m_skin = null; defaultSkin = null;
            ResetState();
        }
        static void ResetState()
        {
            color = backgroundColor = contentColor = Color.white;
            enabled = true;
            matrix = Matrix4x4.identity;
            depth = 0;
            m_skin = null;
            scrollOffset = Vector2.zero;
            scrolls.Clear();
            controlIndex = 0;
            GUILayout.Begin();
        }

        internal static void RunFrame()
        {
            List<MonoBehaviour> guis = new List<MonoBehaviour>();
            foreach (GameObject go in Engine.objects.ToArray())
                if (!go.m_destroyed && go.active)
                    foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
                        if (b.enabled && b.started && Engine.Method(b.GetType(), "OnGUI") != null) guis.Add(b);
            List<Event> events = new List<Event>(Input.frameEvents);
            Vector2 mouse = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
            // Only one Layout event is added, after the frame's input events and just before
            // Repaint, whereas Unity sends a Layout event ahead of each event.
            events.Add(new Event(EventType.Layout) { mousePosition = mouse });
            events.Add(new Event(EventType.Repaint) { mousePosition = mouse });
            drawing.Clear();
            foreach (Event e in events)
            {
                IEnumerable<MonoBehaviour> order = e.type == EventType.Repaint
                    ? guis.OrderByDescending(b => Depth(b))
                    : guis.OrderBy(b => Depth(b));
                foreach (MonoBehaviour b in order.ToArray())
                {
                    if (b.m_destroyed || !b.enabled || !b.gameObject.active) continue;
                    Event.current = e;
                    ResetState();
                    Engine.Call(b, "OnGUI");
                    depths[b] = depth;
                }
            }
            // GUIText and GUITexture are recorded after every OnGUI draw, whether or not any
            // camera has a GUILayer; in Unity they need a GUILayer, and OnGUI output is drawn over
            // them.
            foreach (GUIElement el in Engine.Live<GUIElement>().Where(g => g.enabled)) el.Record(drawing);
            Event.current = null;
            drawn.Clear();
            drawn.AddRange(drawing);
        }
        static int Depth(MonoBehaviour b) { int d; return depths.TryGetValue(b, out d) ? d : 0; }

        // --- geometry ---
        internal static Rect ToScreen(Rect r)
        {
            r.x += scrollOffset.x; r.y += scrollOffset.y;
            Vector3 a = matrix.MultiplyPoint3x4(new Vector3(r.xMin, r.yMin, 0));
            Vector3 b = matrix.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0));
            return Rect.MinMaxRect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
        }
        static bool MouseIn(Rect r) { return ToScreen(r).Contains(Event.current.mousePosition); }
        static bool Is(EventType t) { return Event.current != null && Event.current.type == t; }

        internal static void Record(string kind, Rect r, string text, Texture image)
        {
            if (!Is(EventType.Repaint)) return;
            drawing.Add(new GUIDrawn { kind = kind, rect = ToScreen(r), text = text, image = image, color = color });
        }

        // --- controls ---
        public static void Label(Rect r, string text) { Record("Label", r, text, null); }
        public static void Label(Rect r, string text, GUIStyle style) { Record("Label", r, text, null); }
        public static void Label(Rect r, GUIContent c) { Record("Label", r, c.text, c.image); }
        public static void Label(Rect r, GUIContent c, GUIStyle style) { Record("Label", r, c.text, c.image); }
        public static void Label(Rect r, Texture image) { Record("Label", r, null, image); }
        public static void Label(Rect r, Texture image, GUIStyle style) { Record("Label", r, null, image); }
        public static void Box(Rect r, string text) { Record("Box", r, text, null); }
        public static void Box(Rect r, string text, GUIStyle style) { Record("Box", r, text, null); }
        public static void Box(Rect r, GUIContent c) { Record("Box", r, c.text, c.image); }
        public static void Box(Rect r, GUIContent c, GUIStyle style) { Record("Box", r, c.text, c.image); }
        public static void DrawTexture(Rect r, Texture image) { Record("Texture", r, null, image); }

        public static bool Button(Rect r, string text) { return Button(r, new GUIContent(text), null); }
        public static bool Button(Rect r, string text, GUIStyle style) { return Button(r, new GUIContent(text), style); }
        public static bool Button(Rect r, GUIContent c) { return Button(r, c, null); }
        public static bool Button(Rect r, GUIContent c, GUIStyle style)
        {
            Record("Button", r, c.text, c.image);
            // A click counts when the left button is released over the rect, wherever the press
            // began; Unity also needs the press to have started on the same button.
            if (enabled && Is(EventType.MouseUp) && Event.current.button == 0 && MouseIn(r))
            {
                Event.current.Use();
                return true;
            }
            return false;
        }

        public static void SetNextControlName(string name) { nextControlName = name; }
        public static void FocusControl(string name) { focused = name; }
        public static string TextField(Rect r, string text, GUIStyle style) { return Edit("TextField", r, text, -1); }
        public static string TextField(Rect r, string text, int maxLength, GUIStyle style) { return Edit("TextField", r, text, maxLength); }
        public static string TextArea(Rect r, string text) { return Edit("TextArea", r, text, -1); }
        static string Edit(string kind, Rect r, string text, int maxLength)
        {
            string id = nextControlName ?? kind + "#" + controlIndex;
            nextControlName = null;
            controlIndex++;
            text = text ?? "";
            if (enabled && Is(EventType.MouseDown) && MouseIn(r)) { focused = id; Event.current.Use(); }
            // Editing only appends typed characters at the end, and Backspace removes the last
            // one; there is no caret, selection, Delete or arrow-key movement as in Unity. With
            // maxLength 3 and text "abc", further keys are simply dropped.
            if (enabled && focused == id && Is(EventType.KeyDown))
            {
                char ch = Event.current.character;
                if (ch == '\b' || Event.current.keyCode == KeyCode.Backspace) { if (text.Length > 0) text = text.Substring(0, text.Length - 1); Event.current.Use(); }
                else if (ch != '\0' && (maxLength < 0 || text.Length < maxLength)) { text += ch; Event.current.Use(); }
            }
            Record(kind, r, text, null);
            return text;
        }

        /// <summary>
        /// The view only shifts its contents by position minus scrollPosition: nothing is clipped,
        /// viewRect is ignored and scrollPosition comes back unchanged, so it cannot be scrolled as
        /// in Unity.
        /// </summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            Record("ScrollView", position, null, null);
            scrolls.Push(scrollOffset);
            scrollOffset += new Vector2(position.x - scrollPosition.x, position.y - scrollPosition.y);
            return scrollPosition;
        }
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, GUIStyle horizontal, GUIStyle vertical)
        {
            return BeginScrollView(position, scrollPosition, viewRect);
        }
        public static void EndScrollView() { if (scrolls.Count > 0) scrollOffset = scrolls.Pop(); }
    }

    public sealed class GUILayoutOption
    {
        internal float width = -1;
    }

    public static class GUILayout
    {
        static Vector2 cursor;
        static bool horizontal;
        static float rowHeight;
        const float LineHeight = 20;

        internal static void Begin() { cursor = Vector2.zero; horizontal = false; rowHeight = 0; }
        /// <summary>
        /// Nothing is measured here as Unity does. Each control is 20 high and as wide as a Width
        /// option, or else 8 per character with at least 100, so "Play" gets 100 and a 20-character
        /// label 160; a column moves down 22, a row right by width plus 4.
        /// </summary>
        static Rect Next(string text, GUILayoutOption[] options)
        {
            float w = options.Where(o => o.width >= 0).Select(o => o.width).DefaultIfEmpty(Mathf.Max(100, (text ?? "").Length * 8)).First();
            Rect r = new Rect(cursor.x, cursor.y, w, LineHeight);
            if (horizontal) { cursor.x += w + 4; rowHeight = LineHeight; }
            else cursor.y += LineHeight + 2;
            return r;
        }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption { width = width }; }
        public static void BeginHorizontal(params GUILayoutOption[] options) { horizontal = true; rowHeight = 0; }
        public static void EndHorizontal() { horizontal = false; cursor.x = 0; cursor.y += rowHeight + 2; }
        public static void Label(string text, params GUILayoutOption[] options) { GUI.Label(Next(text, options), text); }
        public static void Box(string text, params GUILayoutOption[] options) { GUI.Box(Next(text, options), text); }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Button(Next(text, options), text); }
        public static float HorizontalSlider(float value, float left, float right, params GUILayoutOption[] options)
        {
            Rect r = Next(null, options);
            GUI.Record("Slider", r, value.ToString("0.##"), null);
            Event e = Event.current;
            if (GUI.enabled && e != null && (e.type == EventType.MouseDown || e.type == EventType.MouseDrag) && GUI.ToScreen(r).Contains(e.mousePosition))
            {
                Rect s = GUI.ToScreen(r);
                value = Mathf.Lerp(left, right, (e.mousePosition.x - s.x) / s.width);
                e.Use();
            }
            return value;
        }
    }

    public static class GUIUtility
    {
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivot)
        {
            GUI.matrix = Matrix4x4.TRS(new Vector3(pivot.x, pivot.y, 0), Quaternion.identity, new Vector3(scale.x, scale.y, 1))
                * Matrix4x4.TRS(new Vector3(-pivot.x, -pivot.y, 0), Quaternion.identity, Vector3.one) * GUI.matrix;
        }
        public static void RotateAroundPivot(float angle, Vector2 pivot)
        {
            GUI.matrix = Matrix4x4.TRS(new Vector3(pivot.x, pivot.y, 0), Quaternion.Euler(0, 0, angle), Vector3.one)
                * Matrix4x4.TRS(new Vector3(-pivot.x, -pivot.y, 0), Quaternion.identity, Vector3.one) * GUI.matrix;
        }
    }

    public class GUIContent
    {
        public string text = "";
        public Texture image;
        public string tooltip = "";
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
        public GUIContent(GUIContent src) { text = src.text; image = src.image; tooltip = src.tooltip; }
        public static GUIContent none { get { return new GUIContent(""); } }
    }

    public enum TextAnchor { UpperLeft = 0, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextClipping { Overflow = 0, Clip = 1 }
    public enum ImagePosition { ImageLeft = 0, ImageAbove, ImageOnly, TextOnly }
    public enum FontStyle { Normal = 0, Bold, Italic, BoldAndItalic }

    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public Rect Remove(Rect r) { return new Rect(r.x + left, r.y + top, r.width - left - right, r.height - top - bottom); }
        public Rect Add(Rect r) { return new Rect(r.x - left, r.y - top, r.width + left + right, r.height + top + bottom); }
    }

    [Serializable]
    public class GUIStyleState
    {
        public Color textColor = Color.black;
        public Texture2D background;
    }

    [Serializable]
    public class GUIStyle
    {
        public string name = "";
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
        public GUIStyleState onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState(), onFocused = new GUIStyleState();
        public RectOffset border = new RectOffset(), margin = new RectOffset(), padding = new RectOffset(), overflow = new RectOffset();
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap;
        public TextClipping clipping;
        public ImagePosition imagePosition;
        public Vector2 contentOffset;
        public float fixedWidth, fixedHeight;
        public bool stretchWidth = true, stretchHeight;

        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            name = other.name;
            normal = Copy(other.normal); hover = Copy(other.hover); active = Copy(other.active); focused = Copy(other.focused);
            onNormal = Copy(other.onNormal); onHover = Copy(other.onHover); onActive = Copy(other.onActive); onFocused = Copy(other.onFocused);
            border = Copy(other.border); margin = Copy(other.margin); padding = Copy(other.padding); overflow = Copy(other.overflow);
            font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment;
            wordWrap = other.wordWrap; clipping = other.clipping; imagePosition = other.imagePosition;
            contentOffset = other.contentOffset; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
            stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight;
        }
        static GUIStyleState Copy(GUIStyleState s) { return s == null ? new GUIStyleState() : new GUIStyleState { textColor = s.textColor, background = s.background }; }
        static RectOffset Copy(RectOffset o) { return o == null ? new RectOffset() : new RectOffset(o.left, o.right, o.top, o.bottom); }

        public static GUIStyle none { get { return new GUIStyle(); } }
        public void Draw(Rect position, GUIContent content, bool isHover, bool isActive, bool on, bool hasKeyboardFocus)
        {
            GUI.Record("Style", position, content.text, content.image ?? (Texture)normal.background);
        }
        /// <summary>
        /// Size is estimated at 8 per character and 16 high plus padding, not measured from the
        /// font; "Hi" with no padding gives 16 by 16.
        /// </summary>
        public Vector2 CalcSize(GUIContent content)
        {
            return new Vector2((content.text ?? "").Length * 8 + padding.left + padding.right, 16 + padding.top + padding.bottom);
        }
    }

    public class GUISkin : Object
    {
        public Font font;
        public GUIStyle box = new GUIStyle { name = "box" }, button = new GUIStyle { name = "button" }, label = new GUIStyle { name = "label" };
        public GUIStyle textField = new GUIStyle { name = "textfield" }, textArea = new GUIStyle { name = "textarea" }, toggle = new GUIStyle { name = "toggle" };
        public GUIStyle verticalScrollbar = new GUIStyle { name = "verticalscrollbar" }, verticalScrollbarThumb = new GUIStyle { name = "verticalscrollbarthumb" };
        public GUIStyle verticalScrollbarUpButton = new GUIStyle { name = "verticalscrollbarupbutton" }, verticalScrollbarDownButton = new GUIStyle { name = "verticalscrollbardownbutton" };
        public GUIStyle[] customStyles = new GUIStyle[0];
        public GUIStyle FindStyle(string styleName)
        {
            foreach (GUIStyle s in new[] { box, button, label, textField, textArea, toggle, verticalScrollbar, verticalScrollbarThumb, verticalScrollbarUpButton, verticalScrollbarDownButton }.Concat(customStyles))
                if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
            return null;
        }
    }

    public class GUIElement : Behaviour
    {
        internal virtual void Record(List<GUIDrawn> into) { }
        /// <summary>
        /// The rect comes from position and scale only, with pixelInset ignored, unlike Unity. At
        /// 1024 by 768, position (0.5, 0.5) and scale (0.25, 0.25) give x 384, y 288, width 256 and
        /// height 192, with y counted down from the top.
        /// </summary>
        public Rect GetScreenRect()
        {
            Vector3 p = transform.position;
            Vector3 s = transform.localScale;
            return new Rect(p.x * Screen.width - s.x * Screen.width / 2, (1 - p.y) * Screen.height - s.y * Screen.height / 2, s.x * Screen.width, s.y * Screen.height);
        }
    }

    public sealed class GUIText : GUIElement
    {
        public string text = "";
        public Material material = new Material("Font Material");
        public Font font;
        public TextAnchor anchor;
        public TextAlignment alignment;
        public Vector2 pixelOffset;
        internal override void Record(List<GUIDrawn> into)
        {
            Vector3 p = transform.position;
            // Only the anchor point is recorded, with zero size, and anchor, alignment and font
            // are ignored; pixelOffset.y is subtracted because y counts down from the top.
            into.Add(new GUIDrawn { kind = "GUIText", rect = new Rect(p.x * Screen.width + pixelOffset.x, (1 - p.y) * Screen.height - pixelOffset.y, 0, 0), text = text, color = material.color });
        }
    }

    public enum TextAlignment { Left = 0, Center = 1, Right = 2 }

    public sealed class GUITexture : GUIElement
    {
        public Texture texture;
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset;
        internal override void Record(List<GUIDrawn> into)
        {
            into.Add(new GUIDrawn { kind = "GUITexture", rect = GetScreenRect(), image = texture, color = color });
        }
    }

    public sealed class GUILayer : Behaviour { }
}
