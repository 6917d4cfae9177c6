/*
 * Shared ILogger for the custom loggers: Log filters, formats and stamps each entry, then passes
 * the finished line to DoLog.
 */
using System;
using Microsoft.Extensions.Logging;

namespace LoggerManager.Loggers
{
    internal abstract class CustomLoggerBase : ILogger
    {
        public IDisposable? BeginScope<TState>(TState state) where TState : notnull
        {
            return new LoggerScope(state);
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            // Every level but None passes; real filtering is left to the factory's minimum level.
            return logLevel != LogLevel.None;
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
        {
            if (!IsEnabled(logLevel))
                return;

            string message = formatter(state, exception);
            string level = LevelCode(logLevel);
            // Example: Warning "Disk low" becomes the time as yyyy-MM-dd HH:mm:ss:fff followed by
            // "[W] Disk low".
            string logEntry = $"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff")} [{level}] {message}";

            // The exception text, with its stack trace, joins the same entry on new lines.
            if (exception != null)
                logEntry += Environment.NewLine + exception.ToString();

            DoLog(logEntry);
        }

        /// <summary>
        /// Without an override, every line is dropped.
        /// </summary>
        protected virtual void DoLog(string log)
        {

        }

        protected string LevelCode(LogLevel logLevel)
        {
            switch (logLevel)
            {
                case LogLevel.Trace: return "T";
                case LogLevel.Debug: return "D";
                case LogLevel.Information: return "I";
                case LogLevel.Warning: return "W";
                case LogLevel.Error: return "E";
                case LogLevel.Critical: return "C";
                default: return "U";
            }
        }
    }
}
