// Stand-in for UnityEngine.Application: platform and paths on this machine, log and quit events.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew,
        Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isPlaying { get { return true; } }
        public static bool isFocused { get; internal set; } = true;
        public static string version { get; set; } = "1.0.0";
        public static string identifier { get; set; } = "com.company.product";
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static string lastOpenedUrl { get; private set; }

        static string s_PersistentDataPath;
        // UNITY_PERSISTENT_DATA_PATH, else a folder under the temp dir; created on first use.
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    string env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    s_PersistentDataPath = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistent") : env;
                }
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
            set { s_PersistentDataPath = value; }
        }

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;

        public static void Quit() { Quit(0); }
        public static void Quit(int exitCode)
        {
            Debug.Log("Application.Quit(" + exitCode + ")");
            PlayerLoop.QuitRequested = true;
        }
        public static void OpenURL(string url)
        {
            lastOpenedUrl = url;
            Debug.Log("Application.OpenURL: " + url);
        }

        static bool s_InLog;
        internal static void RaiseLog(string condition, string stack, LogType type)
        {
            if (s_InLog) return;
            s_InLog = true;
            try { logMessageReceived?.Invoke(condition, stack, type); logMessageReceivedThreaded?.Invoke(condition, stack, type); }
            catch (Exception e) { Console.Error.WriteLine("logMessageReceived handler threw: " + e); }
            finally { s_InLog = false; }
        }
        internal static void RaiseQuitting()
        {
            try { quitting?.Invoke(); } catch (Exception e) { PlayerLoop.Report(e); }
        }
        internal static void Reset()
        {
            targetFrameRate = -1;
            lastOpenedUrl = null;
            isFocused = true;
        }
    }
}
