// Stand-in for the Unity engine (UnityEngine.Debug): log messages go to standard error; drawing helpers do nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// Counts of messages logged since the last EngineLoop.Reset (for the host and tests).
        public static int ErrorCount { get; internal set; }
        public static int WarningCount { get; internal set; }

        public static bool isDebugBuild { get { return EngineLoop.IsDebugBuild; } }

        static void Write(string kind, object message, Object context)
        {
            string text = message == null ? "Null" : message.ToString();
            // Unity leaves the message text as it is and uses the context to select the object.
            // This stub appends the context's name to the text instead.
            if (!ReferenceEquals(context, null)) text += " [" + context.name + "]";
            Console.Error.WriteLine("[" + kind + "] " + text);
            Application.RaiseLog(text, kind == "Error" ? LogType.Error : kind == "Warning" ? LogType.Warning : kind == "Exception" ? LogType.Exception : LogType.Log);
        }

        public static void Log(object message) { Write("Log", message, null); }
        public static void Log(object message, Object context) { Write("Log", message, context); }
        public static void LogFormat(string format, params object[] args) { Write("Log", string.Format(format, args), null); }

        public static void LogWarning(object message) { WarningCount++; Write("Warning", message, null); }
        public static void LogWarning(object message, Object context) { WarningCount++; Write("Warning", message, context); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }

        public static void LogError(object message) { ErrorCount++; Write("Error", message, null); }
        public static void LogError(object message, Object context) { ErrorCount++; Write("Error", message, context); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

        public static void LogException(Exception exception) { ErrorCount++; Write("Exception", exception, null); }
        public static void LogException(Exception exception, Object context) { ErrorCount++; Write("Exception", exception, context); }

        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError("Assertion failed: " + message); }

        /// <summary>
        /// The Draw methods draw nothing here, while Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

        /// <summary>
        /// Unity pauses the editor here, but this stub does nothing.
        /// </summary>
        public static void Break() { }
    }
}
