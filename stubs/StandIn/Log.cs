// The engine's log, as the host prints it: each line to standard output, and kept for the tests.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StandIn
{
    public static class Log
    {
        public static readonly List<string> Lines = new List<string>();

        public static bool Quiet { get; set; }

        internal static void Write(LogType type, object message)
        {
            string text = type switch
            {
                LogType.Warning => "[Warning] " + message,
                LogType.Error => "[Error] " + message,
                LogType.Exception => "[Exception] " + message,
                _ => message?.ToString() ?? "Null",
            };
            if (type == LogType.Exception) Host.Exceptions++;
            Print(text);
        }

        /// <summary>A line of the host's own output (show, script errors).</summary>
        public static void Print(string text)
        {
            Lines.Add(text);
            if (!Quiet) Console.WriteLine(text);
        }
    }
}
