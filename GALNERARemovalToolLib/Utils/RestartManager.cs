/*
 * Finds the running programs that hold a set of files open. RegisterProcessFile stores the files.
 * GetAffectedPrograms then opens a Restart Manager session, registers the full paths, asks for the
 * list in two passes and ends the session once it is open. A failing call at any step gives an
 * empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace GALNERARemovalToolLib.Utils
{
    public class ProgramInfo
    {
        public string ProgramName { get; set; }
        public int ProcessId { get; set; }

        public override string ToString() => $"{ProgramName} (PID={ProcessId})";
    }

    /// <summary>
    /// Asks the Windows Restart Manager which programs hold the registered files open.
    /// </summary>
    public class RestartManager
    {
        private const int ERROR_MORE_DATA = 234;
        private const int CCH_RM_SESSION_KEY = 32;

        /// <summary>
        /// RegisterProcessFile replaces the whole set. Before any call the set is empty and no
        /// session is opened.
        /// </summary>
        private FileInfo[] _files = Array.Empty<FileInfo>();

        public void RegisterProcessFile(FileInfo[] files)
        {
            _files = files;
        }

        /// <summary>
        /// With no registered files no session is opened and the list is empty.
        /// </summary>
        public List<ProgramInfo> GetAffectedPrograms()
        {
            var programs = new List<ProgramInfo>();
            if (_files.Length == 0)
                return programs;

            // The key buffer holds the key plus its terminating null. A nonzero result means no
            // session exists, so there is nothing to end.
            if (RmStartSession(out uint handle, 0, new StringBuilder(CCH_RM_SESSION_KEY + 1)) != 0)
                return programs;

            try
            {
                string[] paths = _files.Select(file => file.FullName).ToArray();
                if (RmRegisterResources(handle, (uint)paths.Length, paths, 0, null, 0, null) != 0)
                    return programs;

                uint count = 0;
                uint rebootReasons = 0;
                // Given no array and a count of zero, RmGetList answers ERROR_MORE_DATA with the
                // needed count when some program holds a file. Any other answer, including success
                // with none, returns the empty list.
                if (RmGetList(handle, out uint needed, ref count, null, ref rebootReasons) != ERROR_MORE_DATA)
                    return programs;

                var infos = new RM_PROCESS_INFO[needed];
                // The second pass offers exactly that many entries. If more programs appear in
                // between, the call fails and the list stays empty. On success, count says how
                // many entries were filled.
                count = needed;
                if (RmGetList(handle, out needed, ref count, infos, ref rebootReasons) != 0)
                    return programs;

                for (int i = 0; i < count; i++)
                {
                    programs.Add(new ProgramInfo
                    {
                        ProgramName = infos[i].strAppName,
                        ProcessId = infos[i].Process.dwProcessId
                    });
                }
            }
            finally
            {
                RmEndSession(handle);
            }

            return programs;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RM_UNIQUE_PROCESS
        {
            public int dwProcessId;
            public System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
        }

        /// <summary>
        /// The fields and fixed buffer sizes must match the native structure, or the entries
        /// RmGetList fills are read at the wrong offsets.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct RM_PROCESS_INFO
        {
            public RM_UNIQUE_PROCESS Process;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string strAppName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string strServiceShortName;
            public int ApplicationType;
            public uint AppStatus;
            public uint TSSessionId;
            [MarshalAs(UnmanagedType.Bool)]
            public bool bRestartable;
        }

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        private static extern int RmStartSession(out uint pSessionHandle, int dwSessionFlags, StringBuilder strSessionKey);

        [DllImport("rstrtmgr.dll")]
        private static extern int RmEndSession(uint pSessionHandle);

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        private static extern int RmRegisterResources(uint pSessionHandle, uint nFiles, string[] rgsFilenames,
            uint nApplications, RM_UNIQUE_PROCESS[] rgApplications, uint nServices, string[] rgsServiceNames);

        [DllImport("rstrtmgr.dll")]
        private static extern int RmGetList(uint dwSessionHandle, out uint pnProcInfoNeeded, ref uint pnProcInfo,
            [In, Out] RM_PROCESS_INFO[] rgAffectedApps, ref uint lpdwRebootReasons);
    }
}
