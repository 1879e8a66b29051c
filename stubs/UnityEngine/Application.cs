// Stand-in for the Unity engine: Application. persistentDataPath is the folder the host sets,
// streamingAssetsPath the StreamingAssets folder beside the game assembly; Quit tells the host to end.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Application
    {
        static string _persistentDataPath;

        public delegate void LowMemoryCallback();
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LowMemoryCallback lowMemory;
        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        // host: the folder for saves and PlayerPrefs
        public static void SetPersistentDataPath(string path)
        {
            // Unity has no setter for this path; here the host sets it, and each change also
            // resets PlayerPrefs.
            _persistentDataPath = path;
            PlayerPrefs.Reset();
        }

        public static string persistentDataPath
        {
            set { SetPersistentDataPath(value); }
            get
            {
                if (_persistentDataPath == null) _persistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
                Directory.CreateDirectory(_persistentDataPath);
                return _persistentDataPath;
            }
        }

        public static string streamingAssetsPath { get { return Path.Combine(GameDirectory, "StreamingAssets"); } }

        static string GameDirectory
        {
            get
            {
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type t = null;
                    try { t = a.GetType("Game.Game", false); } catch (Exception) { }
                    if (t != null && !string.IsNullOrEmpty(a.Location)) return Path.GetDirectoryName(a.Location);
                }
                return AppContext.BaseDirectory;
            }
        }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// These are fixed values: never the editor, always playing and focused.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isFocused { get { return true; } }
        public static string version { get; set; } = "1.0";
        public static string identifier { get; set; } = "";
        public static int targetFrameRate { get; set; } = -1;

        public static void Quit() { Quit(0); }

        /// <summary>
        /// The exit code is ignored and the process does not end here; only the quitting event, a
        /// PlayerPrefs save and the host's quit flag happen.
        /// </summary>
        public static void Quit(int exitCode)
        {
            quitting?.Invoke();
            PlayerPrefs.Save();
            EngineLoop.RaiseQuit();
        }

        public static void OpenURL(string url) { EngineLoop.Output.WriteLine("OpenURL: " + url); }

        // host: tells the game memory is low
        public static void RaiseLowMemory() { lowMemory?.Invoke(); }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        internal static void ResetStatics()
        {
            lowMemory = null;
            logMessageReceived = null;
            quitting = null;
            targetFrameRate = -1;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20,
        PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32
    }
}
