/*
 * Checks whether the process holds the Administrators role, and can start a second copy of this
 * executable through the elevation prompt. RelaunchAsAdmin does not end the current process.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Security.Principal;
using LoggerManager;

namespace GALNERARemovalToolLib.Utils
{
    public static class PermissionUtils
    {
        public static bool IsRunningAsAdministrator()
        {
            using var identity = WindowsIdentity.GetCurrent();
            return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Starts this executable again through the elevation prompt; a declined prompt is only
        /// logged.
        /// </summary>
        public static void RelaunchAsAdmin()
        {
            try
            {
                // UseShellExecute with the runas verb makes the shell show the elevation prompt. A
                // declined prompt raises Win32Exception.
                Process.Start(new ProcessStartInfo(Environment.ProcessPath!)
                {
                    UseShellExecute = true,
                    Verb = "runas"
                });
            }
            catch (Win32Exception e)
            {
                LogWriter.Instance.Error($"Failed to restart as administrator: {e.Message}");
            }
        }
    }
}
