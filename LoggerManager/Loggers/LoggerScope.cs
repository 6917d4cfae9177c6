/*
 * Prints enter and exit lines to the console for a scope opened by CustomLoggerBase.BeginScope and
 * closed by Dispose.
 */
using System;

namespace LoggerManager.Loggers
{
    internal class LoggerScope : IDisposable
    {
        private readonly object _state;

        public LoggerScope(object state)
        {
            _state = state;
            Console.WriteLine($"Entering scope: {_state}");
        }

        public void Dispose()
        {
            Console.WriteLine($"Exiting scope: {_state}");
        }
    }
}
