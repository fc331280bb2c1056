// Stand-in for UnityEngine.Debug (logs to the console and to Application.logMessageReceived) and UnityException.
using System;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static bool isDebugBuild { get; set; } = true;

        internal static void Write(LogType type, object message, Object context = null, string stack = "")
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Log ? "" : "[" + type + "] ";
            if (type == LogType.Log) Console.WriteLine(prefix + text);
            else Console.Error.WriteLine(prefix + text + (type == LogType.Exception && !string.IsNullOrEmpty(stack) ? "\n" + stack : ""));
            Application.RaiseLog(text, stack, type);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, context); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { Write(LogType.Warning, string.Format(format, args), context); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message, context); }
        public static void LogException(Exception exception)
        {
            if (exception == null) { Write(LogType.Exception, "Null"); return; }
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, null, exception.StackTrace ?? "");
        }
    }
}
