using System;
using System.IO;

namespace FenleRix.Util
{
    /// <summary>
    /// The suite's log: each call appends one timestamped line to CalreTix.log in the temp folder.
    /// Writes are serialized, and a failed write is dropped so logging never stops the caller.
    /// </summary>
    public sealed class Logger
    {
        public static Logger Instance { get; } = new Logger();

        private readonly object _lock = new object();
        private readonly string _logFile = Path.Combine(Path.GetTempPath(), "CalreTix.log");

        public void LogInfo(string message) => Write("INFO", message);
        public void LogDebug(string message) => Write("DEBUG", message);
        public void LogWarning(string message) => Write("WARN", message);
        public void LogError(string message) => Write("ERROR", message);
        public void LogException(Exception exception) => Write("ERROR", exception?.ToString() ?? "(no exception)");

        private void Write(string level, string message)
        {
            string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}{Environment.NewLine}";
            lock (_lock)
            {
                try
                {
                    File.AppendAllText(_logFile, line);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
