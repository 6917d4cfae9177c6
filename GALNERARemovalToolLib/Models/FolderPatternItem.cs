using LoggerManager.Commons;
using GALNERARemovalToolLib.Commons;
using GALNERARemovalToolLib.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace GALNERARemovalToolLib.Models
{
    /// <summary>
    /// If user specified "FolderPattern" in the profile XML node, the attribute w/ Pattern is applied.
    /// The directory given by Path will be scanned for subdirectories whose name contains Pattern.
    /// 
    /// This class is being deprecated.
    /// </summary>
    public class FolderPatternItem : GroupActionItem
    {
        private string _path = string.Empty;

        [XmlAttribute("pattern")]
        public string Pattern { get; set; }
        [XmlAttribute("matchType")]
        public MatchType MatchType { get; set; }
        [XmlText]
        public string Path { 
            get => _path;
            set
            {
                // The setter runs during XML deserialisation, so children are built at load time
                // from what is on disk then.
                if (_path == value)
                    return;

                _path = value;
                // MatchType and Pattern must already be set before Path is assigned; XML
                // attributes are read before the text content, so that order holds when loading.
                if (MatchType == MatchType.Contains)
                {
                    if (Directory.Exists(_path))
                    {
                        var subdirs = Directory.GetDirectories(_path);
                        Children.Clear();
                        foreach (var subdir in subdirs)
                        {
                            // Case sensitive match on the subdirectory's own name, so the parent
                            // path never matches.
                            if (System.IO.Path.GetFileName(subdir).Contains(Pattern))
                            {
                                Children.Add(new FolderItem
                                {
                                    Action = ActionType.Remove,
                                    Description = "remove folder",
                                    Path = subdir,
                                    Parent = this
                                });
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// for each child item, execute them one by one.
        /// </summary>
        public override void Execute()
        {
            // The first child that throws stops the loop, and the children after it are not run.
            foreach (var folderItem in Children)
            {
                folderItem.Execute();
            }
        }

        /// <summary>
        /// Check to see if this item is valid, meaning there are actionable children under it.
        /// </summary>
        /// <returns></returns>
        public override bool IsValid()
        {
            return GetSubItems().Count() > 0;
        }
    }
}
