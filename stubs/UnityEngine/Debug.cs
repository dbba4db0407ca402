// Stand-in for the engine's UnityEngine.Debug: prints to standard output.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Logging.
    /// </summary>
    public static class Debug
    {
        public static void Log(object _message) => write("[log] ", _message);

        public static void LogWarning(object _message) => write("[log] warning: ", _message);

        public static void LogError(object _message) => write("[log] error: ", _message);

        private static void write(string _prefix, object _message) => Console.WriteLine(_prefix + _message);
    }
}
