/*
 * Writes user-facing lines to one file per namespace through CustomFileLogger.CustomLog and can
 * open that file through the shell. Infomation and Warning tag the message, changing the caller's
 * LogEntry, and then Log writes it; LogWriter supplies the namespace on each call.
 */
using LoggerManager.Loggers;
using LoggerManager.Models;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace LoggerManager
{
    public class UserLogWriter
    {
        private Dictionary<string, CustomFileLogger?> _loggers 
            = new Dictionary<string, CustomFileLogger?>();

        public string LogNamespace { get; set; } = null!;

        public void OpenLog(string strNamespace)
        {
            var logger = GetLoger(strNamespace);
            // GetLoger can register a namespace before any write; until a line is written the file
            // does not exist and nothing opens.
            if(!File.Exists(logger.FilePath))
            {
                return;
            }

            // UseShellExecute opens the file with the program associated with .log.
            Process.Start(new ProcessStartInfo(logger.FilePath) { UseShellExecute = true });
        }

        public void Log(string strNamespace, LogEntry logEntry)
        {
            if(string.IsNullOrEmpty(strNamespace))
            {
                return;
            }
            var logger = GetLoger(strNamespace);
            logger
                .CustomLog(logEntry.Message);
        }

        public void Infomation(string strNamespace, LogEntry logEntry)
        {
            // Title and NoHeader lines get no level prefix. A null message becomes just "[INFO] ".
            if(logEntry.Format == Commons.LogFormat.Title || logEntry.Format == Commons.LogFormat.NoHeader)
            {
                Log(strNamespace, logEntry);
                return;
            }

            logEntry.Message = $"[INFO] {logEntry.Message}";
            Log(strNamespace, logEntry);
        }

        public void Warning(string strNamespace, LogEntry logEntry)
        {
            // Unlike Infomation, the tag is added whatever the format.
            logEntry.Message = $"[WARNING] {logEntry.Message}";
            Log(strNamespace, logEntry);
        }

        private CustomFileLogger GetLoger(string strNamespace)
        {
            if (_loggers.ContainsKey(strNamespace))
            {
                return _loggers[strNamespace]!;
            }

            // Example: namespace Run gives Run_yyyy-MM-dd_HHmmss.log in BuildLogDir, stamped at
            // first use rather than at process start as dev files are.
            var filePath = Path.Combine(LoggerHandler.BuildLogDir(),  $"{strNamespace}_{DateTime.Now.ToString("yyyy-MM-dd_HHmmss")}.log");
            var logger = new CustomFileLogger(filePath);
            _loggers.Add(strNamespace, logger);

            return logger;
        }
    }
}
