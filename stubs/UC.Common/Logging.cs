// Part of the plain stand-in for the host's framework (UC.Common), which is not available here.
using System;
using System.Diagnostics;

namespace UC.Common.Logging
{
    /// <summary>Errors go to standard error; traces to the process's trace listeners.</summary>
    public static class Logger
    {
        public static void Trace(string message, string member = null, string file = null, int line = 0)
        {
            System.Diagnostics.Trace.WriteLine($"{member} {file}:{line} {message}");
        }

        public static void Error(string message) => Console.Error.WriteLine("error: " + message);

        public static void Exception(Exception e, string message) => Console.Error.WriteLine($"error: {message}: {e.Message}");
    }

    public enum DataDirection { Tx, Rx }

    public static class DataLogger
    {
        public static void Log(string tag, DataDirection direction, string text)
        {
            System.Diagnostics.Trace.WriteLine($"{tag} {direction} {text}");
        }
    }
}
