/*
 * Level, channel and format enums that steer LogWriter and UserLogWriter; File shares
 * UserLogFile's value, so both select the same branch.
 */
using System;

namespace LoggerManager.Commons
{
    [Flags]
    public enum LogLevel
    {
        Info,
        Debug,
        Warning,
        Error,
        Critical
    }

    [Flags]
    public enum LogChannels
    {
        Screen,
        UserLogFile,
        DevLogFile,
        Console,
        Debug,
        None,
        File = UserLogFile
    }

    [Flags]
    public enum LogFormat
    {
        Normal,
        Title,
        NoHeader
    }
}
