using System.Threading.Tasks;
using System.Windows.Input;
using GALNERARemovalToolLib.Models;
using GALNERARemovalToolLib.Services;
using LoggerManager;

namespace GALNERARemovalToolLib.ViewModels.Controls
{
    /// <summary>
    /// Buttons shown once a run is over with nothing to retry, or was cancelled.
    /// </summary>
    public class FinishedControlButtonViewModel : BaseControlModel
    {
        private readonly INavigationManager _navigationManager;

        private ICommand _backToStartCommand;
        private ICommand _openLogCommand;

        public FinishedControlButtonViewModel(RemovalProcessingScreenViewModel screenViewModel,
            INavigationManager navigationManager)
        {
            _navigationManager = navigationManager;

            // The summary is logged as soon as this control is created.
            screenViewModel.LogResult();
        }

        /// <summary>
        /// Leaves the processing screen for a fresh selection screen.
        /// </summary>
        public ICommand BackToStartCommand =>
            _backToStartCommand ??= new MVVMCommand(() => _navigationManager.RequestNextScreen());

        public ICommand OpenLogCommand =>
            _openLogCommand ??= new MVVMCommand(() =>
            {
                LogWriter.Instance.OpenUserLog();
                return Task.CompletedTask;
            });
    }
}
