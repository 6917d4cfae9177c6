using System;
using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;
using LoggerManager.Loggers;

namespace LoggerManager.Providers
{
    internal class FileLoggerProvider : ILoggerProvider
    {
        private readonly string _filePath;
        private readonly CustomFileLogger _loggers;

        public FileLoggerProvider(string filePath)
        {
            _filePath = filePath;
            _loggers = new CustomFileLogger(filePath);
        }

        /// <summary>
        /// Every category gets the same logger, so all categories from this factory write to one
        /// file and the category never appears in its lines.
        /// </summary>
        public ILogger CreateLogger(string categoryName)
        {
            return _loggers;
        }

        public void Dispose()
        {
            (_loggers as IDisposable)?.Dispose();
        }
    }
}
