/*
 * Sends entries of each level and channel through LogWriter and checks where they land. The
 * destinations are the screen lines and user log from LogCapture, the dev log files in
 * LoggerHandler.BuildLogDir, and the Trace output. The test then calls one DevLogWriter from
 * parallel threads.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LoggerManager;
using LoggerManager.Commons;
using LoggerManager.Models;
using Xunit;

namespace GALNERARemovalTool.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void J12_ChannelsDecideWhereAnEntryGoesAndTheUserLogPrefixesItsLevel()
        {
            using var log = new LogCapture();
            var debugOutput = new StringWriter();
            var listener = new TextWriterTraceListener(debugOutput);
            // A fresh marker picks out this run's lines from dev log files that may hold earlier
            // runs.
            var marker = Guid.NewGuid().ToString("N");
            var writer = LogWriter.Instance;

            Trace.Listeners.Add(listener);
            writer.Information("to screen", LogChannels.Screen);
            writer.Information("to user log", LogChannels.UserLogFile);
            writer.Information("title", LogChannels.File, LogFormat.Title);
            writer.Information("no header", LogChannels.File, LogFormat.NoHeader);
            writer.Warning("careful", LogChannels.Screen);
            writer.Warning("careful too", LogChannels.File);
            writer.Information("dev " + marker);
            writer.Information("console " + marker, LogChannels.Console);
            writer.Debug("debug " + marker, LogChannels.Screen);
            writer.Error("error " + marker, LogChannels.Screen);
            writer.Critical("critical " + marker, LogChannels.File);
            writer.BreakLine();
            Trace.Listeners.Remove(listener);

            // Only Information and Warning entries on the Screen channel reach the screen, without
            // a prefix. Debug and Error sent to Screen do not, and BreakLine adds a null line.
            Assert.Equal(new[] { "to screen", "careful", null }, log.Screen);
            // The user log takes the Screen, UserLogFile and File entries, and only the Title and
            // NoHeader formats drop the level prefix.
            Assert.Equal(new[] { "[INFO] to screen", "[INFO] to user log", "title", "no header", "[WARNING] careful", "[WARNING] careful too" },
                log.UserLog());

            // The dev log of the calling assembly, in its file and on the debug output.
            var devLog = Directory.GetFiles(LoggerHandler.BuildLogDir(), "GALNERARemovalTool.Tests_*.log")
                .SelectMany(File.ReadAllLines).Where(line => line.EndsWith(marker)).ToList();
            // Every marked entry reaches the dev log whatever its channel, with its level letter
            // as the third space-separated field: dev and console information, then debug, error
            // and critical.
            Assert.Equal(new[] { "[I]", "[I]", "[D]", "[E]", "[C]" }, devLog.Select(line => line.Split(' ')[2]));
            Assert.All(devLog, line => Assert.Contains($"[{nameof(LoggerTests)}] [{nameof(J12_ChannelsDecideWhereAnEntryGoesAndTheUserLogPrefixesItsLevel)}]", line));
            Assert.Contains("dev " + marker, debugOutput.ToString());

            // Threads that log for the first time through one writer share the logger it builds.
            var devLogWriter = new DevLogWriter();
            // Nothing is asserted here; the test passes as long as none of the eight calls throws.
            Parallel.For(0, 8, i => devLogWriter.Information(new LogEntry { Message = "parallel" }, "GALNERARemovalTool.Tests", nameof(LoggerTests)));
        }
    }
}
