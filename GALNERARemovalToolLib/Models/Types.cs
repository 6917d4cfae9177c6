namespace GALNERARemovalToolLib.Models
{
    /// <summary>
    /// Values of the "action" attribute in the profile XML.
    /// </summary>
    public enum ActionType
    {
        Quit,
        Remove,
        Stop
    }

    /// <summary>
    /// Values of the "matchType" attribute of a FolderPattern item.
    /// </summary>
    public enum MatchType
    {
        Contains
    }
}
