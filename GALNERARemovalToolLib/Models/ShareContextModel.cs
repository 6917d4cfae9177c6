using System;
using System.Collections.Generic;
using GALNERARemovalToolLib.Utils;

namespace GALNERARemovalToolLib.Models
{
    /// <summary>
    /// State that the processing screen shares with its controls: progress, counts per item type
    /// and outcome, and what the last run could not remove.
    /// </summary>
    public class ShareContextModel : BaseModel
    {
        /// <summary>
        /// The item types that a removal is counted for, in the order the summary lists them.
        /// </summary>
        private static readonly Type[] _countedTypes =
        {
            typeof(FileItem), typeof(FolderItem), typeof(ShortcutItem),
            typeof(RegistryItem), typeof(ServiceItem), typeof(DriverItem)
        };

        private double _progressValue;

        public ShareContextModel()
        {
            ClearExecuteResults();
        }

        public double ProgressValue
        {
            get => _progressValue;
            set
            {
                _progressValue = value;
                OnPropertyChanged(nameof(ProgressValue));
            }
        }

        /// <summary>
        /// (item type, succeeded) to the number of items of that type and outcome.
        /// </summary>
        public Dictionary<(Type, bool), int> ExecuteResults { get; } = new Dictionary<(Type, bool), int>();

        public List<ProgramInfo> AffectedProgramList { get; set; } = new List<ProgramInfo>();
        public List<string> UnremovableFiles { get; set; } = new List<string>();
        public List<string> UnremovableServices { get; set; } = new List<string>();
        public List<(string, bool)> UnremovableDrivers { get; set; } = new List<(string, bool)>();

        public void ClearExecuteResults()
        {
            foreach (var type in _countedTypes)
            {
                ExecuteResults[(type, true)] = 0;
                ExecuteResults[(type, false)] = 0;
            }
        }
    }
}
