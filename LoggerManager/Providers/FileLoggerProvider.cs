/*
 * Holds one CustomFileLogger for its path and hands it out for every category, so all categories
 * in the factory share one file.
 */
using System;
using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;
using LoggerManager.Loggers;

namespace LoggerManager.Providers
{
    internal class FileLoggerProvider : ILoggerProvider
    {
        private readonly string _filePath;
        private readonly CustomFileLogger _logger;

        public FileLoggerProvider(string filePath)
        {
            _filePath = filePath;
            _logger = new CustomFileLogger(filePath);
        }

        public ILogger CreateLogger(string categoryName)
        {
            return _logger;
        }

        /// <summary>
        /// The logger implements only ILogger, so the cast yields null and nothing is released.
        /// </summary>
        public void Dispose()
        {
            (_logger as IDisposable)?.Dispose();
        }
    }
}
