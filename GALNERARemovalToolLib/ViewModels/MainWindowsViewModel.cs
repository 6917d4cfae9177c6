/*
 * Top-level view model that holds the current screen and switches between the removal start screen
 * and the processing screen. Each navigation builds a fresh screen view model that shares the
 * single ActionsExecutionController and receives this object as its navigation manager. The new
 * screen is stored in CurrentViewModel for the view to bind to, and its Update is called. When the
 * view manager is itself the WPF window, navigation also adjusts minimum sizes and keeps the
 * window centred.
 */
using GALNERARemovalToolLib.Services;
using GALNERARemovalToolLib.Views;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

#pragma warning disable CA1416

namespace GALNERARemovalToolLib.ViewModels
{
    public class MainWindowsViewModel : BaseViewModel, INavigationManager
    {
        private object? _currentViewModel;
        private string? _actionString;
        private ActionsExecutionController _actionsExecutionController;

        public MainWindowsViewModel(IViewManager viewManager, ActionsExecutionController controller)
        {
            _actionsExecutionController = controller;
            ViewManager = viewManager;
            NavigateTo(new RemovalInitScreenViewModel(_actionsExecutionController, this));
        }
        public string Title
        {
            get {
                // The entry assembly's file version is read on every access, so the title follows
                // the executable's version resource.
                var ver = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly()!.Location);
                return "galneRa5 Removal Tool - v" + ver.FileVersion!;
            }
        }
        public ActionsExecutionController ActionsExecutionController
        {
            get => _actionsExecutionController;
            set
            {
                _actionsExecutionController = value;
                OnPropertyChanged(nameof(ActionsExecutionController));
            }
        }
        public void NavigateTo(BaseViewModel viewModel)
        {
            CurrentViewModel = viewModel;
            viewModel.Update();

            // Window adjustments apply only when the view manager is itself a Window; otherwise
            // navigation just swaps the view model.
            if (ViewManager is not Window topWin)
            {
                return;
            }

            // The centre is taken before any size settings change so the window can be placed
            // around the same point afterwards. For example, Left 100 and Width 400 give centreX
            // 300.
            double centerX = topWin.Left + topWin.Width / 2;
            double centerY = topWin.Top + topWin.Height / 2;
            if(viewModel is RemovalInitScreenViewModel)
            {
                topWin.ResizeMode = ResizeMode.CanResize;
                topWin.MinHeight = 600;
                topWin.MinWidth = 600;
            }
            // Left becomes the saved centre minus half the width at this moment, keeping the
            // window centred on the same point.
            topWin.Left = centerX - (topWin.Width / 2);
            topWin.Top = centerY - (topWin.Height / 2);
        }

        public Task RequestNextScreen()
        {
            // From the start screen this advances to processing; from any other screen it returns
            // to a new start screen. It completes synchronously.
            if(CurrentViewModel is RemovalInitScreenViewModel )
            {
                RemovalProcessingScreenViewModel screen = new RemovalProcessingScreenViewModel(_actionsExecutionController, this);
                NavigateTo(screen);
            }
            else
            {
                NavigateTo(new RemovalInitScreenViewModel(_actionsExecutionController, this));
            }
            return Task.CompletedTask;
        }

        public Task RequestPreviousScreen()
        {
            // Only the processing screen has a previous screen; on any other screen this does
            // nothing.
            if (CurrentViewModel is RemovalProcessingScreenViewModel)
            {
                NavigateTo(new RemovalInitScreenViewModel(_actionsExecutionController, this));
            }
            return Task.CompletedTask;
        }
        public object? CurrentViewModel
        {
            get => _currentViewModel;
            set
            {
                _currentViewModel = value;
                OnPropertyChanged(nameof(CurrentViewModel));
            }
        }
        public void QuitApp()
        {
            ViewManager.QuitApp();
        }
    }
}
#pragma warning restore CA1416
