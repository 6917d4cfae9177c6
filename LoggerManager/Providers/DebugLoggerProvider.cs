/*
 * Gives a logger factory one CustomDebugLogger per category name, kept in a concurrent dictionary
 * so repeat and parallel requests return the stored instance; Dispose empties the cache.
 */
using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;
using LoggerManager.Loggers;

namespace LoggerManager.Providers
{
    internal class DebugLoggerProvider : ILoggerProvider
    {
        private readonly ConcurrentDictionary<string, CustomDebugLogger> _loggers = new ConcurrentDictionary<string, CustomDebugLogger>();
        public DebugLoggerProvider()
        {
        }

        public ILogger CreateLogger(string categoryName)
        {
            return _loggers.GetOrAdd(categoryName, name => new CustomDebugLogger(name));
        }

        public void Dispose()
        {
            _loggers.Clear();
        }
    }
}
