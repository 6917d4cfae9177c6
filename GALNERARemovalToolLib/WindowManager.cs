using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace GALNERARemovalToolLib
{
    /// <summary>
    /// Collects top-level windows whose title exactly equals a given string, together with their
    /// owning processes.
    /// </summary>
    public class WindowManager
    {
        private readonly List<WindowInfo> _foundWindows; // 存储找到的窗口信息 / Store the found windows' information
        private readonly string _targetTitle;          // 要查找的窗口标题 / Target window title to find

        public WindowManager(string targetTitle)
        {
            _foundWindows = new List<WindowInfo>();
            _targetTitle = targetTitle;
            // The list is filled at construction, so FoundWindows is populated before any explicit
            // call.
            EnumerateWindows(); // 初始化时枚举窗口 / Enumerate windows on initialization
        }

        /// <summary>
        /// 获取已找到的窗口列表。/ Gets the list of found windows.
        /// </summary>
        public IReadOnlyList<WindowInfo> FoundWindows => _foundWindows.AsReadOnly();

        /// <summary>
        /// 枚举窗口列表。/ Enumerates the windows and stores found ones.
        /// </summary>
        public bool EnumerateWindows()
        {
            // Cleared first so repeated enumeration does not accumulate duplicates of the same
            // window.
            _foundWindows.Clear();
            return Win32Api.EnumWindows(EnumWindowsCallback, IntPtr.Zero);
        }

        /// <summary>
        /// 向指定窗口发送消息。/ Sends a message to a specific window.
        /// </summary>
        /// <param name="hWnd">目标窗口句柄。/ Handle of the target window.</param>
        /// <param name="message">消息ID（默认为WM_QUIT）。/ Message ID (default is WM_QUIT).</param>
        /// <returns>返回消息是否发送成功。/ Returns whether the message was sent successfully.</returns>
        public bool SendMessageToWindow(nint hWnd, uint message = 0x12) // 默认发送WM_QUIT消息
        {
            return Win32Api.PostMessage(hWnd, message, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        ///  Finds the parent process of the specified window handle.
        /// </summary>
        private Process? GetProcessFromHWnd(nint hWnd)
        {
            Win32Api.GetWindowThreadProcessId(hWnd, out uint processId);
            // A process that has already exited between enumeration and lookup gives null.
            try
            {
                return Process.GetProcessById((int)processId);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// 窗口枚举的回调方法。/ Callback for window enumeration.
        /// </summary>
        private bool EnumWindowsCallback(nint hWnd, nint lParam)
        {
            // Titles longer than 511 characters are truncated and so can never match the target
            // exactly.
            StringBuilder title = new StringBuilder(512);
            // Windows with an empty title or a failed read are skipped.
            if (Win32Api.GetWindowTextW(hWnd, title, 512) > 0)
            {
                string windowTitle = title.ToString();

                // 只获取与目标名称匹配的窗口 / Only include windows that match the target title
                if (windowTitle != _targetTitle)
                    return true;

                // Find the parent process of the window
                Process? process = GetProcessFromHWnd(hWnd);
                    
                // A window whose process is gone has nothing left to quit.
                if (process != null)
                    _foundWindows.Add(new WindowInfo(hWnd, windowTitle, process));
            }
            // Returning true for every window keeps EnumWindows running over all top-level
            // windows, so all matches are collected.
            return true; // 继续枚举 / Continue enumerating
        }

        /// <summary>
        /// 定义窗口的结构：句柄和标题。/ Structure to hold window handle and title.
        /// </summary>
        public readonly struct WindowInfo
        {
            public nint HWnd { get; }
            public string Title { get; }
            public Process? Process { get; }

            public WindowInfo(nint hWnd, string title, Process? process)
            {
                HWnd = hWnd;
                Title = title;
                Process = process;
            }

            /// <summary>
            /// PID -1 and "Unknown" mark a missing process.
            /// </summary>
            public override string ToString() => $"Window: [{Title}], HWND={HWnd}, Process={Process?.ProcessName ?? "Unknown"} (PID={Process?.Id ?? -1})";
        }
    }
}
