using System;
using System.Diagnostics;
using LoggerManager;

namespace GALNERARemovalToolLib.Utils
{
    public static class ProcessUtils
    {
        /// <summary>
        /// Runs a program without a window and waits for it. Gives its exit code, or -1 when it
        /// cannot be started.
        /// </summary>
        public static int RunCMD(string fileName, string arguments)
        {
            try
            {
                using var process = Process.Start(new ProcessStartInfo(fileName, arguments)
                {
                    CreateNoWindow = true,
                    UseShellExecute = false
                })!;
                process.WaitForExit();
                return process.ExitCode;
            }
            catch (Exception e)
            {
                LogWriter.Instance.Error($"Failed to run {fileName} {arguments}: {e.Message}");
                return -1;
            }
        }
    }
}
