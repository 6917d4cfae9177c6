/*
 * Adds a DebugLoggerProvider to the builder and returns the same builder, so LoggerHandler can
 * chain the next provider.
 */
using Microsoft.Extensions.Logging;
using LoggerManager.Providers;

namespace LoggerManager.Extensions
{
    public static class DebugLoggerExtensions
    {
        public static ILoggingBuilder AddCustomDebug(this ILoggingBuilder builder, string projectName)
        {
            builder.AddProvider(new DebugLoggerProvider());
            return builder;
        }
    }
}
