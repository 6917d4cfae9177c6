/*
 * Carries one message with its level, caller member, source path, line and format from LogWriter
 * to the three writers.
 */
using LoggerManager.Commons;

namespace LoggerManager.Models
{
    public class LogEntry
    {
        public LogLevel Level { get; set; }
        public string Message { get; set; } = null!;
        public string MemberName { get; set; } = string.Empty;
        public string FilePath { get; set; } = string.Empty;
        public int LineNumber { get; set; }
        public LogFormat Format { get; set; }

    }
}
