// Stand-in for the Unity engine's static services: Time, Input, Screen, Application, Debug,
// PlayerPrefs, SystemInfo, scenes, Resources and asset bundles. The host sets the input and
// registers scenes and resources; time is simulated by Engine.Frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float time, deltaTime, realtimeSinceStartup, timeSinceLevelLoad;
        public static float fixedDeltaTime = Engine.FrameTime;
        public static float timeScale = 1f;
        public static int frameCount;
        internal static float levelLoadTime;

        internal static void Reset()
        {
            time = deltaTime = realtimeSinceStartup = timeSinceLevelLoad = levelLoadTime = 0f;
            fixedDeltaTime = Engine.FrameTime; timeScale = 1f; frameCount = 0;
        }

        internal static void BeginFrame()
        {
            frameCount++;
            // In this stub realtimeSinceStartup grows by a fixed frame time on each simulated
            // frame, unlike Unity, where it follows the real clock; deltaTime is that same fixed
            // time scaled by timeScale.
            realtimeSinceStartup += Engine.FrameTime;
            deltaTime = Engine.FrameTime * timeScale;
            time += deltaTime;
            timeSinceLevelLoad = time - levelLoadTime;
        }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, BackQuote, KeypadEnter, UpArrow, DownArrow, RightArrow, LeftArrow,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftShift, RightShift, LeftControl, RightControl,
        Joystick1Button0, Joystick1Button1, Joystick1Button2, Joystick1Button3
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public class Gyroscope
    {
        public bool enabled;
        public float updateInterval = 0.1f;
        public Vector3 gravity = new Vector3(0f, -1f, 0f);
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), previous = new HashSet<KeyCode>();
        private static readonly List<Touch> touchList = new List<Touch>();
        public static Gyroscope gyro = new Gyroscope();
        public static DeviceOrientation deviceOrientation = DeviceOrientation.LandscapeLeft;
        public static Vector3 acceleration, mousePosition;
        public static string[] joystickNames = new string[0];

        internal static void Reset()
        {
            held.Clear(); previous.Clear(); touchList.Clear();
            gyro = new Gyroscope(); joystickNames = new string[0];
        }

        /// <summary>Host: holds or releases a key from this frame on.</summary>
        public static void SetKey(KeyCode key, bool down) { if (down) held.Add(key); else held.Remove(key); }

        /// <summary>Host: sets a touch for this frame; Began and Moved become Stationary after it, Ended
        /// and Canceled touches go away.</summary>
        public static void SetTouch(int fingerId, TouchPhase phase, Vector2 position)
        {
            int i = touchList.FindIndex(t => t.fingerId == fingerId);
            Touch touch = i >= 0 ? touchList[i] : new Touch { fingerId = fingerId, position = position };
            touch.deltaPosition = position - touch.position;
            touch.position = position;
            touch.phase = phase;
            if (i >= 0) touchList[i] = touch; else touchList.Add(touch);
        }

        internal static void EndFrame()
        {
            previous.Clear();
            previous.UnionWith(held);
            touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touchList.Count; i++)
            {
                Touch t = touchList[i];
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                touchList[i] = t;
            }
        }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return held.Contains(key) && !previous.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !held.Contains(key) && previous.Contains(key); }
        public static bool anyKey { get { return held.Count > 0; } }
        public static Touch[] touches { get { return touchList.ToArray(); } }
        public static int touchCount { get { return touchList.Count; } }
        public static Touch GetTouch(int index) { return touchList[index]; }
        public static string[] GetJoystickNames() { return joystickNames; }
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is a fixed field in this stub, unlike Unity, which reports the actual
        /// window size.
        /// </summary>
        public static int width = 1280, height = 720;
        public static float dpi = 96f;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// Always false in this stub, unlike Unity, where it is true inside the editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static int targetFrameRate = -1;
        /// <summary>
        /// A fixed string in this stub, unlike Unity, which gives the running engine's version.
        /// </summary>
        public static string unityVersion { get { return "stand-in"; } }
        public static string productName = "Game";
        public static string companyName = "Company";

        /// <summary>The folder named by PERSISTENT_DATA_PATH, else a folder under the user's home.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".stand-in", "data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit() { Engine.QuitRequested = true; }

        internal static void Log(string message, LogType type)
        {
            Console.WriteLine(message);
            // Listeners always get an empty stack trace in this stub, unlike Unity, which normally
            // passes the trace of the logging call.
            logMessageReceived?.Invoke(message, string.Empty, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Application.Log(Convert.ToString(message), LogType.Log); }
        public static void Log(object message, Object context) { Log(message); }
        /// <summary>
        /// Warnings and errors get a text prefix in this stub, while Unity keeps the message as
        /// given and marks the level only through LogType.
        /// </summary>
        public static void LogWarning(object message) { Application.Log("Warning: " + message, LogType.Warning); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Application.Log("Error: " + message, LogType.Error); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Application.Log("Exception: " + exception, LogType.Exception); }
        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which draws the ray as a line in the Scene
        /// view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
    }

    /// <summary>Kept in one file, prefs.txt, in the folder named by PLAYER_PREFS_DIR (default under the
    /// user's home), written on Save and on each change.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;

        private static string FilePath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("PLAYER_PREFS_DIR")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".stand-in", "prefs");
                Directory.CreateDirectory(dir);
                return Path.Combine(dir, "prefs.txt");
            }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] kv = line.Split('\t');
                        if (kv.Length == 2) values[Unescape(kv[0])] = Unescape(kv[1]);
                    }
                return values;
            }
        }

        private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        private static string Unescape(string s)
        {
            StringBuilder b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
                char c = s[++i];
                b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return b.ToString();
        }

        /// <summary>Host: drops the cached values so the file is read again (a fresh start).</summary>
        public static void Reload() { values = null; }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(kv => Escape(kv.Key) + "\t" + Escape(kv.Value)));
        }

        /// <summary>
        /// Each change is written to the file at once in this stub, while Unity keeps changes in
        /// memory until Save or a normal quit.
        /// </summary>
        private static void Set(string key, string value) { Values[key] = value; Save(); }
        public static void SetInt(string key, int value) { Set(key, "i" + value); }
        public static void SetFloat(string key, float value) { Set(key, "f" + value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "s" + value); }

        private static string Get(string key, char type)
        {
            return Values.TryGetValue(key, out string v) && v.Length > 0 && v[0] == type ? v.Substring(1) : null;
        }

        public static int GetInt(string key, int defaultValue = 0) { string v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v); }
        public static float GetFloat(string key, float defaultValue = 0f) { string v = Get(key, 'f'); return v == null ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, 's') ?? defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }

    public static class SystemInfo
    {
        public static bool supportsGyroscope = true;

        /// <summary>Stable per machine: derived from the machine and user names.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                using (System.Security.Cryptography.SHA1 sha = System.Security.Cryptography.SHA1.Create())
                    return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).Replace("-", "").ToLowerInvariant();
            }
        }
    }

    public class AsyncOperation
    {
        public bool allowSceneActivation = true;
        public float progress;
        public bool isDone;
        internal Action complete;
    }

    public class TextAsset : Object
    {
        public string text;
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>Host: makes an object loadable by its Resources path.</summary>
        public static void Register(string path, Object asset) { assets[path] = asset; }

        public static Object Load(string path) { return assets.TryGetValue(path, out Object o) ? o : null; }
        public static Object Load(string path, Type type) { Object o = Load(path); return o != null && type.IsInstanceOfType(o) ? o : null; }
    }

    public class AssetBundle : Object
    {
        private static readonly Dictionary<string, AssetBundle> registered = new Dictionary<string, AssetBundle>();
        public Object mainAsset;

        /// <summary>Host: registers the bundle that a file (by its name) holds.</summary>
        public static void Register(string fileName, Object mainAsset)
        {
            registered[fileName] = new AssetBundle { mainAsset = mainAsset, name = fileName };
        }

        internal static AssetBundle ForFile(string path)
        {
            return File.Exists(path) && registered.TryGetValue(Path.GetFileName(path), out AssetBundle b) ? b : null;
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which frees the bundle and, when the argument
        /// is true, the objects loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { }

    }

    /// <summary>Reads file:// URLs only, done at once; the bundle is the one the host registered for that file.</summary>
    public class WWW
    {
        private readonly string path;

        public WWW(string url)
        {
            path = url.StartsWith("file://") ? url.Substring(7) : url;
        }

        public AssetBundle assetBundle { get { return AssetBundle.ForFile(path); } }

        public void Dispose() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        private static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        private static Scene active;
        private static int pending = -1;
        private static AsyncOperation pendingAsync;

        internal static void Reset() { scenes.Clear(); active = new Scene(); pending = -1; pendingAsync = null; }

        /// <summary>Host: adds a scene at the next build index; build creates its objects.</summary>
        public static void Register(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }

        public static Scene GetActiveScene() { return active; }

        private static int IndexOf(string name)
        {
            int i = scenes.FindIndex(s => s.Key == name);
            if (i < 0) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            return i;
        }

        public static void LoadScene(string name) { LoadScene(IndexOf(name)); }
        public static void LoadScene(int buildIndex)
        {
            if (buildIndex < 0 || buildIndex >= scenes.Count) throw new ArgumentException("Scene with build index " + buildIndex + " couldn't be loaded.");
            pending = buildIndex;
        }

        public static AsyncOperation LoadSceneAsync(string name) { return LoadSceneAsync(IndexOf(name)); }
        public static AsyncOperation LoadSceneAsync(int buildIndex)
        {
            // Progress is set to 0.9 at once in this stub, and the scene loads at the end of a
            // frame once activation is allowed, unlike Unity, where loading runs in the background
            // over several frames.
            pendingAsync = new AsyncOperation { progress = 0.9f };
            int index = buildIndex;
            pendingAsync.complete = () => Load(index);
            return pendingAsync;
        }

        /// <summary>Host: loads a scene at once (the first scene of a run).</summary>
        public static void Load(int buildIndex)
        {
            Engine.UnloadScene();
            active = new Scene { name = scenes[buildIndex].Key, buildIndex = buildIndex };
            Time.levelLoadTime = Time.time;
            Time.timeSinceLevelLoad = 0f;
            Engine.BuildScene(scenes[buildIndex].Value);
        }

        internal static void EndOfFrame()
        {
            if (pendingAsync != null && pendingAsync.allowSceneActivation)
            {
                AsyncOperation op = pendingAsync;
                pendingAsync = null;
                op.complete();
                op.progress = 1f;
                op.isDone = true;
            }
            if (pending >= 0)
            {
                int index = pending;
                pending = -1;
                Load(index);
            }
        }
    }
}
