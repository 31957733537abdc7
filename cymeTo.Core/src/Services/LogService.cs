/*
 * Appends timestamped lines to a per-day log file in one folder. LogError, LogInfo and LogWarning
 * all go through Write, which puts a description and its detail on separate lines. All file access
 * is serialised under one lock that every instance shares.
 */
using System;
using System.IO;

namespace cymeTo.Core.Services
{
    /// <summary>
    /// Writes the program's log: one file per day (yyyy-MM-dd.log) in the given folder, one
    /// timestamped line per entry with its rank.
    /// </summary>
    public class LogService
    {
        /// <summary>
        /// Static, so two instances writing to the same folder from different threads take turns
        /// instead of colliding on the file.
        /// </summary>
        private static readonly object fileLock = new object();

        private readonly string directory;

        public LogService(string directory)
        {
            this.directory = directory;
        }

        public void LogError(string text)
        {
            Write("Error", text);
        }

        public void LogInfo(string description, string content)
        {
            Write("Info", Join(description, content));
        }

        public void LogWarning(string description, string content)
        {
            Write("Warning", Join(description, content));
        }

        private static string Join(string description, string content)
        {
            return string.IsNullOrEmpty(content) ? description : string.Format("{0}{1}{2}", description, Environment.NewLine, content);
        }

        private void Write(string rank, string text)
        {
            // Read once, before the lock, so the file name and the line's timestamp come from the
            // same instant even across midnight.
            DateTime now = DateTime.Now;
            lock (fileLock)
            {
                // Creates the folder on the first write, or again if it has been removed since;
                // when the folder already exists, it does nothing.
                Directory.CreateDirectory(directory);
                File.AppendAllText(Path.Combine(directory, now.ToString("yyyy-MM-dd") + ".log"),
                    string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", now, rank, text, Environment.NewLine));
            }
        }
    }
}
