// Stand-in for the Unity engine (not rebuilt): Debug logging to standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }

        static void Write(string kind, object message)
        {
            Console.Out.WriteLine("[" + kind + "] " + (message == null ? "Null" : message.ToString()));
        }
    }
}
