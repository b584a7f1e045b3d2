// Engine stand-in: what the host device tells the scripts — time, input, screen, application, prefs, log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// The host feeds touches, keys and axes into Input and clears them through EndFrame. The other
    /// classes report a fixed screen, a local data folder and saved prefs, and print log and app
    /// calls to the console.
    /// </summary>
    public enum RuntimePlatform { WindowsEditor = 7, Android = 11 }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum KeyCode { None = 0, Escape = 27, F12 = 293 }
    public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4 }

    public class Time
    {
        internal static float now;

        public static float deltaTime { get { return Engine.FrameTime; } }
        public static float time { get { return now; } }
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
    }

    public sealed class Input
    {
        internal static readonly List<Touch> touches = new List<Touch>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly Dictionary<int, Vector2> lastTouch = new Dictionary<int, Vector2>();
        internal static Vector3 mouse;
        internal static DeviceOrientation orientation = DeviceOrientation.Portrait;

        /// <summary>The host hands in a touch for the next frame; its delta is taken from the same finger's last one.</summary>
        internal static void AddTouch(TouchPhase phase, Vector2 position)
        {
            int finger = touches.Count;
            Vector2 last;
            Vector2 delta = phase != TouchPhase.Began && lastTouch.TryGetValue(finger, out last) ? position - last : Vector2.zero;
            touches.Add(new Touch { phase = phase, position = position, deltaPosition = delta, deltaTime = Engine.FrameTime });
            if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled) lastTouch.Remove(finger);
            else lastTouch[finger] = position;
        }

        internal static void EndFrame()
        {
            touches.Clear();
            keysDown.Clear();
            axes.Clear();
        }

        public static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0;
        }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static Vector3 mousePosition { get { return mouse; } }
        public static DeviceOrientation deviceOrientation { get { return orientation; } }
    }

    public sealed class Screen
    {
        static ScreenOrientation current = ScreenOrientation.Portrait;

        static bool Landscape
        {
            get { return current == ScreenOrientation.LandscapeLeft || current == ScreenOrientation.LandscapeRight; }
        }

        /// <summary>
        /// Fixed sizes chosen only by the last orientation set; Unity reports the real display
        /// resolution.
        /// </summary>
        public static int width { get { return Landscape ? 1920 : 1080; } }
        public static int height { get { return Landscape ? 1080 : 1920; } }

        public static ScreenOrientation orientation
        {
            get { return current; }
            set { current = value; }
        }
    }

    public sealed class SystemInfo
    {
        internal static bool gyroscope = true;

        public static bool supportsGyroscope { get { return gyroscope; } }
        public static string deviceName { get { return Environment.MachineName; } }
    }

    public sealed class Application
    {
        internal static bool editor;
        internal static string dataPath = Path.GetFullPath("data");

        public static bool isEditor { get { return editor; } }
        public static RuntimePlatform platform { get { return editor ? RuntimePlatform.WindowsEditor : RuntimePlatform.Android; } }
        public static string persistentDataPath { get { return dataPath; } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        public static ThreadPriority backgroundLoadingPriority { get; set; }

        /// <summary>
        /// Only prints; Unity opens the address in a browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("[OpenURL] " + url);
        }

        public static void ExternalCall(string functionName, params object[] args)
        {
            Console.WriteLine("[ExternalCall] " + functionName + "(" + string.Join(", ", args) + ")");
        }

        /// <summary>
        /// Only prints and sets Engine.quitRequested; Unity closes the player.
        /// </summary>
        public static void Quit()
        {
            Console.WriteLine("[Quit]");
            Engine.quitRequested = true;
        }
    }

    /// <summary>Key/value settings kept in a JSON file under persistentDataPath.</summary>
    public sealed class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Store Data
        {
            get
            {
                if (store == null)
                    store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
                return store;
            }
        }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return Data.ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>
        /// Writes the file on every set, while Unity waits for Save or quit; ints and strings use
        /// separate maps, so one key can hold both.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Data.ints[key] = value;
            Save();
        }

        public static string GetString(string key)
        {
            string value;
            return Data.strings.TryGetValue(key, out value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            Data.strings[key] = value;
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
        }
    }

    public sealed class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine("[log] " + (message == null ? "Null" : message.ToString()));
        }

        public static void LogError(object message)
        {
            Console.WriteLine("[error] " + (message == null ? "Null" : message.ToString()));
        }

        /// <summary>
        /// Draws nothing, unlike Unity's Scene view line.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public sealed class Resources
    {
        /// <summary>
        /// Searches only components of undestroyed objects, so GameObject itself is never found;
        /// Unity also returns assets and hidden objects.
        /// </summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Engine.objects.ToArray())
                if (!go.destroyed)
                    foreach (Component c in go.components)
                        if (c is T t) found.Add(t);
            return found.ToArray();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
