namespace GALNERARemovalToolLib.Models
{
    /// <summary>
    /// A shortcut file to remove; the XML text is its path.
    /// </summary>
    public class ShortcutItem : FileItem
    {
        public override string Identifier => "ShortcutPath";

        public override string ReportMessage()
        {
            return $"Removing shortcut {Path}";
        }
    }
}
