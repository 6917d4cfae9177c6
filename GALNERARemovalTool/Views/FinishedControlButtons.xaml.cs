using System.Windows.Controls;

namespace GALNERARemovalTool.Views
{
    /// <summary>
    /// Buttons of a finished or cancelled cleanup.
    /// </summary>
    public partial class FinishedControlButtons : UserControl
    {
        public FinishedControlButtons()
        {
            this.InitializeComponent();
        }
    }
}
