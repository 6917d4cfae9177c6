using System;
using System.Collections.Generic;

namespace GALNERARemovalToolLib.Models
{
    /// <summary>
    /// Thrown when a folder cannot be removed because files are still in it.
    /// </summary>
    public class PendingFilesException : Exception
    {
        public PendingFilesException(string message, IEnumerable<string> pendingFiles)
            : base(message)
        {
            PendingFiles = pendingFiles;
        }

        public IEnumerable<string> PendingFiles { get; }
    }
}
