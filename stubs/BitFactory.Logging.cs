// Stand-in for BitFactory.Logging, the logging library the plug-in writes through.
// Written from its callers here: LogStatus, LogError and LogInfo (category, message).
// Each line is kept in Lines, written to the console, and appended to a log file when one is given.
using System;
using System.Collections.Generic;
using System.IO;

namespace BitFactory.Logging
{
    /// <summary>
    /// logger that keeps its lines in memory and, optionally, in a file
    /// </summary>
    public class Logger
    {
        string _logFilePath;

        /// <summary>
        /// every line logged, in order
        /// </summary>
        public List<string> Lines { get; } = new List<string>();

        /// <param name="logFilePath">file the lines are appended to; null for none</param>
        public Logger(string logFilePath)
        {
            _logFilePath = logFilePath;
        }

        public void LogStatus(string category, string message)
        {
            Log("STATUS", category, message);
        }

        public void LogError(string category, string message)
        {
            Log("ERROR", category, message);
        }

        public void LogInfo(string category, string message)
        {
            Log("INFO", category, message);
        }

        void Log(string severity, string category, string message)
        {
            string line = DateTime.Now.ToString("s") + " " + severity + " [" + category + "] " + message;
            Lines.Add(line);
            Console.WriteLine(line);
            if (!String.IsNullOrEmpty(_logFilePath))
            {
                File.AppendAllText(_logFilePath, line + Environment.NewLine);
            }
        }
    }
}
