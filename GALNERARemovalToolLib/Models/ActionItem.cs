using LoggerManager.Commons;
using System;
using System.Xml;
using System.Xml.Serialization;

namespace GALNERARemovalToolLib.Models
{
    /// <summary>
    /// common abstraction class for different actions
    /// </summary>
    [XmlInclude(typeof(ShortcutItem))]
    [XmlInclude(typeof(ServiceItem))]
    [XmlInclude(typeof(FolderItem))]
    [XmlInclude(typeof(FileItem))]
    [XmlInclude(typeof(RegistryItem))]
    [XmlInclude(typeof(DriverItem))]
    [XmlInclude(typeof(ApplicationItem))]
    [XmlInclude(typeof(GroupActionItem))]
    [XmlInclude(typeof(FolderPatternItem))]
    public abstract class ActionItem
    {
        /// <summary>
        /// Stored flag, used only when the item has no parent.
        /// </summary>
        private bool _isEnabled = true;

        /// <summary>
        /// ToString() is forced overriden for displaying in UI.
        /// </summary>
        public abstract override string ToString();
        /// <summary>
        /// Identifier is the props field to diplay against ToString in UI.
        /// </summary>
        public abstract string Identifier { get; }
        /// <summary>
        /// execute the current task
        /// </summary>
        public abstract void Execute();

        /// <summary>
        /// check if the task is valid. needs override.
        /// </summary>
        /// <returns></returns>
        public virtual bool IsValid()
        {
            return true;
        }

        public abstract string ReportMessage();

        #region Attributes

        /// <summary>
        /// Action to do with this item
        /// </summary>
        [XmlAttribute("action")] 
        public ActionType Action { get; set; }
        /// <summary>
        /// Whether this item is visible in the UI
        /// </summary>
        [XmlAttribute("visible")] 
        public bool IsVisibled { get; set; } = true;
        /// <summary>
        /// Action description
        /// </summary>
        [XmlAttribute("description")] 
        public string Description { get; set; }
        /// <summary>
        /// Whether this item is checked by default 
        /// </summary>
        [XmlAttribute("checked")] 
        public bool Checked { get; set; } = true;
        /// <summary>
        /// Whether this item is only applied to a certain architecture
        /// </summary>
        [XmlAttribute("target")] 
        public string Target { get; set; }
        /// <summary>
        /// To specify item order.
        /// This only works if GALNERAUninstaller view is not applied to preceive the xml.
        /// NOTE:
        ///     - Doesn't always work if its view is applied, since GALNERAUninstaller entries are not in normal order.
        ///     - GALNERAUninstaller view starts with For_Non_Admin type Profile
        /// </summary>
        [XmlAttribute("Order")]
        public int Order { get; set; }

        /// <summary>
        /// indicate what channel this item should record to.
        /// Not functioning as at 2024-04-12
        /// </summary>
        public LogChannels LogChannel { get; set; }

        public ActionItem Parent { get; set; }

        public bool IsEnabled 
        {
            get
            {
                // A child always follows its parent's state, and setting the child's own flag has
                // no effect while a parent is set.
                if (Parent != null)
                {
                    return Parent.IsEnabled;
                }

                return _isEnabled;
            }
            set { _isEnabled = value; }
        }

        #endregion

        /// <summary>
        /// Check whether the item is applicable for current operating system or process bitness
        /// </summary>
        /// <returns></returns>
        public virtual bool IsGoodToProcess()
        {
            // No target means the item applies to every bitness.
            if (string.IsNullOrEmpty(Target))
                return true;
            // Read as (Target == "x64") == Is64BitProcess, so any target other than "x64" matches
            // only 32-bit processes.
            return Target == "x64" == Environment.Is64BitProcess;
        }
    }
}
