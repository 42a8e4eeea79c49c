// Stand-in for the Unity player: it does the engine's part. It creates the game's start class (MainCameraLogic), calls
// Awake and Start, then runs frames: each frame one FixedUpdate (one simulation cycle), Update, then OnGUI for the
// pending input event and for Repaint. Commands, one a line, from the file named on the command line or from
// standard input:
//   frames N | click X Y | rclick X Y | move X Y | drag X1 Y1 X2 Y2 | key NAME | hold NAME | release NAME
//   | type TEXT | screen | quit
// `screen` prints each text, button, toggle, field, slider and window drawn in the last Repaint, with its rectangle
// (top-left origin, 1024x768 screen).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace UnityPlayer
{
    public class Player
    {
        private static Player running;

        private readonly MainCameraLogic startClass;
        private Vector2 mouse = new Vector2(1, 1);

        public int FrameCount { get; private set; }
        public bool HasQuit { get { return Application.HasQuit; } }

        private Player()
        {
            startClass = new MainCameraLogic();
            Call("Awake");
            Call("Start");
        }

        /// <summary>
        /// The one game of this process: the game keeps its state in static singletons
        /// </summary>
        public static Player Running
        {
            get
            {
                if (running == null)
                    running = new Player();
                return running;
            }
        }

        private void Call(string method)
        {
            MethodInfo info = typeof(MainCameraLogic).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            try
            {
                info.Invoke(startClass, null);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        private void OnGUI(Event e)
        {
            EventType original = e.type;
            Event.current = e;
            if (original == EventType.Repaint)
                GUI.Drawn.Clear();
            Call("OnGUI");
            GUI.EndOnGUI(original);
        }

        /// <summary>
        /// One frame, with an input event for the GUI or none
        /// </summary>
        public void Frame(Event input = null)
        {
            Call("FixedUpdate");
            Call("Update");
            if (input != null)
            {
                input.mousePosition = mouse;
                OnGUI(input);
            }
            OnGUI(new Event { type = EventType.Repaint, mousePosition = mouse });
            Input.EndFrame();
            FrameCount++;
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Frame();
        }

        /// <summary>
        /// Moves the mouse there over two frames, as a hand on the mouse would
        /// </summary>
        public void Move(int x, int y)
        {
            mouse = new Vector2(x + 1, y);
            Frame();
            mouse = new Vector2(x, y);
            Frame();
        }

        public void Click(int x, int y, int button = 0)
        {
            Move(x, y);
            Frame(new Event { type = EventType.MouseDown, button = button, clickCount = 1 });
            Frame(new Event { type = EventType.MouseUp, button = button, clickCount = 1 });
        }

        /// <summary>
        /// Holds the right button down while moving from one point to the other, a few pixels a frame
        /// </summary>
        public void Drag(int x1, int y1, int x2, int y2)
        {
            Move(x1, y1);
            Frame(new Event { type = EventType.MouseDown, button = 1, clickCount = 1 });
            int steps = Math.Max(1, Math.Max(Math.Abs(x2 - x1), Math.Abs(y2 - y1)) / 8);
            for (int i = 1; i <= steps; i++)
            {
                mouse = new Vector2(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps);
                Frame();
            }
            Frame(new Event { type = EventType.MouseUp, button = 1, clickCount = 1 });
        }

        public void Key(string name)
        {
            Hold(name);
            Release(name);
        }

        public void Hold(string name)
        {
            KeyCode key = ParseKey(name);
            Input.Press(key);
            if (key == KeyCode.Backspace)
                GUI.TypedText = "\b";
            Frame(new Event { type = EventType.KeyDown });
        }

        public void Release(string name)
        {
            Input.Release(ParseKey(name));
        }

        /// <summary>
        /// Types into the focused text field, a character a frame
        /// </summary>
        public void Type(string text)
        {
            foreach (char character in text)
            {
                GUI.TypedText = character.ToString();
                Frame(new Event { type = EventType.KeyDown });
            }
        }

        private static KeyCode ParseKey(string name)
        {
            return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
        }

        /// <summary>
        /// What the last Repaint drew, a line an item; a text drawn inside a button, toggle or field joins it, and the
        /// copies of a text drawn as its border are left out
        /// </summary>
        public List<string> Screen()
        {
            List<ScreenItem> controls = new List<ScreenItem>();
            List<ScreenItem> texts = new List<ScreenItem>();
            List<Rect> spreads = new List<Rect>();
            foreach (ScreenItem item in GUI.Drawn)
            {
                if (item.Kind != "label" && item.Kind != "image")
                {
                    controls.Add(new ScreenItem { Kind = item.Kind, Text = item.Text, Bounds = item.Bounds, Window = item.Window });
                    continue;
                }
                if (item.Text.Trim().Length == 0)
                    continue;
                // the copies drawn around a text as its border lie within a few pixels of it; the text is in their middle
                int index = texts.FindIndex(t => t.Kind == item.Kind && t.Text == item.Text && Math.Abs(t.Bounds.x - item.Bounds.x) <= 4 && Math.Abs(t.Bounds.y - item.Bounds.y) <= 4);
                if (index < 0)
                {
                    texts.Add(new ScreenItem { Kind = item.Kind, Text = item.Text, Bounds = item.Bounds, Window = item.Window });
                    spreads.Add(new Rect(item.Bounds.x, item.Bounds.y, 0, 0));
                }
                else
                {
                    Rect spread = spreads[index];
                    spread.xMin = Math.Min(spread.xMin, item.Bounds.x);
                    spread.xMax = Math.Max(spread.xMax, item.Bounds.x);
                    spread.yMin = Math.Min(spread.yMin, item.Bounds.y);
                    spread.yMax = Math.Max(spread.yMax, item.Bounds.y);
                    spreads[index] = spread;
                }
            }
            for (int i = 0; i < texts.Count; i++)
            {
                ScreenItem text = texts[i];
                text.Bounds.x = (spreads[i].xMin + spreads[i].xMax) / 2;
                text.Bounds.y = (spreads[i].yMin + spreads[i].yMax) / 2;
                Vector2 corner = new Vector2(text.Bounds.x + 2, text.Bounds.y + 2);
                ScreenItem owner = controls.FindLast(c => (c.Kind == "button" || c.Kind == "toggle") && c.Window == text.Window && c.Bounds.Contains(corner));
                if (owner != null)
                    owner.Text = (owner.Text.Length > 0 ? owner.Text + " " : string.Empty) + text.Text;
                else
                    controls.Add(text);
            }
            List<string> lines = new List<string>();
            foreach (ScreenItem item in controls)
            {
                Rect r = item.Bounds;
                lines.Add(item.Kind + " " + Mathf.RoundToInt(r.x) + "," + Mathf.RoundToInt(r.y) + " " + Mathf.RoundToInt(r.width) + "x" + Mathf.RoundToInt(r.height)
                    + (item.Text.Length > 0 ? " " + item.Text.Replace("\n", " / ") : string.Empty));
            }
            return lines;
        }

        /// <summary>
        /// Carries out one command line; returns what it prints
        /// </summary>
        public string Execute(string line)
        {
            string[] parts = line.Trim().Split(' ');
            switch (parts[0].ToLowerInvariant())
            {
                case "":
                    break;
                case "frames": Frames(int.Parse(parts[1])); break;
                case "click": Click(int.Parse(parts[1]), int.Parse(parts[2])); break;
                case "rclick": Click(int.Parse(parts[1]), int.Parse(parts[2]), 1); break;
                case "move": Move(int.Parse(parts[1]), int.Parse(parts[2])); break;
                case "drag": Drag(int.Parse(parts[1]), int.Parse(parts[2]), int.Parse(parts[3]), int.Parse(parts[4])); break;
                case "key": Key(parts[1]); break;
                case "hold": Hold(parts[1]); break;
                case "release": Release(parts[1]); break;
                case "type": Type(line.Trim().Substring(5)); break;
                case "screen":
                    StringBuilder text = new StringBuilder("--- screen after frame " + FrameCount + " ---\n");
                    foreach (string item in Screen())
                        text.Append(item).Append('\n');
                    return text.ToString();
                case "quit": Application.Quit(); break;
                default: throw new ArgumentException("Unknown command: " + line);
            }
            return string.Empty;
        }

        public static int Main(string[] args)
        {
            TextReader commands = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            Player player = Running;
            string line;
            while (!player.HasQuit && (line = commands.ReadLine()) != null)
            {
                if (line.TrimStart().StartsWith("#"))
                    continue;
                Console.Write(player.Execute(line));
            }
            return 0;
        }
    }
}
