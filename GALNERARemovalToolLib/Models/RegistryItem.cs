/*
 * Removes a registry key with its whole subtree, given as a path that starts with a hive name, and
 * tells whether that key exists. Execute and IsValid both go through OpenHive, which turns the
 * path's first segment into a base key and hands back the rest as the subkey path; each disposes
 * that base key after use.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace GALNERARemovalToolLib.Models
{
    /// <summary>
    /// A registry key to remove with everything under it; the XML text is the key path,
    /// starting with its hive, e.g. "HKEY_LOCAL_MACHINE\SOFTWARE\Vendor".
    /// </summary>
    public class RegistryItem : ActionItem
    {
        [XmlText]
        public string Path { get; set; }

        public override string ToString() => Path ?? "";

        public override string Identifier => "RegistryKey";

        public override void Execute()
        {
            using var baseKey = OpenHive(out string subKey);
            // A key that is already gone counts as removed.
            baseKey.DeleteSubKeyTree(subKey, false);
        }

        public override bool IsValid()
        {
            using var baseKey = OpenHive(out string subKey);
            using var key = baseKey.OpenSubKey(subKey);
            return key != null;
        }

        public override string ReportMessage()
        {
            return $"Removing registry key {Path}";
        }

        private RegistryKey OpenHive(out string subKey)
        {
            // Splits at the first backslash only: "HKLM\SOFTWARE\Vendor" gives "HKLM" and
            // "SOFTWARE\Vendor"; a path with no backslash gives an empty subkey.
            var parts = Path.Split('\\', 2);
            subKey = parts.Length > 1 ? parts[1] : string.Empty;
            // Matched case-insensitively by upper-casing; an unknown hive name throws
            // ArgumentException from IsValid as well as from Execute.
            RegistryHive hive = parts[0].ToUpperInvariant() switch
            {
                "HKEY_LOCAL_MACHINE" or "HKLM" => RegistryHive.LocalMachine,
                "HKEY_CURRENT_USER" or "HKCU" => RegistryHive.CurrentUser,
                "HKEY_CLASSES_ROOT" or "HKCR" => RegistryHive.ClassesRoot,
                "HKEY_USERS" or "HKU" => RegistryHive.Users,
                _ => throw new ArgumentException($"Unknown registry hive in {Path}")
            };
            return RegistryKey.OpenBaseKey(hive, RegistryView.Default);
        }
    }
}
