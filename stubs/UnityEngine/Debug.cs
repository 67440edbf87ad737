// Stand-in for UnityEngine.Debug: the log goes to standard output (StandIn.Log); drawing does nothing.
using System;
using StandIn;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool developerConsoleVisible { get; set; }

        public static void Log(object message) => StandIn.Log.Write(LogType.Log, message);
        public static void LogWarning(object message) => StandIn.Log.Write(LogType.Warning, message);
        public static void LogError(object message) => StandIn.Log.Write(LogType.Error, message);
        /// <summary>
        /// The context object is dropped here; Unity keeps it so the console entry can point at
        /// that object.
        /// </summary>
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => StandIn.Log.Write(LogType.Exception, exception);
        public static void Break() { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public enum LogType { Error, Warning, Log, Exception }
}
