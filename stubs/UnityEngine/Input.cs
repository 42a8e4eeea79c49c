// Stand-in for Unity's Input, Event and EventType: they carry the keys and mouse events that the player
// (stubs/Player) feeds in, frame by frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> pressedThisFrame = new HashSet<KeyCode>();

        public static bool anyKey { get { return held.Count > 0; } }
        public static bool anyKeyDown { get { return pressedThisFrame.Count > 0; } }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return pressedThisFrame.Contains(key); }

        internal static void Press(KeyCode key)
        {
            if (held.Add(key))
                pressedThisFrame.Add(key);
        }
        internal static void Release(KeyCode key) { held.Remove(key); }
        internal static void EndFrame() { pressedThisFrame.Clear(); }
    }

    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        KeyDown = 4,
        Repaint = 7,
        Used = 12
    }

    public class Event
    {
        public static Event current { get; set; } = new Event { type = EventType.Repaint };

        public EventType type { get; set; }
        public int button { get; set; }
        public int clickCount { get; set; }
        public Vector2 mousePosition { get; set; }

        /// <summary>
        /// Only MouseDown and MouseUp count as mouse events in this stub, whereas Unity's isMouse
        /// is also true for MouseMove and MouseDrag.
        /// </summary>
        public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp; } }

        public void Use() { type = EventType.Used; }
    }
}
