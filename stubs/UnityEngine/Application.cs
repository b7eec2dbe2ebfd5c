// Stand-in for Unity's UnityEngine.Application and UnityEngine.Debug: only the members the project calls.
using System;
using System.IO;

namespace UnityEngine {
    public static class Application {
        /// <summary>Stand-in only: true once Quit has been called.</summary>
        public static bool isQuitRequested { get; internal set; }

        /// <summary>Nothing is stopped; sets isQuitRequested, for the host to end.</summary>
        public static void Quit() {
            isQuitRequested = true;
        }

        /// <summary>The game's data folder; stand-in only: settable, so the host points it at that folder. The current directory by default.</summary>
        public static string dataPath { get; set; } = Directory.GetCurrentDirectory();
    }

    /// <summary>Writes to standard error.</summary>
    public static class Debug {
        public static void Log(object message) {
            Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message) {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message) {
            Console.Error.WriteLine("Error: " + message);
        }
    }
}
