/*
 * Builds Microsoft.Extensions.Logging loggers that write to the console, the debug output and a
 * file, and supplies the shared log folder. Each RegistLogger call creates a new factory with its
 * own providers, so callers such as DevLogWriter cache the result per name.
 */
using System;
using System.IO;
using Microsoft.Extensions.Logging;
using LoggerManager.Extensions;

namespace LoggerManager
{
    /// <summary>
    /// Project 이름을 지정해서 로거를 생성하고
    /// 콘솔, 로그 파일에 출력할 수 있게 창성된 Logger를 반환 
    /// 카테고리 이름은 프로젝트 이름으로 수정한다.
    /// 실제 로그 파일 출력은 CustomFileLogger에서 수행
    /// </summary>
    public static class LoggerHandler
    {
        private static string _productName = "galneRa Removal Tool";

        /// <summary>
        /// Logger 생성
        /// </summary>
        public static ILogger RegistLogger(string callerProjectName, LogLevel minLevel = LogLevel.Debug)
        {            
            var logger = LoggerFactory.Create(builder =>
            {
                // SetMinimumLevel filters before any provider sees an entry, so lines below
                // minLevel are dropped everywhere.
                builder.AddConsole()
                .AddCustomDebug(callerProjectName)
                .AddCustomFile(BuildLogDir(), callerProjectName)
                .SetMinimumLevel(minLevel);

            }).CreateLogger(callerProjectName);

            return logger;
        }

        /// <summary>
        /// Resolves to a logs folder under two fixed folders in the user's local application data;
        /// UserLogWriter writes there too.
        /// </summary>
        public static string BuildLogDir()
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Elmetec",
                _productName,
                "logs");
        }

        private static void Example()
        {
            // With the Debug minimum, the LogTrace line below is dropped.
            ILogger mainWindowLogger = RegistLogger("MyApplication.MainWindow");
            mainWindowLogger.LogTrace("This is a trace message.");
            mainWindowLogger.LogDebug("Debugging a variable: {Value}", 123);
            mainWindowLogger.LogInformation("Application started successfully.");
            mainWindowLogger.LogWarning("Potential issue: Disk space low.");
            mainWindowLogger.LogError(new InvalidOperationException("Something went wrong!"), "An error occurred during processing.");
            mainWindowLogger.LogCritical("Critical error: System shutting down.");
        }
    }
}
