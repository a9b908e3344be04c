// Stand-in for Unity (UnityEngine IMGUI): draws text. Each pass writes every window's title and its controls
// in order, and presses the controls that the console player's click, set and type commands name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight }

    public class GUIStyleState { public Color textColor = Color.white; }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();
    }

    public class GUISkin : Object
    {
        readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();
        public GUIStyle GetStyle(string styleName) => styles.TryGetValue(styleName, out var s) ? s : styles[styleName] = new GUIStyle();
    }

    public class GUIContent
    {
        public string text, tooltip;
        public GUIContent(string text, string tooltip = null) { this.text = text; this.tooltip = tooltip; }
    }

    public class GUILayoutOption
    {
        internal string Kind;
        internal float Value;
    }

    /// <summary>What one GUI pass drew, and the presses waiting for the next pass.</summary>
    internal static class GUIPass
    {
        internal class Request { public string Kind, Window, Label, Value; }

        const float LineHeight = 22, TitleHeight = 20;
        internal static readonly List<Request> Requests = new List<Request>();
        internal static string Last = "";
        internal static readonly HashSet<string> Titles = new HashSet<string>();
        static readonly StringBuilder text = new StringBuilder();
        static readonly List<string> row = new List<string>();
        static readonly Stack<(float start, float? fixedHeight, float? maxHeight)> scrolls = new Stack<(float, float?, float?)>();
        static string window, lastLabel;
        static int horizontal;
        static float y, rowHeight;

        internal static void Begin() { text.Clear(); window = null; horizontal = 0; }

        /// <summary>Ends the pass; returns the presses that named no control drawn in it.</summary>
        internal static List<Request> End()
        {
            Last = text.ToString();
            var missed = Requests.ToList();
            Requests.Clear();
            return missed;
        }

        internal static Rect Window(Rect rect, string title, Action body)
        {
            window = title;
            Titles.Add(title);
            text.AppendLine($"[{title}]");
            y = TitleHeight;
            lastLabel = null;
            body();
            window = null;
            if (rect.height < y + 8) rect.height = y + 8;
            return rect;
        }

        static Request Take(string kind, string label) =>
            Requests.FirstOrDefault(r => r.Kind == kind && (r.Window == null || r.Window == window) && (label == null || r.Label == label)) is Request r
                && Requests.Remove(r) ? r : null;

        internal static bool Pressed(string label) => Take("click", label) != null;

        /// <summary>The value that a set command gives the control just after the label, or that type gives the window's first text control.</summary>
        internal static string Value(bool textControl)
        {
            var r = lastLabel == null ? null : Take("set", lastLabel);
            if (r == null && textControl && window != null) r = Take("type", null);
            return r?.Value;
        }

        internal static void Emit(string item, GUILayoutOption[] options, string label = null)
        {
            float h = options.Where(o => o.Kind == "height").Select(o => o.Value + 4).DefaultIfEmpty(LineHeight).Max();
            lastLabel = label;
            if (horizontal > 0)
            {
                row.Add(item);
                rowHeight = Math.Max(rowHeight, h);
                return;
            }
            Line(item);
            y += h;
        }

        static void Line(string item)
        {
            string indent = window == null ? "" : "  ";
            foreach (var l in item.Split('\n')) text.Append(indent).AppendLine(l);
        }

        internal static void BeginHorizontal()
        {
            if (horizontal++ == 0) { row.Clear(); rowHeight = LineHeight; }
        }

        internal static void EndHorizontal()
        {
            if (--horizontal > 0) return;
            if (row.Count > 0) Line(string.Join(" | ", row));
            y += rowHeight;
        }

        internal static void BeginScroll(GUILayoutOption[] o) =>
            scrolls.Push((y, o.FirstOrDefault(x => x.Kind == "height")?.Value, o.FirstOrDefault(x => x.Kind == "maxHeight")?.Value));

        internal static void EndScroll()
        {
            var (start, fixedHeight, maxHeight) = scrolls.Pop();
            y = start + (fixedHeight ?? Math.Min(y - start, maxHeight ?? float.MaxValue));
        }
    }

    public static class GUI
    {
        public static GUISkin skin = new GUISkin();
        public delegate void WindowFunction(int id);
        /// <summary>
        /// The position and style are ignored here, and the text only joins the pass's output;
        /// Unity draws it inside position using style.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) => GUIPass.Emit(text, new GUILayoutOption[0]);
        /// <summary>
        /// The returned rect's height grows to fit what the window drew, unlike Unity's GUI.Window,
        /// which keeps the size it is given.
        /// </summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) => GUIPass.Window(clientRect, text, () => func(id));
    }

    public static class GUILayout
    {
        static string F(float v) => v.ToString("0.###", CultureInfo.InvariantCulture);

        /// <summary>Grows the rect's height to fit what the window draws.</summary>
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text) => GUIPass.Window(screenRect, text, () => func(id));

        public static void Label(string text, params GUILayoutOption[] options) => GUIPass.Emit(text ?? "", options, text);
        public static void Label(GUIContent content, params GUILayoutOption[] options) => Label(content.text, options);
        public static bool Button(string text, params GUILayoutOption[] options) => Button(new GUIContent(text), options);

        public static bool Button(GUIContent content, params GUILayoutOption[] options)
        {
            GUIPass.Emit($"[{content.text}]", options);
            return GUIPass.Pressed(content.text);
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            GUIPass.Emit($"[{(value ? "x" : " ")}] {text}", options);
            return GUIPass.Pressed(text) ? !value : value;
        }

        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            var set = GUIPass.Value(false);
            GUIPass.Emit($"<slider {F(leftValue)}..{F(rightValue)}>", options);
            return set != null && float.TryParse(set, NumberStyles.Float, CultureInfo.InvariantCulture, out var v)
                ? Math.Clamp(v, Math.Min(leftValue, rightValue), Math.Max(leftValue, rightValue)) : value;
        }

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            text = GUIPass.Value(true) ?? text;
            GUIPass.Emit($"{{{text}}}", options);
            return text;
        }

        /// <summary>
        /// TextArea here is the same as TextField, while in Unity it is a multiline text box.
        /// </summary>
        public static string TextArea(string text, params GUILayoutOption[] options) => TextField(text, options);

        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
        {
            // xCount is ignored and every choice goes on one line, whereas Unity lays the choices
            // out xCount per row.
            GUIPass.Emit(string.Join(" | ", texts.Select((t, i) => (i == selected ? "(x) " : "( ) ") + t)), options);
            for (int i = 0; i < texts.Length; i++)
                if (GUIPass.Pressed(texts[i])) return i;
            return selected;
        }

        public static void BeginHorizontal(params GUILayoutOption[] options) => GUIPass.BeginHorizontal();
        public static void EndHorizontal() => GUIPass.EndHorizontal();
        /// <summary>
        /// Vertical groups do nothing here, so inside BeginHorizontal their controls stay on the
        /// one row, unlike Unity, which stacks them.
        /// </summary>
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            GUIPass.BeginScroll(options);
            // The scroll position comes back unchanged, whereas Unity returns the position after
            // the user scrolls.
            return scrollPosition;
        }

        public static void EndScrollView() => GUIPass.EndScroll();

        /// <summary>
        /// GUIPass never reads a width option, so this sets no width, unlike Unity's.
        /// </summary>
        public static GUILayoutOption Width(float width) => new GUILayoutOption { Kind = "width", Value = width };
        public static GUILayoutOption Height(float height) => new GUILayoutOption { Kind = "height", Value = height };
        public static GUILayoutOption MaxHeight(float maxHeight) => new GUILayoutOption { Kind = "maxHeight", Value = maxHeight };
        /// <summary>
        /// The expand argument is dropped and GUIPass never reads this option, unlike Unity, where
        /// it sets whether the control may grow in height.
        /// </summary>
        public static GUILayoutOption ExpandHeight(bool expand) => new GUILayoutOption { Kind = "expandHeight" };
    }
}
