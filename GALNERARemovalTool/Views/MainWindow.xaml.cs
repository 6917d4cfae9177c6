/*
 * Hosts the main window. It makes sure the process has administrator rights, sets the logging
 * namespace, and builds an actions controller from an embedded clean-action profile. It then binds
 * a view model that receives this window as its view manager. The view model reaches the
 * confirmation popup and application shutdown through the IViewManager members here.
 */
using GALNERARemovalTool.Properties;
using GALNERARemovalToolLib.Models;
using GALNERARemovalToolLib.Services;
using GALNERARemovalToolLib.Utils;
using GALNERARemovalToolLib.ViewModels;
using GALNERARemovalToolLib.Views;
using LoggerManager;
using System;
using System.Windows;

namespace GALNERARemovalTool.Views
{
    public partial class MainWindow : Window, IViewManager
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// </summary>
        public MainWindow()
        {
            // Without elevation the process starts an elevated copy and exits here, so none of the
            // setup below runs in the unelevated instance.
            if(!PermissionUtils.IsRunningAsAdministrator())
            {
                PermissionUtils.RelaunchAsAdmin();
                Environment.Exit(0);
            }
            LogWriter.Instance.LogNamespace = Settings.Default["UserLogNamespace"].ToString();

            var actionFile = Properties.Resources.CleanAction;
            var actionExecutionController = new ActionsExecutionController
            {
                ProfileContent = actionFile
            };
            var viewModel = new MainWindowsViewModel(this, actionExecutionController);
            this.DataContext = viewModel;
            this.InitializeComponent();
        }



        #region IViewManager
        /// <summary>
        /// Returns the same ProcessPopup instance on every call, wired so that action receives the
        /// user's choice; the data context and content are replaced each time.
        /// </summary>
        public IView GetCancelProcessPopupView(Object model, PopupContent popupContent, Action<bool> action)
        {
            ProcessPopup.OnResult += action;
            // This collapse handler detaches itself too, so none accumulate over calls.
            DependencyPropertyChangedEventHandler onHidden = null;
            // The handler is declared as null first and assigned afterwards so that the lambda can
            // refer to itself when it unsubscribes.
            onHidden = (s,e) =>
            {
                if(ProcessPopup.Visibility == Visibility.Collapsed)
                {
                    ProcessPopup.OnResult -= action;
                    ProcessPopup.IsVisibleChanged -= onHidden;
                }
            };
            ProcessPopup.IsVisibleChanged += onHidden;
            ProcessPopup.DataContext = model;
            ProcessPopup.SetContent(popupContent);
            return ProcessPopup;
        }

        /// <summary>
        /// Asynchronously closes the application.
        /// </summary>
        /// <returns>A task that represents the asynchronous close operation.</returns>
        public System.Threading.Tasks.Task QuitApp()
        {
            // Closing is queued on a pool thread that marshals back to the UI thread, so the
            // returned task is already complete before the window has actually closed.
            System.Threading.Tasks.Task.Run(() => Dispatcher.Invoke(() => SystemCommands.CloseWindow(this)));
            return System.Threading.Tasks.Task.CompletedTask;
        }

        #endregion

        #region Buttons

        private void OnMinimizeButtonClick(object sender, RoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            QuitApp();
        }
        #endregion
    }

}
