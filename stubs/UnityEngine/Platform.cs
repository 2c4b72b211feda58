// Stand-in for UnityEngine's platform services (Application, PlayerPrefs, Debug, Screen, Input, settings) and its inspector attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    /// <summary>The settings of a run, from environment variables with defaults that work on a clean checkout.</summary>
    public static class Settings
    {
        static string Env(string name, string fallback) { string v = Environment.GetEnvironmentVariable(name); return string.IsNullOrEmpty(v) ? fallback : v; }
        public static string DataFolder = Path.GetFullPath(Env("GAME_DATA_DIR", "data"));
        public static bool DebugBuild = Env("GAME_DEBUG_BUILD", "1") != "0";
        public static string BundleIdentifier = Env("GAME_BUNDLE_ID", "com.example.puzzle");
        public static string AppVersion = Env("GAME_APP_VERSION", "1.0.0");
        public static int Seed = int.Parse(Env("GAME_SEED", "0"), CultureInfo.InvariantCulture);
        /// <summary>Base URL of the stand-in server that every named host is sent to (the Player sets it).</summary>
        public static string ServerUrl = Env("GAME_SERVER_URL", "");
        /// <summary>The folder that Resources.Load reads (Resources/ beside Game.csproj).</summary>
        public static string ResourcesFolder = Env("GAME_RESOURCES_DIR", FindResources());

        static string FindResources()
        {
            foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                for (string dir = start; dir != null; dir = Path.GetDirectoryName(dir))
                    if (File.Exists(Path.Combine(dir, "Game.csproj"))) return Path.Combine(dir, "Resources");
            return Path.GetFullPath("Resources");
        }
    }

    public static class Application
    {
        public static string persistentDataPath { get { return Folder("persistent"); } }
        public static string temporaryCachePath { get { return Folder("cache"); } }
        public static string streamingAssetsPath { get { return Folder("streaming"); } }
        public static string dataPath { get { return Folder("app"); } }
        static string Folder(string name) { string p = Path.Combine(Settings.DataFolder, name); Directory.CreateDirectory(p); return p; }
        /// <summary>
        /// In this stub platform is always Android, while isEditor and isMobilePlatform below are
        /// fixed to false; Unity reports the platform the player really runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string bundleIdentifier { get { return Settings.BundleIdentifier; } }
        public static string identifier { get { return Settings.BundleIdentifier; } }
        public static string version { get { return Settings.AppVersion; } }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return false; } }
        public static int targetFrameRate { get; set; } = 30;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// The language and the reachability are fixed values here; Unity reads both from the
        /// device.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.Japanese; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static void Quit() { Debug.Log("[app] quit"); EngineLoop.QuitRequested = true; }
        /// <summary>
        /// OpenURL only logs the address in this stub; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("[app] open " + url); }
        /// <summary>
        /// CaptureScreenshot writes an empty file here, unlike Unity, which saves the rendered
        /// frame as a PNG.
        /// </summary>
        public static void CaptureScreenshot(string filename) { File.WriteAllBytes(Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename), new byte[0]); }
        public static event Action<string, string, LogType> logMessageReceived;
        internal static void RaiseLog(string message, string trace, LogType type) { logMessageReceived?.Invoke(message, trace, type); }
    }

    public enum SystemLanguage { English = 10, Japanese = 22 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath { get { Directory.CreateDirectory(Settings.DataFolder); return Path.Combine(Settings.DataFolder, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                    }
                return values;
            }
        }

        /// <summary>Forgets what was read, so that the file is read again (the Player after changing the data folder).</summary>
        public static void Reload() { values = null; }
        public static void SetInt(string key, int value) { Values[key] = "i" + value.ToString(CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float value) { Values[key] = "f" + value.ToString("R", CultureInfo.InvariantCulture); }
        public static void SetString(string key, string value) { Values[key] = "s" + value; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out string v) && v[0] == 'i' ? int.Parse(v.Substring(1), CultureInfo.InvariantCulture) : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out string v) && v[0] == 'f' ? float.Parse(v.Substring(1), CultureInfo.InvariantCulture) : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out string v) && v[0] == 's' ? v.Substring(1) : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
        /// <summary>
        /// Nothing reaches the file unless Save is called; Unity also writes PlayerPrefs to disk on
        /// its own when the application quits.
        /// </summary>
        public static void Save() { File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value))); }
    }

    public interface ILogger { bool logEnabled { get; set; } }

    public static class Debug
    {
        class Logger : ILogger { public bool logEnabled { get; set; } = true; }
        public static readonly ILogger unityLogger = new Logger();
        public static ILogger logger { get { return unityLogger; } }
        public static bool isDebugBuild { get { return Settings.DebugBuild; } }
        /// <summary>Where the log goes (the Player prints it; tests may collect it).</summary>
        public static Action<LogType, string> Sink = (type, text) => Console.WriteLine(type == LogType.Log ? text : type + ": " + text);

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Application.RaiseLog(text, "", type);
            if (unityLogger.logEnabled || type == LogType.Exception) Sink(type, text);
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
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        /// <summary>
        /// DrawLine and Break do nothing in this stub; Unity draws the line in the Scene view and
        /// pauses the Editor.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void Break() { }
    }

    public static class Screen
    {
        public static int width { get; set; } = 750;
        public static int height { get; set; } = 1334;
        public static float dpi { get { return 326f; } }
        public static int sleepTimeout { get; set; }
        public static bool fullScreen { get; set; }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        /// <summary>
        /// SetResolution ignores its full argument and leaves fullScreen as it was; Unity also
        /// applies the fullscreen setting.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
    }
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
    public static class QualitySettings { public static int vSyncCount { get; set; } }
    /// <summary>
    /// ClearCache reports success without removing anything here; Unity deletes its cached asset
    /// bundles.
    /// </summary>
    public static class Caching { public static bool ready { get { return true; } } public static bool ClearCache() { return true; } }

    public enum KeyCode { None = 0, Escape = 27, Space = 32, Return = 13, W = 119 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch { public int fingerId; public Vector2 position; public Vector2 deltaPosition; public TouchPhase phase; public int tapCount; }

    /// <summary>Input, driven by the Player's commands (SetPointer, PressKey) instead of a device.</summary>
    public static class Input
    {
        static bool down, wasDown;
        static int downFrame = -1, upFrame = -1;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static int keyFrame = -1;
        public static Vector3 mousePosition { get; private set; }
        public static bool multiTouchEnabled { get; set; }
        public static bool touchSupported { get { return false; } }

        /// <summary>Moves the pointer and presses or releases it; the change is seen in the next frame.</summary>
        public static void SetPointer(Vector3 position, bool pressed)
        {
            mousePosition = position;
            if (pressed && !down) downFrame = Time.frameCount + 1;
            if (!pressed && down) upFrame = Time.frameCount + 1;
            wasDown = down; down = pressed;
        }
        internal static void Clear() { down = wasDown = false; downFrame = upFrame = keyFrame = -1; keysDown.Clear(); mousePosition = Vector3.zero; }
        public static void PressKey(KeyCode key) { keysDown.Add(key); keyFrame = Time.frameCount + 1; }
        /// <summary>
        /// Only button 0 is ever pressed in this stub, so any other button always reads false.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && (down || downFrame == Time.frameCount); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && downFrame == Time.frameCount; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && upFrame == Time.frameCount; }
        public static bool GetKeyDown(KeyCode key) { return keyFrame == Time.frameCount && keysDown.Contains(key); }
        /// <summary>
        /// GetKey here is true only in the frame after PressKey, like GetKeyDown; Unity's GetKey
        /// stays true for every frame the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) { return GetKeyDown(key); }
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { return new Touch { position = mousePosition }; }
    }

    [AttributeUsage(AttributeTargets.All)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// These inspector attributes drop their constructor arguments; Unity's HeaderAttribute,
    /// RangeAttribute and TooltipAttribute keep them in public fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
