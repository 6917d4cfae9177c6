using System.Collections.Generic;
using System.Xml.Serialization;

namespace GALNERARemovalToolLib.Models
{
    /// <summary>
    /// A named group of items, shown as one branch of the selection tree. Its children keep no
    /// Parent, so the tree enables each of them on its own.
    /// </summary>
    public class GroupActionItem : ActionItem, IActionGroup
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// Text of the placeholder shown when nothing of this group is found.
        /// </summary>
        [XmlAttribute("emptyDataMsg")]
        public string EmptyDataMsg { get; set; }

        [XmlElement("Shortcut", typeof(ShortcutItem))]
        [XmlElement("Service", typeof(ServiceItem))]
        [XmlElement("Folder", typeof(FolderItem))]
        [XmlElement("File", typeof(FileItem))]
        [XmlElement("Registry", typeof(RegistryItem))]
        [XmlElement("Driver", typeof(DriverItem))]
        [XmlElement("Application", typeof(ApplicationItem))]
        [XmlElement("Group", typeof(GroupActionItem))]
        [XmlElement("FolderPattern", typeof(FolderPatternItem))]
        public List<ActionItem> Children { get; set; } = new List<ActionItem>();

        public override string ToString() => Name ?? "";

        public override string Identifier => "GroupName";

        public IEnumerable<ActionItem> GetSubItems()
        {
            return Children;
        }

        /// <summary>
        /// Runs the children in document order; the first one that throws stops the rest.
        /// </summary>
        public override void Execute()
        {
            foreach (var item in Children)
            {
                item.Execute();
            }
        }

        public override string ReportMessage()
        {
            return string.Empty;
        }
    }
}
