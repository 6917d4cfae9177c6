using GALNERARemovalToolLib.ViewModels.Controls;
using System.Windows.Controls;

namespace GALNERARemovalTool.Views
{
    /// <summary>
    /// Buttons of a running cleanup.
    /// </summary>
    public partial class ProcessControlButtons : UserControl
    {
        public ProcessControlButtons()
        {
            this.InitializeComponent();
            // Nothing else starts the run: each running control starts it once when it is shown,
            // the first time and after Retry.
            DataContextChanged += (sender, e) => (e.NewValue as ProcessControlButtonsViewModel)?.ProcessCommand.Execute(null);
        }
    }
}
