/*
 * Control shown after a run that leaves pending actions. Its constructor takes the affected
 * programs from the shared context, opens each one that is still running by process id, and logs
 * the run summary once. Finish asks the screen to move on, which quits the app. Retry asks the
 * screen to go back to a new set of process controls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using GALNERARemovalToolLib.Models;
using GALNERARemovalToolLib.Utils;

namespace GALNERARemovalToolLib.ViewModels.Controls
{
    public class TaskActionButtonsViewModel : BaseControlModel
    {
        #region Field

        private RemovalProcessingScreenViewModel _screenViewModel;

        /// <summary>
        /// The constructor replaces this initial instance with the screen's shared context.
        /// </summary>
        private ShareContextModel _contextModel = new ShareContextModel();

        private List<Process> _trackingProcesses = new List<Process>();

        private ICommand _finishCommand;
        private ICommand _retryCommand;

        #endregion

        #region Constructors

        public TaskActionButtonsViewModel(RemovalProcessingScreenViewModel screenViewModel)
        {
            _screenViewModel = screenViewModel;
            ContextModel = screenViewModel.ContextModel;
            AffectedPrograms = ContextModel.AffectedProgramList;

            foreach (var item in ContextModel.AffectedProgramList)
            {
                // GetProcessById throws if no process has that id, so an exited or unknown program
                // is logged to the console and skipped, and the rest of the list is still
                // processed.
                try
                {
                    var process = Process.GetProcessById(item.ProcessId);
                    if (process != null && !process.HasExited)
                    {
                        _trackingProcesses.Add(process);
                    }
                }
                catch (Exception ex)
                {
                    LoggerManager.LogWriter.Instance.Warning($"{item}: {ex.Message}", LoggerManager.Commons.LogChannels.Console);
                }
            }


            // Called on construction, so the summary is written each time this control is created.
            _screenViewModel.LogResult();
        }

       

        #endregion

        #region Properties

        public ShareContextModel ContextModel
        {
            get => _contextModel;
            set
            {
                _contextModel = value;
                OnPropertyChanged(nameof(ContextModel));
            }
        }

        public List<ProgramInfo> AffectedPrograms { get; set; }

        #endregion
        public ICommand FinishCommand =>
            _finishCommand ??= new MVVMCommand(async () => { Finish(); });

        private async Task Finish()
        {
            _screenViewModel.RequestNextScreen(this);
        }

        public ICommand RetryCommand =>
            _retryCommand ??= new MVVMCommand(async () => { Retry(); });

        /// <summary>
        /// The screen responds by creating new process controls; their ProcessCommand sees the
        /// pending actions and reruns them.
        /// </summary>
        private void Retry()
        {
            _screenViewModel.RequestPreviousScreen(this);
        }
    }
}
