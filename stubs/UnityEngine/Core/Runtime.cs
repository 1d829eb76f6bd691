// Stand-in for the Unity engine's runtime services: Time, Debug, Application, Screen, PlayerPrefs (a file), LayerMask and the scene manager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static partial class Time
    {
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get { return (float)(DateTime.UtcNow - started).TotalSeconds; } }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get { return frameLength; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        /// <summary>
        /// Returns the total game time, so unlike Unity it is not reset when a scene loads, because
        /// LoadPending never touches time.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }
        static readonly DateTime started = DateTime.UtcNow;
        /// <summary>Each frame advances time by this much (the Player's frames are not tied to the wall clock).</summary>
        public static float frameLength = 1f / 30f;
        internal static void Advance()
        {
            frameCount++;
            deltaTime = frameLength * timeScale;
            time += deltaTime;
            unscaledTime += frameLength;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static partial class Debug
    {
        /// <summary>
        /// Always true here, whereas in a Unity player it is false unless the build is a
        /// development build.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        public static event Action<string, LogType> logMessage;
        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
            logMessage?.Invoke(text, type);
        }
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception e) { Write(LogType.Exception, e); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        /// <summary>
        /// The DrawLine and DrawRay overloads and Break have empty bodies, so nothing is drawn and
        /// nothing pauses, unlike the Unity editor, which shows these lines and pauses play on
        /// Break.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void Break() { }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum SystemLanguage { Chinese = 6, English = 10, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }

    public static partial class Application
    {
        static string data;
        /// <summary>The project's folder (src/ of the checkout, or the folder that GAME_DATA names); Resources and StreamingAssets lie in it.</summary>
        public static string dataPath
        {
            get
            {
                if (data != null) return data;
                data = Environment.GetEnvironmentVariable("GAME_DATA");
                for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); data == null && dir != null; dir = dir.Parent)
                    if (File.Exists(Path.Combine(dir.FullName, "src", "Game.csproj"))) data = Path.Combine(dir.FullName, "src");
                return data = data ?? Directory.GetCurrentDirectory();
            }
            set { data = value; }
        }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        /// <summary>Where PlayerPrefs and what the program writes go: the folder that GAME_PERSISTENT names, else .persistent beside src/.</summary>
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("GAME_PERSISTENT") ?? Path.Combine(Path.GetDirectoryName(dataPath.TrimEnd('/')), ".persistent");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string temporaryCachePath { get { return Path.GetTempPath(); } }
        /// <summary>
        /// These values are fixed and do not depend on the machine or on project settings, whereas
        /// Unity reports the real version, product name, platform and system language.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static string unityVersion { get { return "2018.4"; } }
        public static string productName { get { return "Game"; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.ChineseSimplified; } }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isFocused { get { return true; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; }
        /// <summary>What OpenURL was asked for last; the stand-in prints it instead of opening a browser.</summary>
        public static string lastOpenedURL;
        public static void OpenURL(string url) { lastOpenedURL = url; Console.WriteLine("OpenURL: " + url); }
        public static bool quitRequested;
        /// <summary>
        /// Only sets quitRequested and prints a line, so the program keeps running, whereas Unity's
        /// Quit ends the player.
        /// </summary>
        public static void Quit() { quitRequested = true; Console.WriteLine("Application.Quit"); }
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public static partial class Screen
    {
        /// <summary>
        /// Width and height are settable here and start at 1920 by 1080, while in Unity they only
        /// have getters and report the real screen or window size.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get { return 96; } }
        public static bool fullScreen { get; set; }
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public static partial class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                return values;
            }
        }
        /// <summary>
        /// Every change writes the whole dictionary to the file at once, while Unity keeps changes
        /// in memory until Save is called or the application quits.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
        public static void SetFloat(string key, float value) { SetString(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public static float GetFloat(string key, float defaultValue = 0) { return Values.TryGetValue(key, out string v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values)); }
        /// <summary>Forgets what was read, so the next call reads the file again (a new start of the program).</summary>
        public static void Reload() { values = null; }
    }

    public partial struct LayerMask
    {
        /// <summary>The project's layer settings, by index.</summary>
        static readonly string[] names = {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "WallLayer", "FloorLayer", "RoofLayer", "Jiaju_wall", "Jiaju_floor", "Jiaju_roof", "Tihuan_material", "Auxiliary",
            "Tool", "Closet", "Frame", "Board", "Tile", "JieGou", "Point", "", "tuzhi", "", "", "", "", "", "", "EditRegion" };
        int mask;
        public int value { get { return mask; } set { mask = value; } }
        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }
        public static int NameToLayer(string name) { return Array.IndexOf(names, name); }
        public static string LayerToName(int layer) { return layer >= 0 && layer < names.Length ? names[layer] : ""; }
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public partial struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded { get { return true; } }
        public int buildIndex { get; internal set; }
        public GameObject[] GetRootGameObjects() { return SceneRegistry.Roots; }
    }

    public static partial class SceneManager
    {
        static string pending;
        static Scene active = new Scene { name = "Login" };
        /// <summary>The host builds the objects of the named scene (there are no scene files); set by the Player.</summary>
        public static Action<string> sceneBuilder;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return active; }
        public static void LoadScene(string sceneName) { pending = sceneName; }
        /// <summary>
        /// The index is kept as text and later becomes the new scene's name, whereas Unity loads
        /// the scene stored at that build index.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) { pending = sceneBuildIndex.ToString(); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { pending = sceneName; return new AsyncOperation(); }

        internal static void LoadPending()
        {
            if (pending == null) return;
            string name = pending;
            pending = null;
            foreach (GameObject root in SceneRegistry.Roots)
                if (!root.dontDestroyOnLoad) root.DestroyNow();
            active = new Scene { name = name };
            sceneBuilder?.Invoke(name);
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}
