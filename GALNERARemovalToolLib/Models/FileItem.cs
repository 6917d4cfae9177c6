/*
 * Removes one file, either one named in the profile XML or one made for each file under a folder.
 * IsValid lets the loader drop a missing file, and Execute deletes the file.
 */
using System.IO;
using System.Xml.Serialization;

namespace GALNERARemovalToolLib.Models
{
    /// <summary>
    /// A file to remove; the XML text is its path.
    /// </summary>
    public class FileItem : ActionItem
    {
        [XmlText]
        public string Path { get; set; }

        public override string ToString() => Path ?? "";

        public override string Identifier => "FilePath";

        public override void Execute()
        {
            // A file that has gone since loading counts as a failure rather than being skipped.
            if (!File.Exists(Path))
                throw new FileNotFoundException($"File not found: {Path}", Path);

            File.Delete(Path);
        }

        public override bool IsValid()
        {
            return File.Exists(Path);
        }

        public override string ReportMessage()
        {
            return $"Removing file {Path}";
        }
    }
}
