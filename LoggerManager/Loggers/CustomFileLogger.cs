/*
 * Appends lines to one text file. Lines from the logging pipeline arrive already stamped through
 * CustomLoggerBase.Log, while CustomLog stamps raw text itself, and both end in DoLog.
 */
using Microsoft.Extensions.Logging;
using System;
using System.IO;

namespace LoggerManager.Loggers
{
    internal class CustomFileLogger : CustomLoggerBase
    {
        private readonly string _filePath;
        
        /// <summary>
        /// Static, so one lock serializes writes from every instance and file in the process.
        /// </summary>
        private static readonly object _lock = new object();

        public CustomFileLogger(string filePath)
        {
            _filePath = filePath;
            var folder = Path.GetDirectoryName(_filePath);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }

        public string FilePath => _filePath;

        public void CustomLog(string log)
        {
            var str = $"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff")} {log}";
            DoLog(str);
        }

        protected override void DoLog(string log)
        {
            lock (_lock)
            {
                // Recreates the folder if it was removed after construction; File.AppendAllText
                // opens and closes the file for each line.
                Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
                File.AppendAllText(_filePath, log + Environment.NewLine);
            }
        }
    }
}
