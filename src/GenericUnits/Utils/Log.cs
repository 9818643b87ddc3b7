using System;
using System.IO;

namespace GenericUnits.Utils
{
    /// <summary>
    /// Log file of the tools: GenericUnits.log in the system's temp folder
    /// </summary>
    public static class Log
    {
        private static readonly string FilePath = Path.Combine(Path.GetTempPath(), "GenericUnits.log");



        /// <summary>
        /// Appends a line with its time and its origin to the log file
        /// </summary>
        /// <param name="Text"></param>
        /// <param name="Origin"></param>
        public static void AppendLine(string Text, string Origin)
        {
            File.AppendAllText(FilePath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + Origin + "] " + Text + Environment.NewLine);
        }
    }
}
