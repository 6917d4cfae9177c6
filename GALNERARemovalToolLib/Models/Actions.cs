/*
 * Root of a profile XML. Each child element name maps to one ActionItem subtype, so deserializing
 * yields a single typed list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GALNERARemovalToolLib.Models
{
    /// <summary>
    /// deprecated.
    /// </summary>
    [XmlRoot("Actions")]
    public class Actions
    {
        /// <summary>
        /// A new ActionItem subtype needs an element mapping here.
        /// </summary>
        [XmlElement("Shortcut", typeof(ShortcutItem))]
        [XmlElement("Service", typeof(ServiceItem))]
        [XmlElement("Folder", typeof(FolderItem))]
        [XmlElement("File", typeof(FileItem))]
        [XmlElement("Registry", typeof(RegistryItem))]
        [XmlElement("Driver", typeof(DriverItem))]
        [XmlElement("Application", typeof(ApplicationItem))]
        [XmlElement("Group", typeof(GroupActionItem))]
        [XmlElement("FolderPattern", typeof(FolderPatternItem))]
        public List<ActionItem> ActionItems { get; set; } = new List<ActionItem>();
    }
}
