// Stand-in for the engine's UnityEngine.Application, NetworkReachability and RuntimePlatform.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// The running application.
    /// </summary>
    public static class Application
    {
        /// <summary>Frames per second the host steps at (60 unless set).</summary>
        public static int targetFrameRate { get; set; } = 60;

        /// <summary>Always a desktop player here.</summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        public static NetworkReachability internetReachability => Engine.InternetReachability;

        /// <summary>The folder in GAME_DATA_DIR, else a folder in the temp directory; created when missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "game-data");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>Asks the host to stop.</summary>
        public static void Quit() => Engine.QuitRequested = true;

        /// <summary>Prints the address instead of opening a browser.</summary>
        public static void OpenURL(string _url) => Console.WriteLine("[url] " + _url);
    }

    /// <summary>
    /// How the device reaches the internet.
    /// </summary>
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }

    /// <summary>
    /// Platforms the game tells apart.
    /// </summary>
    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android,
    }
}
