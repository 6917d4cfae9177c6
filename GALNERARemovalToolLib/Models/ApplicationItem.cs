using LoggerManager;
using System;
using System.Diagnostics;
using System.Xml.Serialization;
using static GALNERARemovalToolLib.WindowManager;

namespace GALNERARemovalToolLib.Models
{
	/// <summary>
	/// This is a model to apply different actions to an applicaiton, normally a executable file.
	/// 
	/// The name attribute in XML is the process name of the application. For example: P:\galnera-removal-tool_delete\Quabenia\bin\x64\Debug>tasklist | findstr PsSuspend*
    /// PsSuspend.exe PsSuspend(Sysinternals)               7208 Console                    2     18,308 K
    /// PsSuspend64.exe PsSuspend(Sysinternals)              720 Console                    2     28,584 K
    /// </summary>
	public class ApplicationItem : ActionItem
    {
        private string _name;
        private string _reportMessage = string.Empty;

        /// <summary>
        /// names of the application to target. This property is specified by profile XML file.
        /// </summary>
        [XmlText]
        public string Name { get => _name; set => _name = value; }

        public override string ToString() => Name ?? "";

        public override string Identifier => "ApplicationName";

        public override void Execute()
        {
            if (Action == ActionType.Quit) // end task application
            {
                // Windows owned by the named process are asked to quit first; a forced kill is
                // used only when that fails.
                WindowManager wndManager = new WindowManager(Name);

                if (wndManager.FoundWindows.Count > 0)
                {
                    foreach (WindowInfo windowInfo in wndManager.FoundWindows)
                    {
                        wndManager.SendMessageToWindow(windowInfo.HWnd, 0x0012); /// WM_QUIT: 0x0012
                        // Waits up to 15 seconds per window before killing the process.
                        if (windowInfo.Process.WaitForExit(15000))
						{
                            LoggerManager.LogWriter.Instance.Information($"Graceful stop '{windowInfo.Title}' success");
                            _reportMessage = $"Terminating {Name} process";
                        }
						else
						{
                            LoggerManager.LogWriter.Instance.Warning($"Graceful stop '{windowInfo.Title}' failed");
                            LoggerManager.LogWriter.Instance.Information($"Force ending process '{windowInfo.Process.ProcessName}'");
                            windowInfo.Process.Kill();
                            windowInfo.Process.WaitForExit(15000);
                            _reportMessage = $"Terminating {Name} process";
                        }
                    }
            }
				else
				{
                    // With no windows found, every process with an exact name match is killed at
                    // once, with no graceful step.
                    foreach (Process proc in Process.GetProcesses())
                    {
                        if (proc.ProcessName == Name)
						{
                            proc.Kill();
                            proc.WaitForExit(15000);
                            _reportMessage = $"Terminating {Name} process";
                        }
                        proc.Dispose();
                    }
                }
            }
            else
            {
                // Only Quit is handled; any other action throws, and RunActions then logs it and
                // queues it as pending.
                throw new NotImplementedException($"Handler not implemented for action type: {Action.ToString()}");
            }
        }


        public override bool IsValid()
        {
            return true;
        }

        public override string ReportMessage()
        {
            if (Action == ActionType.Quit)
                return _reportMessage;

            return string.Empty;
        }
    }
}
