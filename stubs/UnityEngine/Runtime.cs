// Stand-in for the Unity engine: input, time, logging, player prefs, scenes, coroutine waits and the
// inspector attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum KeyCode
    {
        /// <summary>
        /// Members here count up from 0, so Space is 0 and the letters follow. Unity's KeyCode uses
        /// character codes instead (Space 32, A 97), so an integer cast gives different numbers
        /// here.
        /// </summary>
        Space, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, Mouse0
    }

    /// <summary>Keys go down for one frame and stay held until released (EngineHost.Press/Release).</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();

        public static bool anyKeyDown => down.Count > 0;
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKey(KeyCode key) => held.Contains(key);
        /// <summary>
        /// Only button 0 is ever reported. Unity also reports the right button (1) and the middle
        /// button (2).
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down.Contains(KeyCode.Mouse0);
    }

    public static class Time
    {
        internal static double now;

        public static float deltaTime { get; internal set; }
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        public static void Log(object message) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);

        private static void Write(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Report(text, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        private static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");

        /// <summary>Where PlayerPrefs keeps its file; setting it (tests use a temporary folder) reloads them.</summary>
        public static string persistentDataPath
        {
            get { return dataPath; }
            // Unity's persistentDataPath has a getter only. Here it can also be set, and setting
            // it clears the cached prefs.
            set
            {
                dataPath = value;
                PlayerPrefs.values = null;
            }
        }

        public static bool CanStreamedLevelBeLoaded(string sceneName) => EngineHost.SceneIndex(sceneName) >= 0;

        internal static void Report(string text, LogType type) => logMessageReceived?.Invoke(text, "", type);
    }

    /// <summary>Kept in one plain file of key=value lines, so values survive a restart.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, int> values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        private static Dictionary<string, int> Values()
        {
            if (values != null)
                return values;

            values = new Dictionary<string, int>();
            if (File.Exists(FilePath))
            {
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    string[] parts = line.Split('=');
                    if (parts.Length == 2 && int.TryParse(parts[1], out int value))
                        values[parts[0]] = value;
                }
            }

            return values;
        }

        public static int GetInt(string key, int defaultValue = 0) => Values().TryGetValue(key, out int value) ? value : defaultValue;
        public static void SetInt(string key, int value) => Values()[key] = value;
        public static void DeleteKey(string key) => Values().Remove(key);

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, int> pair in Values())
                lines.Add(pair.Key + "=" + pair.Value);
            File.WriteAllLines(FilePath, lines);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitUntil
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly bool isInvoke;
        internal object current;
        internal double resumeAt;
        internal int lastStep;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, bool isInvoke)
        {
            this.owner = owner;
            this.routine = routine;
            this.isInvoke = isInvoke;
        }
    }

    /// <summary>
    /// These inspector attributes drop their arguments. Unity's HeaderAttribute, TooltipAttribute
    /// and RangeAttribute keep theirs in public fields (header, tooltip, min and max).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type)
        {
            this.type = type;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name => EngineHost.SceneName(buildIndex);
        public int buildIndex { get; internal set; }
    }

    /// <summary>Loads at the end of the frame; a scene not in the build only logs an error.</summary>
    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { buildIndex = EngineHost.activeScene };

        public static void LoadScene(string sceneName) => Load(EngineHost.SceneIndex(sceneName), sceneName);

        public static void LoadScene(int sceneBuildIndex) => Load(EngineHost.SceneName(sceneBuildIndex) != null ? sceneBuildIndex : -1, "#" + sceneBuildIndex);

        private static void Load(int index, string label)
        {
            if (index < 0)
            {
                Debug.LogError("Scene '" + label + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }

            EngineHost.RequestLoad(index);
        }
    }
}
