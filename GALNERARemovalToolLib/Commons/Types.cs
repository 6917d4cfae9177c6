namespace GALNERARemovalToolLib.Commons
{
    /// <summary>
    /// Exit codes of pnputil that RemoveDriverException tells apart.
    /// </summary>
    public enum PnPErrorCode
    {
        ERROR_SUCCESS = 0,
        ERROR_SUCCESS_REBOOT_REQUIRED = 3010
    }

    public enum ProcessStatus
    {
        Running,
        Pausing,
        Paused,
        Cancelled,
        Completed
    }
}
