/*
 * InfoInterface joins a title and content with a space and hands them to Info, which appends one
 * timestamped line to the current day's log file.
 */
using System;
using System.IO;

namespace CommonService
{
    /// <summary>
    /// Appends timestamped lines to a daily log file under Log/ beside the program.
    /// </summary>
    public static class LogHelper
    {
        private static readonly object fileLock = new object();

        public static void InfoInterface(string title, string content)
        {
            Info(title + " " + content);
        }

        public static void Info(string msg)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Log");
            // One clock reading both names the file and stamps the line, so a line written at
            // midnight lands in the file for its own date.
            DateTime now = DateTime.Now;
            // The lock serializes appends from this process's threads.
            lock (fileLock)
            {
                Directory.CreateDirectory(dir);
                File.AppendAllText(Path.Combine(dir, now.ToString("yyyyMMdd") + ".log"),
                    now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + msg + Environment.NewLine);
            }
        }
    }
}
