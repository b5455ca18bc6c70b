// Stand-in for Unity's Debug, Application and Screen: logs go to the console and raise
// Application.logMessageReceived; the host sets the platform, the editor flag and the screen size.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static Debug() => Frames.OnReset += () => isDebugBuild = true;

        public static bool isDebugBuild { get; set; } = true;

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        /// <summary>
        /// The context object is dropped; Unity keeps it so the console entry can highlight that
        /// object.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message, Object context) => LogError(message);

        private static void Write(LogType type, object message)
        {
            string text = message is Exception e ? $"{e.GetType().Name}: {e.Message}" : message?.ToString() ?? "Null";
            string stack = message is Exception ex ? ex.StackTrace ?? "" : "";
            Console.WriteLine(type == LogType.Log ? text : $"[{type}] {text}");
            Application.RaiseLog(text, stack, type);
        }
    }

    public static class Application
    {
        static Application() => Frames.OnReset += () => { isEditor = false; platform = RuntimePlatform.WindowsPlayer; };

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static bool isEditor { get; set; }
        /// <summary>
        /// Fixed at true even when isEditor is set; Unity gives false in edit mode.
        /// </summary>
        public static bool isPlaying => true;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;

        internal static void RaiseLog(string condition, string stackTrace, LogType type) =>
            logMessageReceived?.Invoke(condition, stackTrace, type);
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }
}
