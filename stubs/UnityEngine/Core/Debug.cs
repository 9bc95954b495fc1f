// Stand-in for the engine's Debug: console messages go to Host.Log; gizmo lines draw nothing.
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild => Host.IsDebugBuild;

        static string Text(object message) => message?.ToString() ?? "Null";
        public static void Log(object message) => Host.Log(Text(message));
        public static void Log(object message, Object context) => Host.Log(Text(message));
        public static void LogWarning(object message) => Host.Log("Warning: " + Text(message));
        public static void LogWarning(object message, Object context) => Host.Log("Warning: " + Text(message));
        public static void LogError(object message) => Host.Log("Error: " + Text(message));
        public static void LogError(object message, Object context) => Host.Log("Error: " + Text(message));
        public static void LogException(Exception exception) => LogException(exception, null);
        public static void LogException(Exception exception, Object context)
        {
            // Keeps only the first four stack-trace lines, where Unity logs the whole trace.
            var stack = (exception.StackTrace ?? "").Split('\n').Take(4).Select(l => l.TrimEnd());
            Host.Log("Exception: " + exception.GetType().Name + ": " + exception.Message + (context is null ? "" : " [in " + context.name + "]")
                + "\n" + string.Join("\n", stack));
        }

        /// <summary>
        /// Empty bodies, so no line is ever drawn, unlike Unity's Scene-view debug lines.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
    }
}
