using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using GALNERARemovalToolLib.Commons;
using GALNERARemovalToolLib.Utils;

namespace GALNERARemovalToolLib.Models
{
    /// <summary>
    /// A driver package to remove; the XML text is the original name of its INF file, e.g.
    /// "vendoraudio.inf", as the driver store keeps it.
    /// </summary>
    public class DriverItem : ActionItem
    {
        [XmlText]
        public string Name { get; set; }

        public override string ToString() => Name ?? "";

        public override string Identifier => "DriverName";

        /// <summary>
        /// Each stored copy is removed by its published name (oemNN.inf) through pnputil.
        /// </summary>
        public override void Execute()
        {
            foreach (var infPath in FindStoredInfs())
            {
                var publishedName = new StringBuilder(260);
                if (!Win32Api.SetupGetInfPublishedNameW(infPath, publishedName, publishedName.Capacity, out _))
                    throw new RemoveDriverException(Name, $"No published name found for {infPath}");

                var exitCode = (PnPErrorCode)ProcessUtils.RunCMD("pnputil.exe",
                    $"/delete-driver {Path.GetFileName(publishedName.ToString())} /uninstall /force");
                if (exitCode != PnPErrorCode.ERROR_SUCCESS)
                    throw new RemoveDriverException(Name, $"pnputil failed to remove {Name} with code {(int)exitCode}", exitCode);
            }
        }

        public override bool IsValid()
        {
            return FindStoredInfs().Any();
        }

        public override string ReportMessage()
        {
            return $"Removing driver {Name}";
        }

        /// <summary>
        /// The driver store keeps each package in a folder named after its INF, e.g.
        /// "vendoraudio.inf_amd64_0123456789abcdef".
        /// </summary>
        private IEnumerable<string> FindStoredInfs()
        {
            var repository = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System),
                "DriverStore", "FileRepository");
            if (!Directory.Exists(repository))
                return Enumerable.Empty<string>();

            return Directory.GetDirectories(repository, Name + "_*")
                .Select(folder => Path.Combine(folder, Name))
                .Where(File.Exists)
                .ToList();
        }
    }
}
