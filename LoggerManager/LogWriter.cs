/*
 * Single entry point for application logging: each level method packs the message and compile-time
 * caller details into a LogEntry, finds the calling assembly and source file name, and dispatches
 * to the dev, screen and user writers. Information and Warning route by channel, while Debug,
 * Error and Critical go to the dev writer alone. LogNamespace is shared state that names the user
 * log file, and it must be set before user-file output or OpenUserLog can work.
 */
using LoggerManager.Commons;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace LoggerManager
{
    /// <summary>
    /// - 싱글톤 패턴 적용, 로그 작성에 단일화 패턴 보장
    /// - 일반적인 로그는 디버깅을 위해 Dev 출력하고 화면에도 출력하고 사용자로그파일에 출력하여, 문제 발생시 조사 가능하게 끔 수행
    /// - 화면에서 실시간 확인할 수 있는 로컬만 로그를 UI 객체에 바인딩하여 확인할 수 있다.
    /// - info, warn 
    /// </summary>
    public class LogWriter
    {
        
        /// <summary>
        /// Lazy defers construction to the first Instance read and, in its default mode, builds it
        /// only once even when threads race.
        /// </summary>
        private static readonly Lazy<LogWriter> _instance
            = new Lazy<LogWriter>(() => new LogWriter());

        public static LogWriter Instance => _instance.Value;

        /// <summary>
        /// The three writers live as long as the singleton, so their per-name logger caches persist
        /// for the whole process.
        /// </summary>
        private readonly UserLogWriter _userLogWriter = new UserLogWriter();
        private readonly DevLogWriter _devLogWriter = new DevLogWriter();
        private readonly ScreenLogWriter _screenLogWriter = new ScreenLogWriter();

        public ScreenLogWriter ScreenLogWriter => _screenLogWriter;
        
        /// <summary>
        /// Passed to the user writer on every call; while it is null or empty, user-file writes are
        /// skipped, and OpenUserLog with null makes the dictionary lookup throw.
        /// </summary>
        public string LogNamespace { get; set; }

        private LogWriter() { }

        public void OpenUserLog()
        {
            _userLogWriter.OpenLog(LogNamespace);
        }

        public void BreakLine()
        {
            // The entry goes only to screen subscribers, with a null Message and LineNumber 0.
            var logEntry = new Models.LogEntry();
            _screenLogWriter.Log(logEntry);         
        }

        /// <summary>
        /// The Caller attributes fill memberName, filePath and lineNumber at compile time, so
        /// callers pass only message, channel and format.
        /// </summary>
        public void Information(string? message = null
            ,LogChannels chanel = LogChannels.DevLogFile
            ,LogFormat format = LogFormat.Normal
            ,[CallerMemberName] string memberName = ""
            ,[CallerFilePath] string filePath = ""
            ,[CallerLineNumber] int lineNumber = 0)
        {
            var logEntry = new Models.LogEntry
            {
                Message = message,
                Level = LogLevel.Info,
                MemberName = memberName,
                FilePath = filePath,
                LineNumber = lineNumber,
                Format = format
            };

            // GetCallingAssembly yields the assembly whose code called this method, so each
            // project gets its own dev logger and log file named after it.
            var strAssembleName = Assembly.GetCallingAssembly().GetName().Name;
            // Example: a filePath ending in MainWindow.xaml.cs gives MainWindow.xaml, because only
            // the last extension is removed.
            var strClassName = Path.GetFileNameWithoutExtension(logEntry.FilePath);

            // Screen goes to all three writers, UserLogFile (and its alias File) to dev and user,
            // and DevLogFile, Console, Debug, None or any other value to dev only.
            switch (chanel)
            {
                case LogChannels.Screen:
                    _devLogWriter.Information(logEntry, strAssembleName, strClassName);
                    // The screen event fires before the user writer tags Message with [INFO], so
                    // handlers running during the event see the untagged text; the same object
                    // changes afterwards.
                    _screenLogWriter.Log(logEntry);
                    _userLogWriter.Infomation(LogNamespace, logEntry);
                    break;
                case LogChannels.UserLogFile:
                    _devLogWriter.Information(logEntry, strAssembleName, strClassName);
                    _userLogWriter.Infomation(LogNamespace, logEntry);
                    break;
                case LogChannels.DevLogFile:
                    _devLogWriter.Information(logEntry, strAssembleName, strClassName);
                    break;
                default:
                    _devLogWriter.Information(logEntry, strAssembleName, strClassName);
                    break;
            }
        }

        public void Debug(string? message = null
            ,LogChannels chanel = LogChannels.DevLogFile
            ,LogFormat format = LogFormat.Normal
            ,[CallerMemberName] string memberName = ""
            ,[CallerFilePath] string filePath = ""
            ,[CallerLineNumber] int lineNumber = 0)
        {
            var logEntry = new Models.LogEntry
            {
                Message = message,
                Level = LogLevel.Debug,
                MemberName = memberName,
                FilePath = filePath,
                LineNumber = lineNumber,
                Format = format
            };

            var strAssembleName = Assembly.GetCallingAssembly().GetName().Name;
            var strClassName = Path.GetFileNameWithoutExtension(logEntry.FilePath);

            // Channel and format are ignored here; debug lines reach only the dev logger.
            _devLogWriter.Debug(logEntry, strAssembleName, strClassName);
        }

        public void Warning(string? message = null
            ,LogChannels chanel = LogChannels.DevLogFile
            ,LogFormat format = LogFormat.Normal
            ,[CallerMemberName] string memberName = ""
            ,[CallerFilePath] string filePath = ""
            ,[CallerLineNumber] int lineNumber = 0)
        {
            var logEntry = new Models.LogEntry
            {
                Message = message,
                Level = LogLevel.Warning,
                MemberName = memberName,
                FilePath = filePath,
                LineNumber = lineNumber,
                Format = format
            };

            var strAssembleName = Assembly.GetCallingAssembly().GetName().Name;
            var strClassName = Path.GetFileNameWithoutExtension(logEntry.FilePath);

            // Same routing as Information; the user writer adds its [WARNING] tag for every
            // format, after the screen event.
            switch (chanel)
            {
                case LogChannels.Screen:
                    _devLogWriter.Warning(logEntry, strAssembleName, strClassName);
                    _screenLogWriter.Log(logEntry);
                    _userLogWriter.Warning(LogNamespace, logEntry);
                    break;
                case LogChannels.UserLogFile:
                    _devLogWriter.Warning(logEntry, strAssembleName, strClassName);
                    _userLogWriter.Warning(LogNamespace, logEntry);
                    break;
                case LogChannels.DevLogFile:
                    _devLogWriter.Warning(logEntry, strAssembleName, strClassName);
                    break;
                default:
                    _devLogWriter.Warning(logEntry, strAssembleName, strClassName);
                    break;
            }
        }

        public void Error(string? message = null
            ,LogChannels chanel = LogChannels.DevLogFile
            ,LogFormat format = LogFormat.Normal
            ,[CallerMemberName] string memberName = ""
            ,[CallerFilePath] string filePath = ""
            ,[CallerLineNumber] int lineNumber = 0)
        {
            var logEntry = new Models.LogEntry
            {
                Message = message,
                Level = LogLevel.Error,
                MemberName = memberName,
                FilePath = filePath,
                LineNumber = lineNumber,
                Format = format
            };

            var strAssembleName = Assembly.GetCallingAssembly().GetName().Name;
            var strClassName = Path.GetFileNameWithoutExtension(logEntry.FilePath);

            // Channel and format have no effect on errors; only the dev logger receives them.
            _devLogWriter.Error(logEntry, strAssembleName, strClassName);
        }

        public void Critical(string? message = null
            ,LogChannels chanel = LogChannels.DevLogFile
            ,LogFormat format = LogFormat.Normal
            ,[CallerMemberName] string memberName = ""
            ,[CallerFilePath] string filePath = ""
            ,[CallerLineNumber] int lineNumber = 0)
        {
            var logEntry = new Models.LogEntry
            {
                Message = message,
                Level = LogLevel.Critical,
                MemberName = memberName,
                FilePath = filePath,
                LineNumber = lineNumber,
                Format = format
            };

            var strAssembleName = Assembly.GetCallingAssembly().GetName().Name;
            var strClassName = Path.GetFileNameWithoutExtension(logEntry.FilePath);

            // Like Error, critical lines go only to the dev logger.
            _devLogWriter.Critical(logEntry, strAssembleName, strClassName);
        }
    }
}
