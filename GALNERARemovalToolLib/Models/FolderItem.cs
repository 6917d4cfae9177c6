using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace GALNERARemovalToolLib.Models
{
    /// <summary>
    /// A folder to remove; the XML text is its path. Its files are run as items of their own
    /// before it, and the folder goes only once none is left.
    /// </summary>
    public class FolderItem : ActionItem, IActionGroup
    {
        private List<ActionItem> _subItems;

        [XmlText]
        public string Path { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// Marks the folder the product was installed in; the user may pick another one.
        /// </summary>
        [XmlAttribute("installFolder")]
        public bool IsInstallFolder { get; set; }

        public override string ToString() => string.IsNullOrEmpty(Name) ? Path ?? "" : Name;

        public override string Identifier => "FolderPath";

        /// <summary>
        /// One file item per file under the folder, built on the first call; later calls hand out
        /// the same items, so callers can find them again by reference.
        /// </summary>
        public IEnumerable<ActionItem> GetSubItems()
        {
            return _subItems ??= Directory.Exists(Path)
                ? Directory.GetFiles(Path, "*", SearchOption.AllDirectories)
                    .Select(file => (ActionItem)new FileItem
                    {
                        Path = file,
                        Action = ActionType.Remove,
                        Parent = this
                    })
                    .ToList()
                : new List<ActionItem>();
        }

        public override void Execute()
        {
            if (!Directory.Exists(Path))
                throw new DirectoryNotFoundException($"Folder not found: {Path}");

            var pendingFiles = Directory.GetFiles(Path, "*", SearchOption.AllDirectories);
            if (pendingFiles.Length > 0)
                throw new PendingFilesException($"Files are still in {Path}", pendingFiles);

            Directory.Delete(Path, true);
        }

        public override bool IsValid()
        {
            return Directory.Exists(Path);
        }

        public override string ReportMessage()
        {
            return $"Removing folder {Path}";
        }
    }
}
