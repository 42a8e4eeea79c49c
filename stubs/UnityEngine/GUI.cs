// Stand-in for Unity's immediate-mode GUI (GUI, GUIContent, GUIStyle, GUISkin). Nothing is drawn: controls answer
// the event the player feeds in (a press and release on the same control clicks it, as in Unity), windows run their
// function after OnGUI in their front-to-back order, and during Repaint every text, button, toggle, field, slider and
// window (and every picture drawn through GUI) is remembered with its screen rectangle for the player's `screen` command.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ScaleMode
    {
        ScaleAndCrop = 1,
        ScaleToFit = 2
    }

    public class GUIContent
    {
        public string text { get; set; }
        public Texture image { get; set; }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        /// <summary>
        /// Defaults to 14, where Unity's 0 means the font's own size; CalcSize and CalcHeight
        /// estimate from it instead of measuring glyphs.
        /// </summary>
        public int fontSize { get; set; } = 14;

        private float CharWidth { get { return fontSize * 0.55f; } }
        private float LineHeight { get { return (float)Math.Ceiling(fontSize * 1.3f); } }

        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = (content.text ?? string.Empty).Split('\n');
            int longest = 0;
            foreach (string line in lines)
                longest = Math.Max(longest, line.Length);
            return new Vector2((float)Math.Ceiling(longest * CharWidth) + 4f, lines.Length * LineHeight + 2f);
        }

        public float CalcHeight(GUIContent content, float width)
        {
            int perLine = Math.Max(1, (int)((width - 4f) / CharWidth));
            int count = 0;
            foreach (string line in (content.text ?? string.Empty).Split('\n'))
            {
                int used = 0;
                count++;
                foreach (string word in line.Split(' '))
                {
                    int needed = used == 0 ? word.Length : used + 1 + word.Length;
                    if (needed > perLine && used > 0)
                    {
                        count += (word.Length - 1) / perLine + 1;
                        used = word.Length % perLine;
                    }
                    else
                        used = needed;
                }
            }
            return count * LineHeight + 2f;
        }
    }

    public class GUISkin
    {
        public GUIStyle button { get; set; } = new GUIStyle();
        public GUIStyle[] customStyles { get; set; } = new GUIStyle[0];
    }

    internal class ScreenItem
    {
        public string Kind;
        public string Text;
        public Rect Bounds;
        public int Window;
    }

    public static class GUI
    {
        public delegate void WindowFunction(int windowID);

        public static GUISkin skin { get; set; } = new GUISkin();

        private class PendingWindow
        {
            public int Id;
            public Rect Bounds;
            public WindowFunction Function;
            public string Text;
        }

        internal static readonly Rect ScreenRect = new Rect(0, 0, 1024, 768);
        internal static readonly List<ScreenItem> Drawn = new List<ScreenItem>();
        internal static string TypedText = string.Empty;

        private static Vector2 origin;
        private static Rect clip = ScreenRect;
        private static readonly Stack<KeyValuePair<Vector2, Rect>> saved = new Stack<KeyValuePair<Vector2, Rect>>();
        private static readonly List<PendingWindow> pending = new List<PendingWindow>();
        private static readonly List<int> frontToBack = new List<int>();
        private static Rect? hot;
        private static int windowsDrawn;
        private static Rect? focusedRect;
        private static string focusedName;
        private static string nextControlName;

        private static Rect ToScreen(Rect r) { return new Rect(r.x + origin.x, r.y + origin.y, r.width, r.height); }
        private static Vector2 Mouse { get { return Event.current.mousePosition; } }
        private static bool Hit(Rect screenRect) { return screenRect.Contains(Mouse) && clip.Contains(Mouse); }

        private static void Record(string kind, string text, Rect screenRect)
        {
            if (Event.current.type != EventType.Repaint)
                return;
            if (screenRect.xMax < clip.xMin || screenRect.x > clip.xMax || screenRect.yMax < clip.yMin || screenRect.y > clip.yMax)
                return;
            if (Drawn.Count == 0)
                windowsDrawn = 0;
            if (kind == "window")
                windowsDrawn++;
            Drawn.Add(new ScreenItem { Kind = kind, Text = text ?? string.Empty, Bounds = screenRect, Window = windowsDrawn });
        }

        // A press on the control makes it hot; the release on it clicks it.
        private static bool Click(Rect screenRect)
        {
            Event e = Event.current;
            if (e.type == EventType.MouseDown && e.button == 0 && Hit(screenRect))
            {
                hot = screenRect;
                e.Use();
            }
            else if (e.type == EventType.MouseUp && hot == screenRect)
            {
                hot = null;
                e.Use();
                return screenRect.Contains(Mouse);
            }
            return false;
        }

        public static bool Button(Rect position, string text) { return Button(position, text, skin.button); }
        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Rect r = ToScreen(position);
            Record("button", text, r);
            return Click(r);
        }

        public static bool RepeatButton(Rect position, string text, GUIStyle style)
        {
            Rect r = ToScreen(position);
            Record("button", text, r);
            if (Event.current.type == EventType.Repaint)
                return hot == r && r.Contains(Mouse);
            return Click(r);
        }

        public static bool Toggle(Rect position, bool value, string text)
        {
            Rect r = ToScreen(position);
            Record("toggle", (value ? "[x]" : "[ ]") + (string.IsNullOrEmpty(text) ? string.Empty : " " + text), r);
            return Click(r) ? !value : value;
        }
        public static bool Toggle(Rect position, bool value, GUIContent content)
        {
            return Toggle(position, value, content == null ? string.Empty : content.text);
        }

        public static void Label(Rect position, string text, GUIStyle style) { Record("label", text, ToScreen(position)); }

        public static void Box(Rect position, string text, GUIStyle style)
        {
            if (!string.IsNullOrEmpty(text))
                Record("box", text, ToScreen(position));
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            if (image != null)
                Record("image", "[" + image.name + "]", ToScreen(position));
        }
        /// <summary>
        /// The scale mode and alpha blend are ignored; the picture is recorded with the given
        /// rectangle as it stands.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { DrawTexture(position, image); }

        public static string TextField(Rect position, string text)
        {
            Rect r = ToScreen(position);
            string name = nextControlName;
            nextControlName = null;
            Event e = Event.current;
            if (e.type == EventType.MouseDown && Hit(r))
            {
                focusedRect = r;
                focusedName = name;
                e.Use();
            }
            bool focused = focusedRect == r || (name != null && name == focusedName);
            if (focused && e.type == EventType.KeyDown && TypedText.Length > 0)
            {
                // There is no caret: typed text always goes on the end and a backspace takes the
                // last character, where Unity edits at the cursor.
                text = TypedText == "\b" ? text.Substring(0, Math.Max(0, text.Length - 1)) : text + TypedText;
                TypedText = string.Empty;
                e.Use();
            }
            Record("field", text, r);
            return text;
        }
        /// <summary>
        /// The mask character is ignored, so the field records the password in plain text, unlike
        /// Unity, which shows it masked.
        /// </summary>
        public static string PasswordField(Rect position, string password, char maskChar) { return TextField(position, password); }
        public static string TextArea(Rect position, string text) { return TextField(position, text); }

        public static void SetNextControlName(string name) { nextControlName = name; }
        public static void FocusControl(string name)
        {
            focusedName = name;
            focusedRect = null;
        }

        /// <summary>
        /// The value follows the mouse only at the press and the release; drag events between them
        /// are not handled, unlike Unity's slider, which follows the drag.
        /// </summary>
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            Rect r = ToScreen(position);
            Record("slider", value.ToString(), r);
            Event e = Event.current;
            if ((e.type == EventType.MouseDown && e.button == 0 && Hit(r)) || (e.type == EventType.MouseUp && hot == r))
            {
                hot = e.type == EventType.MouseDown ? r : (Rect?)null;
                e.Use();
                float share = Math.Clamp((Mouse.x - r.x) / r.width, 0f, 1f);
                return leftValue + share * (rightValue - leftValue);
            }
            return value;
        }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            return BeginScrollView(position, scrollPosition, viewRect, false, false);
        }
        /// <summary>
        /// The scroll position comes back unchanged and the two flags are ignored: no scrollbars or
        /// wheel move the view, unlike Unity.
        /// </summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
        {
            Rect r = ToScreen(position);
            saved.Push(new KeyValuePair<Vector2, Rect>(origin, clip));
            clip = Intersect(clip, r);
            origin = new Vector2(r.x - scrollPosition.x - viewRect.x, r.y - scrollPosition.y - viewRect.y);
            return scrollPosition;
        }
        public static void EndScrollView()
        {
            KeyValuePair<Vector2, Rect> previous = saved.Pop();
            origin = previous.Key;
            clip = previous.Value;
        }

        private static Rect Intersect(Rect a, Rect b)
        {
            float x = Math.Max(a.x, b.x), y = Math.Max(a.y, b.y);
            return new Rect(x, y, Math.Max(0f, Math.Min(a.xMax, b.xMax) - x), Math.Max(0f, Math.Min(a.yMax, b.yMax) - y));
        }

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            pending.Add(new PendingWindow { Id = id, Bounds = clientRect, Function = func, Text = text });
            if (!frontToBack.Contains(id))
                frontToBack.Insert(0, id);
            return clientRect;
        }
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
        {
            return Window(id, clientRect, func, text);
        }

        public static void BringWindowToFront(int windowID)
        {
            frontToBack.Remove(windowID);
            frontToBack.Insert(0, windowID);
        }
        public static void BringWindowToBack(int windowID)
        {
            frontToBack.Remove(windowID);
            frontToBack.Add(windowID);
        }
        public static void FocusWindow(int windowID) { BringWindowToFront(windowID); }
        /// <summary>
        /// Both overloads do nothing, so windows never move, unlike Unity, where dragging the
        /// window moves it.
        /// </summary>
        public static void DragWindow() { }
        public static void DragWindow(Rect position) { }

        // Called by the player after each OnGUI: runs the windows registered during it, front first for input,
        // back first for Repaint; a window swallows a mouse event on itself that none of its controls used.
        internal static void EndOnGUI(EventType original)
        {
            List<PendingWindow> windows = new List<PendingWindow>(pending);
            pending.Clear();
            windows.Sort((a, b) => frontToBack.IndexOf(a.Id).CompareTo(frontToBack.IndexOf(b.Id)));
            if (Event.current.type == EventType.Repaint)
                windows.Reverse();
            foreach (PendingWindow window in windows)
            {
                origin = new Vector2(window.Bounds.x, window.Bounds.y);
                clip = Intersect(ScreenRect, window.Bounds);
                Record("window", window.Text, window.Bounds);
                window.Function(window.Id);
                if (Event.current.isMouse && Hit(window.Bounds))
                    Event.current.Use();
                saved.Clear();
            }
            origin = Vector2.zero;
            clip = ScreenRect;
            if (original == EventType.MouseUp)
                hot = null;
            if (original == EventType.KeyDown)
                TypedText = string.Empty;
        }
    }
}
