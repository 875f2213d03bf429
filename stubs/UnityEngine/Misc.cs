// Stand-in for the Unity engine (UnityEngine): Debug, Application, PlayerPrefs, Resources, assets, RemoteSettings, Social, attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void LogWarning(object message) { Console.Out.WriteLine("WARNING: " + message); }
        public static void LogError(object message) { Console.Out.WriteLine("ERROR: " + message); }
    }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

    public static class Application
    {
        /// <summary>
        /// This stub always reports Android and never the editor, unlike Unity, which reports the
        /// platform it is actually running on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }

        public static string persistentDataPath
        {
            get
            {
                // Unity gives a per-application folder chosen by the platform. This stub instead
                // uses the GAME_DATA_DIR environment variable, or a SaveData folder beside the
                // program when that variable is empty or unset.
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                return string.IsNullOrEmpty(dir) ? Path.Combine(AppContext.BaseDirectory, "SaveData") : dir;
            }
        }
    }

    // Kept in persistentDataPath/PlayerPrefs.txt, one "type key value" line per key; read again when the folder changes.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> sValues;
        static string sDir;

        static string FilePath { get { return Path.Combine(sDir, "PlayerPrefs.txt"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (sValues != null && sDir == Application.persistentDataPath)
                    return sValues;
                sDir = Application.persistentDataPath;
                sValues = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] p = line.Split(' ');
                        string v = Uri.UnescapeDataString(p[2]);
                        sValues[Uri.UnescapeDataString(p[1])] = p[0] == "i" ? int.Parse(v) : (object)v;
                    }
                return sValues;
            }
        }

        static T Get<T>(string key, T defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            var lines = new List<string>();
            foreach (var kv in Values)
            {
                lines.Add((kv.Value is int ? "i " : "s ") + Uri.EscapeDataString(kv.Key) + " " + Uri.EscapeDataString(kv.Value.ToString()));
            }
            Directory.CreateDirectory(sDir);
            File.WriteAllLines(FilePath, lines);
        }

        internal static void Reset() { sValues = null; }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
    }

    public sealed class Sprite : Object
    {
        internal Sprite() { }
    }

    public static class Resources
    {
        static Dictionary<string, GameObject> sPrefabs = new Dictionary<string, GameObject>();
        static Dictionary<string, Sprite> sSprites = new Dictionary<string, Sprite>();

        // Stand-in only: the host registers a prefab under the path that Resources.Load is given.
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            Engine.MakeAsset(prefab);
            sPrefabs[path] = prefab;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        // A registered prefab, a text file under Resources/ next to the program, or a blank placeholder sprite.
        static Object Load(string path, Type type)
        {
            GameObject prefab;
            if (type.IsAssignableFrom(typeof(GameObject)) && sPrefabs.TryGetValue(path, out prefab))
                return prefab;
            if (type.IsAssignableFrom(typeof(TextAsset)))
                foreach (string ext in new[] { ".xml", ".txt" })
                {
                    string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                    if (File.Exists(file))
                        return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                }
            if (type != typeof(Sprite))
                return null;
            Sprite sprite;
            if (!sSprites.TryGetValue(path, out sprite))
                sSprites[path] = sprite = new Sprite { name = path };
            return sprite;
        }
    }

    public static class RemoteSettings
    {
        public static event Action<bool, bool, int> Completed;

        // No remote-settings server: every key keeps its default.
        public static int GetInt(string key, int defaultValue) { return defaultValue; }

        internal static void RaiseCompleted()
        {
            if (Completed != null)
                Completed(false, false, 0);
        }

        internal static void Reset() { Completed = null; }
    }

    public static class Social
    {
        // No game service here: nobody is signed in, so a report fails.
        public static void ReportScore(long score, string board, Action<bool> callback) { callback(false); }
    }

    public sealed class HideInInspector : Attribute
    {
    }

    public sealed class TooltipAttribute : Attribute
    {
        /// <summary>
        /// The tooltip text is dropped here, unlike Unity's attribute, which keeps it in its
        /// tooltip field.
        /// </summary>
        public TooltipAttribute(string tooltip) { }
    }
}
