// Stand-in for Unity's static services: Time, Input, Screen, Application, Debug, PlayerPrefs and the
// attributes the scripts carry (markers only). The host sets what a device would. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time => (float)Engine.time;
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        None,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Escape, Space, Return, LeftShift, RightShift, LeftControl,
        Mouse0, Mouse1, Mouse2
    }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    /// <summary>
    /// Keys, mouse buttons and touches as the host sets them; key-downs and touches last one frame.
    /// </summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static readonly List<Touch> touches = new List<Touch>();

        public static bool GetKey(KeyCode key) => held.Contains(key) || down.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];

        internal static void EndFrame()
        {
            down.Clear();
            touches.Clear();
        }

        internal static void Clear()
        {
            EndFrame();
            held.Clear();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 until the host sets them, unlike Unity, which reports the size of
        /// the actual screen or window.
        /// </summary>
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
    }

    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        WindowsEditor,
        IPhonePlayer,
        Android,
        LinuxPlayer,
        LinuxEditor
    }

    public static class Application
    {
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;
        public static string persistentDataPath { get; internal set; } = ".";
        public static string productName { get; internal set; } = "Game";
        /// <summary>
        /// Always false, even when platform is set to an editor value, unlike Unity, which gives
        /// true when running inside the editor.
        /// </summary>
        public static bool isEditor => false;

        /// <summary>
        /// Only logs the address, unlike Unity, which opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);

        /// <summary>
        /// Keeps only the first three lines of the stack trace, unlike Unity, which logs the whole
        /// exception.
        /// </summary>
        public static void LogException(Exception exception)
        {
            var frames = (exception.StackTrace ?? string.Empty).Split('\n').Take(3).Select(l => l.TrimEnd());
            LogError(exception.GetType().Name + ": " + exception.Message + Environment.NewLine + string.Join(Environment.NewLine, frames));
        }

        /// <summary>
        /// Draws nothing, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }

    /// <summary>
    /// Ints and strings kept in PlayerPrefs.json in persistentDataPath; Save writes the file.
    /// </summary>
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store _store;
        private static string _loadedFrom;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Store Data
        {
            get
            {
                if (_store == null || _loadedFrom != FilePath)
                {
                    _loadedFrom = FilePath;
                    _store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
                }

                return _store;
            }
        }

        internal static void Reload() => _store = null;

        public static int GetInt(string key, int defaultValue = 0) => Data.Ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.Strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => Data.Ints.ContainsKey(key) || Data.Strings.ContainsKey(key);

        public static void SetInt(string key, int value)
        {
            Data.Strings.Remove(key);
            Data.Ints[key] = value;
        }

        public static void SetString(string key, string value)
        {
            Data.Ints.Remove(key);
            Data.Strings[key] = value;
        }

        public static void DeleteAll()
        {
            Data.Ints.Clear();
            Data.Strings.Clear();
        }

        /// <summary>
        /// Only this call writes the file, unlike Unity, which also writes the prefs when the
        /// application quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, new JsonSerializerOptions
            {
                WriteIndented = true,
                Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            }));
        }
    }

    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    /// <summary>
    /// A method the editor offers in a component's context menu; the host's menu command calls it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
            menuItem = itemName;
        }

        public string menuItem { get; }
    }

    /// <summary>
    /// AddComponent adds the required component first when the object lacks it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
            this.type = type;
        }

        public Type type { get; }
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>
    /// Declared so that a script's `using UnityEngine.Assertions;` resolves across assemblies.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
