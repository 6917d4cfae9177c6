using System.Windows;

namespace GALNERARemovalTool
{
    /// <summary>
    /// Starts MainWindow (StartupUri) and holds the brushes and screen templates.
    /// </summary>
    public partial class App : Application
    {
    }
}
