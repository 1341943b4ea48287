// Stand-in for the Unity engine's Time, Application, Debug, Screen, SystemInfo, PlayerPrefs, Input and the device services:
// simulated time (each frame adds 1/60 s times timeScale), headless and deterministic.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float frameStep = 1f / 60f;
        public static float timeScale { get; set; } = 1f;
        public static float time { get; private set; }
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : frameDelta; } }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Simulated, so it only moves when a frame advances; Unity reads a real clock.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
        public static float smoothDeltaTime { get { return frameDelta; } }
        /// <summary>
        /// Gives the frame time, not the start of the latest fixed step as in Unity.
        /// </summary>
        public static float fixedTime { get { return time; } }
        public static int frameCount { get; private set; }
        internal static float frameDelta, levelLoadTime;
        internal static bool inFixed;
        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = frameStep; unscaledTime += frameStep;
            frameDelta = frameStep * timeScale; time += frameDelta;
        }
        internal static void ResetClock() { time = 0; unscaledTime = 0; frameCount = 0; timeScale = 1f; frameDelta = 0; levelLoadTime = 0; }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// Fixed here: a Linux player, never the editor or a mobile device.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return false; } }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "game-data");
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string version { get; set; } = "1.0";
        public static string bundleIdentifier { get; set; } = "com.game.platform";
        public static string identifier { get { return bundleIdentifier; } }
        public static int targetFrameRate { get; set; } = 60;
        public static bool runInBackground { get; set; }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static int loadedLevel { get { return Engine.loadedLevel; } }
        public static string loadedLevelName { get { return Engine.loadedLevelName; } }
        public static bool quitRequested { get; internal set; }
        public static readonly List<string> openedUrls = new List<string>();
        public static void LoadLevel(int index) { Engine.RequestLoad(index); }
        public static void LoadLevel(string name) { Engine.RequestLoad(name); }
        /// <summary>
        /// The operation reports done at once, though the load only runs at the end of
        /// Engine.Frame; Unity keeps isDone false until the scene has loaded.
        /// </summary>
        public static AsyncOperation LoadLevelAsync(int index) { Engine.RequestLoad(index); return new AsyncOperation(); }
        public static AsyncOperation LoadLevelAsync(string name) { Engine.RequestLoad(name); return new AsyncOperation(); }
        /// <summary>
        /// Only records and logs the address; Unity passes it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { openedUrls.Add(url); Debug.Log("[OpenURL] " + url); }
        /// <summary>
        /// Only raises quitRequested and logs; Unity closes the player.
        /// </summary>
        public static void Quit() { quitRequested = true; Debug.Log("[Application] Quit"); }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return false; } }
        public static bool quiet;
        static void Write(string kind, object m) { if (!quiet) Console.WriteLine(kind + (m == null ? "Null" : m.ToString())); }
        public static void Log(object m) { Write("", m); }
        public static void Log(object m, Object ctx) { Write("", m); }
        public static void LogFormat(string f, params object[] a) { Write("", string.Format(f, a)); }
        public static void LogWarning(object m) { Write("[warning] ", m); }
        public static void LogWarning(object m, Object ctx) { Write("[warning] ", m); }
        public static void LogWarningFormat(string f, params object[] a) { Write("[warning] ", string.Format(f, a)); }
        public static void LogError(object m) { Write("[error] ", m); }
        public static void LogError(object m, Object ctx) { Write("[error] ", m); }
        public static void LogErrorFormat(string f, params object[] a) { Write("[error] ", string.Format(f, a)); }
        public static void LogException(Exception e) { Write("[exception] ", e); }
        public static void Assert(bool c) { if (!c) Write("[assert] ", "Assertion failed"); }
        public static void Assert(bool c, object m) { if (!c) Write("[assert] ", m); }
        /// <summary>
        /// The draw methods and Break do nothing here; Unity draws lines in the scene view and
        /// pauses the editor.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        public static void DrawRay(Vector3 a, Vector3 b) { }
        public static void DrawRay(Vector3 a, Vector3 b, Color c) { }
        public static void Break() { }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 720 by 1280 pixels and 320 dpi; SetResolution changes nothing, unlike in Unity.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
        public static float dpi { get { return 320; } }
        public static int sleepTimeout { get; set; }
        public static bool fullScreen { get; set; }
        public static void SetResolution(int w, int h, bool full) { }
    }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return "local-device-0001"; } }
        public static string operatingSystem { get { return "Linux"; } }
        public static string deviceModel { get { return "Headless"; } }
        public static int systemMemorySize { get { return 2048; } }
    }

    public static class Handheld
    {
        public static void Vibrate() { }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
    }

    // Kept in a file under persistentDataPath, written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> data;
        static string loadedFrom;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }
        static Dictionary<string, string> Data
        {
            get
            {
                if (data == null || loadedFrom != FilePath)
                {
                    data = new Dictionary<string, string>(); loadedFrom = FilePath;
                    if (File.Exists(FilePath))
                        foreach (var line in File.ReadAllLines(FilePath)) { int i = line.IndexOf('\t'); if (i > 0) data[line.Substring(0, i)] = Uri.UnescapeDataString(line.Substring(i + 1)); }
                }
                return data;
            }
        }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Data.Select(kv => kv.Key + "\t" + Uri.EscapeDataString(kv.Value)));
        }
        public static bool HasKey(string key) { return Data.ContainsKey(key); }
        public static void DeleteKey(string key) { Data.Remove(key); Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }
        public static void SetInt(string key, int v) { Data[key] = v.ToString(); Save(); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int def) { return Data.TryGetValue(key, out var s) && int.TryParse(s, out var v) ? v : def; }
        public static void SetFloat(string key, float v) { Data[key] = v.ToString(System.Globalization.CultureInfo.InvariantCulture); Save(); }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float def) { return Data.TryGetValue(key, out var s) && float.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : def; }
        public static void SetString(string key, string v) { Data[key] = v ?? ""; Save(); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string def) { return Data.TryGetValue(key, out var s) ? s : def; }
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, A = 97, D = 100, LeftArrow = 276, RightArrow = 275, UpArrow = 273, DownArrow = 274, Mouse0 = 323 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    // Key, button and touch state that the host sets per frame.
    public static class Input
    {
        public static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        public static readonly HashSet<string> buttonsHeld = new HashSet<string>(), buttonsDown = new HashSet<string>(), buttonsUp = new HashSet<string>();
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int i) { return touches[i]; }
        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; }
        public static bool GetKey(KeyCode k) { return keysHeld.Contains(k); }
        public static bool GetKeyDown(KeyCode k) { return keysDown.Contains(k); }
        public static bool GetKeyUp(KeyCode k) { return keysUp.Contains(k); }
        public static bool GetButton(string b) { return buttonsHeld.Contains(b); }
        public static bool GetButtonDown(string b) { return buttonsDown.Contains(b); }
        public static bool GetButtonUp(string b) { return buttonsUp.Contains(b); }
        /// <summary>
        /// Mouse buttons always read as up here; Unity reports the real buttons.
        /// </summary>
        public static bool GetMouseButton(int b) { return false; }
        public static bool GetMouseButtonDown(int b) { return false; }
        public static bool GetMouseButtonUp(int b) { return false; }
        public static float GetAxis(string a) { return axes.TryGetValue(a, out var v) ? v : 0f; }
        /// <summary>
        /// Same value as GetAxis; Unity smooths GetAxis for keys and joysticks but not GetAxisRaw.
        /// </summary>
        public static float GetAxisRaw(string a) { return GetAxis(a); }
        /// <summary>
        /// The host must call this; Unity clears the one-frame down and up state by itself. Held
        /// keys, axes and touches are left as set.
        /// </summary>
        public static void EndFrame() { keysDown.Clear(); keysUp.Clear(); buttonsDown.Clear(); buttonsUp.Clear(); }
    }
}
