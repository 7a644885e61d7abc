// Plain stand-in for Unity's UnityEngine statics (time, input, screen, log, prefs, resources) and attributes, written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => Engine.dt;
        public static float time => (float)Engine.now;
    }

    public static class Debug
    {
        /// <summary>
        /// Prints to the console with a prefix and ignores context, where Unity writes to its own
        /// log.
        /// </summary>
        public static void Log(object message, Object context = null) => Console.WriteLine("log: " + message);
        public static void LogWarning(object message, Object context = null) => Console.WriteLine("warning: " + message);
        public static void LogError(object message, Object context = null) => Console.WriteLine("error: " + message);
    }

    public static class Input
    {
        internal static bool pressed, down;
        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// Only button 0 can ever read as pressed here, where Unity reports every mouse button.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && pressed;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class Application
    {
        public static bool isPlaying => true;
        public static bool isEditor => false;
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values are kept in memory only and vanish when the process ends, unlike Unity, which
        /// saves them to disk.
        /// </summary>
        internal static readonly Dictionary<string, int> values = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object[]> loaded = new Dictionary<string, Object[]>();

        /// <summary>
        /// One Sprite per file in Resources/path beside the program, named after the file; the same objects on every call.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            if (!loaded.TryGetValue(path, out var assets))
            {
                var folder = Path.Combine(AppContext.BaseDirectory, "Resources", path);
                var files = Directory.Exists(folder) ? Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal) : Enumerable.Empty<string>();
                loaded[path] = assets = files.Select(f => (Object)new Sprite { name = Path.GetFileNameWithoutExtension(f) }).ToArray();
            }
            return assets.OfType<T>().ToArray();
        }
    }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class ExecuteInEditMode : Attribute { }
    public class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8) { } }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
    }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
