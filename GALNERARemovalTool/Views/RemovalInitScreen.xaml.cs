using System.Windows.Controls;

namespace GALNERARemovalTool.Views
{
    /// <summary>
    /// Selection screen: the tree of what was found, and the buttons to start or close.
    /// </summary>
    public partial class RemovalInitScreen : UserControl
    {
        public RemovalInitScreen()
        {
            this.InitializeComponent();
        }
    }
}
