// Stand-in for the rest of the Unity engine the game touches: the screen (a 1024x768 window), the application,
// logging, the camera, game objects and audio. Nothing is shown or heard: AudioSource.PlayOneShot,
// Application.OpenURL/Quit and Debug.Log print one line each.
using System;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        private static Resolution current = new Resolution { width = 1024, height = 768, refreshRate = 60 };

        public static bool fullScreen { get; set; }
        public static Resolution currentResolution { get { return current; } }
        /// <summary>
        /// Four fixed modes, whatever the display, unlike Unity, which lists the monitor's modes.
        /// </summary>
        public static Resolution[] resolutions
        {
            get
            {
                return new[]
                {
                    new Resolution { width = 640, height = 480, refreshRate = 60 },
                    new Resolution { width = 1024, height = 768, refreshRate = 60 },
                    new Resolution { width = 1280, height = 720, refreshRate = 60 },
                    new Resolution { width = 1920, height = 1080, refreshRate = 60 }
                };
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            current = new Resolution { width = width, height = height, refreshRate = preferredRefreshRate };
            fullScreen = fullscreen;
            Console.WriteLine("Screen: " + width + "x" + height + (fullscreen ? " fullscreen" : " windowed"));
        }
    }

    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        WindowsWebPlayer = 5,
        WindowsEditor = 7,
        LinuxPlayer = 13
    }

    public enum SystemLanguage
    {
    }

    public static class Application
    {
        internal static bool HasQuit;

        /// <summary>
        /// Always LinuxPlayer, whatever system the process runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool runInBackground { get; set; }

        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
        public static void Quit()
        {
            // Only sets the flag the player's command loop checks; the process goes on until Main
            // returns.
            HasQuit = true;
            Console.WriteLine("Quit");
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("Debug.Log: " + message); }
    }

    public class Transform
    {
        public Vector3 position { get; set; }
    }

    public class Component : Object
    {
        public Transform transform { get; internal set; } = new Transform();
    }

    public class MonoBehaviour : Component
    {
    }

    public class GameObject : Object
    {
        public GameObject(string name) { this.name = name; }

        public Transform transform { get; } = new Transform();

        public T AddComponent<T>() where T : Component, new()
        {
            // The new component shares the object's Transform but is not kept on the GameObject,
            // unlike Unity, where it stays attached.
            return new T { name = name, transform = transform };
        }
    }

    public class Camera : Component
    {
        public static Camera main { get; } = new Camera { name = "Main Camera" };

        public float orthographicSize { get; set; }
        public int pixelWidth { get { return (int)GUI.ScreenRect.width; } }
        public int pixelHeight { get { return (int)GUI.ScreenRect.height; } }
        public Color backgroundColor { get; set; }
    }

    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            Console.WriteLine("Sound: " + (clip == null ? "(none)" : clip.name) + " volume " + volumeScale.ToString("0.00"));
        }
    }
}
