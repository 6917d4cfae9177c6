using System.Windows.Controls;

namespace GALNERARemovalTool.Views
{
    /// <summary>
    /// Buttons of a run that left failures: the programs holding files, Retry and Finish.
    /// </summary>
    public partial class TaskActionButtons : UserControl
    {
        public TaskActionButtons()
        {
            this.InitializeComponent();
        }
    }
}
