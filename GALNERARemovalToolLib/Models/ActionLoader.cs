using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace GALNERARemovalToolLib.Models
{
    /// <summary>
    /// Reads a profile XML into Actions, keeping only the items that apply to this process and
    /// are found on this system, inside groups too.
    /// </summary>
    public static class ActionLoader
    {
        public static Actions LoadFromFile(string path)
        {
            return LoadFromString(File.ReadAllText(path));
        }

        public static Actions LoadFromString(string xml)
        {
            using var reader = new StringReader(xml);
            return KeepFound((Actions)new XmlSerializer(typeof(Actions)).Deserialize(reader)!);
        }

        private static Actions KeepFound(Actions actions)
        {
            actions.ActionItems = KeepFound(actions.ActionItems);
            return actions;
        }

        private static List<ActionItem> KeepFound(List<ActionItem> items)
        {
            foreach (var group in items.OfType<GroupActionItem>())
            {
                group.Children = KeepFound(group.Children);
            }
            return items.Where(item => item.IsGoodToProcess() && item.IsValid()).ToList();
        }
    }
}
