/*
 * Carries one progress report: how far processing has got and which action item is current.
 */
using GALNERARemovalToolLib.Models;

namespace GALNERARemovalToolLib.ViewModels
{
    public class ActionReportModel
    {
        public double FinishedPercent { get; set; }
        public ActionItem CurrentItem { get; set; } = null!;
    }
}
