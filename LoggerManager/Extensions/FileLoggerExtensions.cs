/*
 * Adds a FileLoggerProvider that writes to a per-project file in the given folder, and creates the
 * folder first if it is missing.
 */
using Microsoft.Extensions.Logging;
using LoggerManager.Providers;
using System;
using System.IO;

namespace LoggerManager.Extensions
{
    public static class FileLoggerExtensions
    {
        /// <summary>
        /// Set once per process, so every project's file carries the same start-time stamp.
        /// </summary>
        private static DateTime _startTime = DateTime.Now;

        public static ILoggingBuilder AddCustomFile(this  ILoggingBuilder builder, string logDir, string projectName)
        {
            var logPath = GetLogPath(logDir, projectName);
            builder.AddProvider(new FileLoggerProvider(logPath));

            return builder;
        }

        private static string GetLogPath(string logDir, string projectName)
        {
            if (!Directory.Exists(logDir))
            {
                Directory.CreateDirectory(logDir);
            }

            // Example: project App gives App_yyyy-MM-dd HH-mm-ss.log; the time uses hyphens
            // instead of colons, which Windows file names reject.
            return Path.Combine(logDir, $"{projectName}_{_startTime.ToString("yyyy-MM-dd HH-mm-ss")}.log");
        }
    }
}
