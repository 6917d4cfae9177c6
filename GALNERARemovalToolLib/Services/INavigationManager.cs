using System.Threading.Tasks;

namespace GALNERARemovalToolLib.Services
{
    /// <summary>
    /// Switches the main window between its screens.
    /// </summary>
    public interface INavigationManager
    {
        Task RequestNextScreen();
        Task RequestPreviousScreen();
    }
}
