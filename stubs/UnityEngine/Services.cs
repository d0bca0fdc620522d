// Stand-in for the Unity engine: Application, Screen, SystemInfo, Input, PlayerPrefs, Resources, TextAsset and SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
        French, German, Greek, Hebrew, Hungarian, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian,
        Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
        ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        /// <summary>
        /// These values are fixed whatever machine runs the code, unlike Unity, which reports the
        /// real platform, system language and network state.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string version => "1.0";
        public static string identifier => "com.example.survival";

        /// <summary>The data folder: $GAME_DATA_DIR, else ./GameData; created when missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                var d = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(d)) d = Path.Combine(Directory.GetCurrentDirectory(), "GameData");
                Directory.CreateDirectory(d);
                return d;
            }
        }

        /// <summary>
        /// Only writes the link as text, where Unity opens it in the system's browser.
        /// </summary>
        public static void OpenURL(string url) => EngineHost.Write("Open URL: " + url);
        public static void Quit()
        {
            foreach (var mb in EngineHost.behaviours.ToArray()) EngineHost.Send(mb, mb.msgs.OnApplicationQuit, null);
            EngineHost.Quit = true;
        }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class SystemInfo
    {
        public static bool supportsComputeShaders => true;
    }

    public enum KeyCode { None = 0, Escape = 27, Space = 32 }

    // No keyboard, mouse or touch reach the player; acceleration is set by its `tilt` command.
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; }
        public static bool GetKey(KeyCode key) => false;
        public static bool GetKey(string name) => false;
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetKeyDown(string name) => false;
        public static bool GetMouseButton(int button) => false;
        internal static void Clear() { mousePosition = Vector3.zero; acceleration = Vector3.zero; }
    }

    // Kept as "PlayerPrefs.json" in the data folder, written at every change.
    public static class PlayerPrefs
    {
        static string dir;
        static Dictionary<string, string> data;

        static Dictionary<string, string> D
        {
            get
            {
                var d = Application.persistentDataPath;
                if (data == null || d != dir)
                {
                    dir = d;
                    var f = Path.Combine(d, "PlayerPrefs.json");
                    data = File.Exists(f) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(f)) : new Dictionary<string, string>();
                }
                return data;
            }
        }
        internal static void Clear() { data = null; dir = null; }
        static void Put(string key, string v) { D[key] = v; Save(); }
        static string Get(string key, char type) => D.TryGetValue(key, out var v) && v.Length > 1 && v[0] == type ? v.Substring(2) : null;

        public static void SetInt(string key, int value) => Put(key, "i:" + value);
        public static void SetFloat(string key, float value) => Put(key, "f:" + value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Put(key, "s:" + value);
        public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is { } s ? int.Parse(s) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, 'f') is { } s ? float.Parse(s, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
        public static bool HasKey(string key) => D.ContainsKey(key);
        public static void DeleteKey(string key) { if (D.Remove(key)) Save(); }
        public static void DeleteAll() { D.Clear(); Save(); }
        public static void Save() => File.WriteAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonSerializer.Serialize(D));
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(string name, byte[] bytes) { this.name = name; data = bytes; }
        public byte[] bytes => data;
        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }
        public override string ToString() => text;
    }

    // Text resources are embedded in the game assembly as "Resources/<path>.<ext>"; prefabs are the scene's objects under
    // its root "Resources"; other assets load as blank placeholders.
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            string name = path.Replace('\\', '/');
            string last = name.Substring(name.LastIndexOf('/') + 1);
            // A plain Load(path) finds only embedded text here, whereas Unity returns the asset of
            // whatever type lies at that path.
            if (type == typeof(TextAsset) || type == typeof(Object)) return LoadText(name);
            if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(1, 1) { name = last }, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f), 100f, last);
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(1, 1) { name = last };
            if (type == typeof(Material)) return new Material { name = last };
            if (type == typeof(GameObject)) return EngineHost.Find("Resources/" + name);
            return null;
        }

        static TextAsset LoadText(string path)
        {
            string prefix = "Resources/" + path + ".";
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.IsDynamic) continue;
                foreach (var n in a.GetManifestResourceNames())
                {
                    var rn = n.Replace('\\', '/');
                    if (!rn.StartsWith(prefix) || rn.IndexOf('/', prefix.Length) >= 0) continue;
                    using var s = a.GetManifestResourceStream(n);
                    using var m = new MemoryStream();
                    s.CopyTo(m);
                    return new TextAsset(path.Substring(path.LastIndexOf('/') + 1), m.ToArray());
                }
            }
            return null;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => EngineHost.FindAll(typeof(T), true).Cast<T>().ToArray();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name => "Main";
        public int buildIndex => 0;
    }

    public enum LoadSceneMode { Single, Additive }

    // One scene: the one the game's start builds. Loading it (again) destroys the scene's objects
    // (not those kept with DontDestroyOnLoad) at the end of the frame and runs the start again.
    public static class SceneManager
    {
        public static Scene GetActiveScene() => default;
        /// <summary>
        /// The name, index and mode are all ignored, so even Additive reloads the one scene. In
        /// Unity the name or index picks the scene, and Additive keeps the objects already loaded.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => EngineHost.sceneLoadPending = true;
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => EngineHost.sceneLoadPending = true;
    }
}
