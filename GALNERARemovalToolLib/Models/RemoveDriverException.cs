/*
 * Carries the name of a driver that failed to be removed and whether a restart is required. The
 * controller records this pair in its unremovable-driver list.
 */
using System;
using GALNERARemovalToolLib.Commons;

namespace GALNERARemovalToolLib.Models
{
    public class RemoveDriverException : Exception
    {
        private bool _isRequireRestart = false;
        private string _driverName = string.Empty;

        public RemoveDriverException(string driverName, string message, PnPErrorCode exitCode = PnPErrorCode.ERROR_SUCCESS)
            : base(message)
        {
            _driverName = driverName;
            // Restart is flagged only for ERROR_SUCCESS_REBOOT_REQUIRED. The inner-exception
            // constructor leaves it false.
            _isRequireRestart = (exitCode == PnPErrorCode.ERROR_SUCCESS_REBOOT_REQUIRED);
        }

        public RemoveDriverException(string driverName, string message, Exception inner)
            : base(message, inner)
        {
            _driverName = driverName;
        }

        public string DriverName() { return _driverName; }
        public bool IsRequireRestart() { return _isRequireRestart; }
    }
}
