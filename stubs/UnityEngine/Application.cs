// Stand-in for Unity's Application, PlayerPrefs, Debug, Time, Screen, SystemInfo and Input (Unity engine): settings, in-memory prefs, console log, simulated time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum SystemLanguage { English = 10, Russian = 30, Unknown = 42 }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public const string DefaultVersion = "1.0.0";

        /// <summary>The client version the game reports (a test may change it).</summary>
        public static string version { get; set; } = DefaultVersion;
        /// <summary>Reachability the game sees (a test may change it): none during the first OfflineSeconds of simulated time.</summary>
        public static NetworkReachability internetReachability
        {
            // Reports NotReachable for the first OfflineSeconds of simulated time and otherwise
            // whatever was last set, unlike Unity, which reads the device's real network state and
            // offers no setter.
            get { return Time.unscaledTime < OfflineSeconds ? NetworkReachability.NotReachable : s_Reachability; }
            set { s_Reachability = value; }
        }
        private static NetworkReachability s_Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// Seconds of simulated time from the start during which the network is unreachable: the
        /// environment variable GAME_OFFLINE_SECONDS (0 when unset); a test may change it, a reset restores it.
        /// </summary>
        public static float OfflineSeconds = EnvironmentOfflineSeconds();

        private static float EnvironmentOfflineSeconds()
        {
            float seconds;
            return float.TryParse(Environment.GetEnvironmentVariable("GAME_OFFLINE_SECONDS"), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) ? seconds : 0f;
        }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string identifier { get; set; } = "com.example.datingmatch3";
        public static string productName { get; set; } = "DatingMatch3";
        public static string companyName { get; set; } = "StandIn";
        public static string unityVersion { get { return "2018.4.0f1"; } }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// Always false here, unlike Unity, which gives true when running inside the editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        /// <summary>
        /// Always true here, unlike Unity, which gives false in edit mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static bool isFocused { get { return true; } }
        /// <summary>
        /// A folder under the system temp path here, unlike Unity, which returns a per-platform
        /// application data folder.
        /// </summary>
        public static string persistentDataPath { get { return Path.Combine(Path.GetTempPath(), "standin-persistent"); } }
        public static string temporaryCachePath { get { return Path.Combine(Path.GetTempPath(), "standin-cache"); } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        /// <summary>The last URL passed to OpenURL.</summary>
        public static string LastOpenedUrl;

        /// <summary>
        /// Only records the URL and prints it here; Unity hands it to the operating system to open.
        /// </summary>
        public static void OpenURL(string url)
        {
            LastOpenedUrl = url;
            Console.WriteLine("OpenURL " + url);
        }

        /// <summary>Asks the player to end: sets Engine.QuitRequested.</summary>
        public static void Quit() { Engine.QuitRequested = true; }
        /// <summary>
        /// The exit code is ignored here, unlike Unity, which passes it to the ending process; like
        /// the overload above, this only sets a flag and does not end the player.
        /// </summary>
        public static void Quit(int exitCode) { Quit(); }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            var h = logMessageReceived;
            if (h != null) h(condition, stackTrace, type);
        }

        internal static void ResetSettings()
        {
            version = DefaultVersion;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            OfflineSeconds = EnvironmentOfflineSeconds();
            platform = RuntimePlatform.Android;
            targetFrameRate = -1;
            runInBackground = false;
            LastOpenedUrl = null;
        }
    }

    /// <summary>In-memory key/value store; kept across Engine.Reset (cleared by DeleteAll).</summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this dictionary for the life of the process, unlike Unity, which
        /// keeps prefs on disk between runs.
        /// </summary>
        private static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        public static void SetInt(string key, int value) { s_Values[key] = value; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { object v; return s_Values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
        public static void SetFloat(string key, float value) { s_Values[key] = value; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { object v; return s_Values.TryGetValue(key, out v) && v is float f ? f : defaultValue; }
        public static void SetString(string key, string value) { s_Values[key] = value ?? string.Empty; }
        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue) { object v; return s_Values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return s_Values.ContainsKey(key); }
        public static void DeleteKey(string key) { s_Values.Remove(key); }
        public static void DeleteAll() { s_Values.Clear(); }
        /// <summary>
        /// Does nothing here; Unity writes the prefs to disk.
        /// </summary>
        public static void Save() { }
    }

    /// <summary>Writes to the console; every line is also kept in Debug.Lines.</summary>
    public static class Debug
    {
        /// <summary>Everything logged, in order ("[Error] ..." for errors, "[Warning] ..." for warnings).</summary>
        public static readonly List<string> Lines = new List<string>();
        /// <summary>False keeps the lines off the console.</summary>
        public static bool Echo = true;
        /// <summary>
        /// Always true here, unlike Unity, where it depends on whether the build is a development
        /// build.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        private static void Write(LogType type, string text)
        {
            string line = type == LogType.Log ? text : "[" + (type == LogType.Exception ? "Exception" : type.ToString()) + "] " + text;
            lock (Lines) Lines.Add(line);
            if (Echo)
            {
                if (type == LogType.Log) Console.WriteLine(line);
                else Console.Error.WriteLine(line);
            }
            // The stack trace handed to logMessageReceived is always empty here, whereas Unity
            // passes one according to its stack trace settings.
            Application.RaiseLog(text, string.Empty, type);
        }

        private static string Str(object message) { return message == null ? "Null" : Convert.ToString(message, CultureInfo.InvariantCulture); }

        public static void Log(object message) { Write(LogType.Log, Str(message)); }
        public static void Log(object message, Object context) { Write(LogType.Log, Str(message)); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogFormat(Object context, string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, Str(message)); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, Str(message)); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, Str(message)); }
        public static void LogError(object message, Object context) { Write(LogType.Error, Str(message)); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { LogException(exception, null); }
        public static void LogException(Exception exception, Object context)
        {
            lock (Engine.Exceptions) Engine.Exceptions.Add(exception);
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + Environment.NewLine + exception.StackTrace);
        }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, Str(message)); }
        /// <summary>
        /// The DrawLine overloads and Break do nothing here; Unity draws the lines in the Scene
        /// view and pauses the editor.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void Break() { }
    }

    /// <summary>Simulated time: each Engine frame adds Engine.FrameStep (scaled by timeScale for time/deltaTime).</summary>
    public static class Time
    {
        private static float s_TimeScale = 1f;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Equals the simulated unscaled time here, unlike Unity, which measures real elapsed time.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeSinceLevelLoad { get { return time; } }
        /// <summary>
        /// A fixed Engine.FrameStep per frame here rather than the measured frame time Unity gives,
        /// and smoothDeltaTime below skips Unity's smoothing.
        /// </summary>
        public static float deltaTime { get { return Engine.FrameStep * s_TimeScale; } }
        public static float unscaledDeltaTime { get { return Engine.FrameStep; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Tracks time directly here, unlike Unity, which advances fixedTime in fixedDeltaTime
        /// steps.
        /// </summary>
        public static float fixedTime { get { return time; } }
        public static int frameCount { get { return Engine.FrameCount; } }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = Math.Max(0f, value); } }

        internal static void Advance()
        {
            time += Engine.FrameStep * s_TimeScale;
            unscaledTime += Engine.FrameStep;
        }

        internal static void Reset()
        {
            time = 0f;
            unscaledTime = 0f;
            s_TimeScale = 1f;
        }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    /// <summary>A portrait phone screen (settable).</summary>
    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 420f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; }
        /// <summary>
        /// Always the whole screen here, and currentResolution below always reports 60 Hz; Unity
        /// reports the device's real safe area and display rate.
        /// </summary>
        public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

    public static class SystemInfo
    {
        public static string deviceModel { get; set; } = "StandIn Phone";
        public static string deviceName { get; set; } = "standin";
        public static string deviceUniqueIdentifier { get; set; } = "standin-device-0001";
        public static string operatingSystem { get; set; } = "Android OS 9 / API-28 (stand-in)";
        public static int systemMemorySize { get; set; } = 4096;
        public static int graphicsMemorySize { get; set; } = 1024;
        public static string graphicsDeviceName { get; set; } = "StandIn GPU";
        public static int processorCount { get; set; } = 8;
        public static string processorType { get; set; } = "StandIn CPU";
        public static DeviceType deviceType { get; set; } = DeviceType.Handheld;
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    /// <summary>Mouse/touch state the player sets; button down/up flags last one frame.</summary>
    public static class Input
    {
        private static readonly bool[] s_Held = new bool[3];
        private static readonly bool[] s_Down = new bool[3];
        private static readonly bool[] s_Up = new bool[3];
        private static readonly List<Touch> s_Touches = new List<Touch>();

        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchSupported { get { return true; } }
        public static int touchCount { get { return s_Touches.Count; } }
        public static Touch[] touches { get { return s_Touches.ToArray(); } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }

        public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && s_Held[button]; }
        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && s_Down[button]; }
        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && s_Up[button]; }

        /// <summary>Presses the mouse button at a screen position (GetMouseButtonDown is true for the next frame).</summary>
        public static void PressMouse(int button, Vector3 position)
        {
            mousePosition = position;
            s_Held[button] = true;
            s_Down[button] = true;
            s_Touches.Clear();
            s_Touches.Add(new Touch { fingerId = 0, position = position, phase = TouchPhase.Began, tapCount = 1 });
        }

        /// <summary>Releases the mouse button at a screen position (GetMouseButtonUp is true for the next frame).</summary>
        public static void ReleaseMouse(int button, Vector3 position)
        {
            mousePosition = position;
            s_Held[button] = false;
            s_Up[button] = true;
            s_Touches.Clear();
            s_Touches.Add(new Touch { fingerId = 0, position = position, phase = TouchPhase.Ended, tapCount = 1 });
        }

        internal static void EndFrame()
        {
            for (int i = 0; i < 3; i++) { s_Down[i] = false; s_Up[i] = false; }
            for (int i = s_Touches.Count - 1; i >= 0; i--)
            {
                var t = s_Touches[i];
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) s_Touches.RemoveAt(i);
                else { t.phase = TouchPhase.Stationary; s_Touches[i] = t; }
            }
        }

        internal static void Reset()
        {
            for (int i = 0; i < 3; i++) { s_Held[i] = false; s_Down[i] = false; s_Up[i] = false; }
            s_Touches.Clear();
            mousePosition = Vector3.zero;
        }

        /// <summary>
        /// Keys, buttons and axes always read as released or zero here; Unity reads real input.
        /// </summary>
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Mouse0 = 323, Mouse1 = 324 }
}
