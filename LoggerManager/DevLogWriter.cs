/*
 * Sends each entry to a Microsoft.Extensions.Logging logger chosen by the calling assembly's name,
 * after prefixing the message with class, member and line. Every public method follows the same
 * steps: GetLoger finds or creates the logger, GetFormat builds the text, then the matching level
 * call writes it. Loggers stay cached for the life of the instance.
 */
using LoggerManager.Models;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;

namespace LoggerManager
{
    public class DevLogWriter
    {
        /// <summary>
        /// Maps assembly name to logger and also serves as the lock object in GetLoger.
        /// </summary>
        private Dictionary<string, ILogger> _loggers = new Dictionary<string, ILogger>();

        public void Debug(LogEntry entry, string callerProjectName, string className)
        {
            var logger = GetLoger(callerProjectName);
            var format = GetFormat(className, entry.MemberName, entry.LineNumber, entry.Message);
            logger?.LogDebug(format);
        }

        public void Warning(LogEntry entry, string callerProjectName, string className)
        {
            var logger = GetLoger(callerProjectName);
            var format = GetFormat(className, entry.MemberName, entry.LineNumber, entry.Message);
            logger?.LogWarning(format);
        }
        
        public void Information(LogEntry entry, string callerProjectName, string className)
        {
            var logger = GetLoger(callerProjectName);
            var format = GetFormat(className, entry.MemberName, entry.LineNumber, entry.Message);
            logger?.LogInformation(format);
        }

        public void Error(LogEntry entry, string callerProjectName, string className)
        {
            var logger = GetLoger(callerProjectName);
            var format = GetFormat(className, entry.MemberName, entry.LineNumber, entry.Message);
            logger?.LogError(format);
        }

        public void Critical(LogEntry entry, string callerProjectName, string className)
        {
            var logger = GetLoger(callerProjectName);
            var format = GetFormat(className, entry.MemberName, entry.LineNumber, entry.Message);
            logger?.LogCritical(format);
        }

        /// <summary>
        /// The first request for a name builds a whole logger factory, so console and file
        /// providers are set up once per assembly name per process, also when threads ask at once.
        /// </summary>
        private ILogger GetLoger(string assembleName)
        {
            lock (_loggers)
            {
                if(_loggers.ContainsKey(assembleName))
                {
                    return _loggers[assembleName];
                }

                // This LogLevel is the Microsoft.Extensions.Logging one, since Commons is not
                // imported here; a Debug minimum lets every call from this class through.
                var logger = LoggerHandler.RegistLogger(assembleName, LogLevel.Debug);
                _loggers.Add(assembleName, logger);

                return logger;
            }
        }

        /// <summary>
        /// Example: MainWindow, OnLoad, 42, Started gives "[MainWindow] [OnLoad] [42] Started"; a
        /// null message leaves nothing after the last bracket.
        /// </summary>
        private string GetFormat(string className, string memberName, int line, string log) => $"[{className}] [{memberName}] [{line}] {log}";
    }
}
