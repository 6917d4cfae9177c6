/*
 * Declares the Windows calls for listing top-level windows, reading their titles and owning
 * process, posting messages to them, and mapping a driver-store INF to its published name.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace GALNERARemovalToolLib
{
    /// <summary>
    /// Windows API calls used by WindowManager and DriverItem.
    /// </summary>
    internal static class Win32Api
    {
        /// <summary>
        /// Callback for EnumWindows, called once per window; returning false stops the enumeration.
        /// </summary>
        public delegate bool EnumWindowsProc(nint hWnd, nint lParam);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, nint lParam);

        /// <summary>
        /// SetLastError lets a failed post be inspected through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool PostMessage(nint hWnd, uint msg, nint wParam, nint lParam);

        /// <summary>
        /// Gives the number of characters copied, at most nMaxCount minus one, and zero for an
        /// empty title or an error.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetWindowTextW(nint hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(nint hWnd, out uint lpdwProcessId);

        /// <summary>
        /// Gives the published INF (C:\Windows\INF\oemNN.inf) of an INF in the driver store.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetupGetInfPublishedNameW(string driverStoreLocation, StringBuilder returnBuffer,
            int returnBufferSize, out int requiredSize);
    }
}
