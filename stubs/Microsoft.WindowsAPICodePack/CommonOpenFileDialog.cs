// Stand-in for Microsoft.WindowsAPICodePack.Dialogs, which no package registry here serves.
// It holds only what the removal tool calls and hands the folder picking on to WPF's
// Microsoft.Win32.OpenFolderDialog.
using Microsoft.Win32;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel
    }

    /// <summary>
    /// Folder picker: the dialog always picks one existing folder, so IsFolderPicker, Multiselect
    /// and EnsurePathExists are kept only as the caller sets them.
    /// </summary>
    public class CommonOpenFileDialog
    {
        public bool IsFolderPicker { get; set; }
        public string? Title { get; set; }
        public string? InitialDirectory { get; set; }
        public bool EnsurePathExists { get; set; }
        public bool Multiselect { get; set; }
        public string FileName { get; private set; } = string.Empty;

        public CommonFileDialogResult ShowDialog()
        {
            var dialog = new OpenFolderDialog
            {
                Title = Title,
                InitialDirectory = InitialDirectory,
                Multiselect = false
            };
            if (dialog.ShowDialog() != true)
            {
                return CommonFileDialogResult.Cancel;
            }

            FileName = dialog.FolderName;
            return CommonFileDialogResult.Ok;
        }
    }
}
