/*
 * Drives one cleanup run and its pause, resume and cancel buttons. Process starts a thread-pool
 * task that wraps StartRemoving in a new ExecutableTaskRunner and runs it. StartRemoving hands
 * every action to the controller, and the per-item callback lets the runner pause or cancel
 * between items, updates progress and result counts in the shared context, and writes log lines.
 * The runner's StatusChanged events feed OnStatusChanged, which updates IsPausing and the cancel
 * state and asks the screen to switch controls. The cancel popup can only be opened while the run
 * is paused; confirming it cancels the run, and declining it resumes the run.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using GALNERARemovalToolLib.Commons;
using GALNERARemovalToolLib.Models;
using GALNERARemovalToolLib.Services;
using GALNERARemovalToolLib.Utils;
using GALNERARemovalToolLib.Views;
using LoggerManager.Commons;

namespace GALNERARemovalToolLib.ViewModels.Controls
{
    public class ProcessControlButtonsViewModel : BaseControlModel
    {
        #region Field

        private RemovalProcessingScreenViewModel _screenViewModel;
        private ActionsExecutionController _actionsExecutionController;
        private ExecutableTaskRunner _taskRunner;
        /// <summary>
        /// Holds the most recent cancel confirmation view that ShowPopup obtained from the view
        /// manager.
        /// </summary>
        private IView _popup;

        /// <summary>
        /// The constructor replaces this initial instance with the screen's context, so progress
        /// and results go to the same object that the screen and the other controls read.
        /// </summary>
        private ShareContextModel _contextModel = new ShareContextModel();
        private PopupContent _popupContent = new PopupContent
        {
            Title = "Cancel Cleanup Process",
            Message = "Are you sure you want to cancel the cleanup? Any components already removed will not be restored, and remaining items will not be deleted.",
            ConfirmButtonText = "Stop Cleanup",
            CancelButtonText = "Continue Cleanup"
        };
        /// <summary>
        /// Set to true only when the runner reports Pausing, and reset on every status change, so
        /// it covers the window between a pause request and the actual pause.
        /// </summary>
        private bool _isPausing;
        #endregion

        #region Constructors

        public ProcessControlButtonsViewModel(ActionsExecutionController actionsExecutionController,
            RemovalProcessingScreenViewModel screenViewModel)
        {
            _actionsExecutionController = actionsExecutionController;
            _screenViewModel = screenViewModel;
            _contextModel = screenViewModel.ContextModel;
            // The popup command can execute only while IsCancelEnabled is true, which means the
            // runner is Paused.
            _showPopupCommand = new MVVMCommand(
                async () => await ShowPopup(),
                () => IsCancelEnabled
            );

        }

        #endregion

        #region Properties


        public string PauseButtonLabel => _isPausing ? "Pausing" : "Pause";

        public bool IsPausing
        {
            get => _isPausing;
            set
            {
                if (_isPausing != value)
                {
                    _isPausing = value;
                    OnPropertyChanged(nameof(IsPausing));
                    OnPropertyChanged(nameof(PauseButtonLabel));
                }
            }
        }

        /// <summary>
        /// Before the first run there is no runner, so the null-conditional compares null with
        /// Paused and the result is false.
        /// </summary>
        public bool IsCancelEnabled =>
            _taskRunner?.CurrentStatus == ProcessStatus.Paused;

        #endregion

        #region ICommands

        private Task Pause()
        {
            _taskRunner.Pause();
            return Task.CompletedTask;
        }

        private ICommand _pauseCommand;

        /// <summary>
        /// Pause is offered only while no pause is already pending. Pause only signals the runner
        /// and returns at once; the run stops later, when the callback in StartRemoving checks for
        /// a pause.
        /// </summary>
        public ICommand PauseCommand =>
            _pauseCommand ??= new MVVMCommand(
                () => Pause(),
                () => !IsPausing 
            );

        /// <summary>
        /// Implement ResumeCommand
        /// </summary>
        private Task Resume()
        {
            _taskRunner.Resume();
            return Task.CompletedTask;
        }

        private ICommand _resumeCommand;

        public ICommand ResumeCommand =>
            _resumeCommand ??= new MVVMCommand(() => Resume());

        private ICommand _showPopupCommand;

        public ICommand ShowPopupCommand
        {
            get => _showPopupCommand;
            set
            {
                _showPopupCommand = value;
                OnPropertyChanged(nameof(ShowPopupCommand));
            }
        }

        /// <summary>
        /// Implement ShowPopupCommand
        /// </summary>
        private Task ShowPopup()
        {
            _popup = _screenViewModel.ViewManager.GetCancelProcessPopupView(
                this, _popupContent, PopupOnResult);
            _popup.Show();
            return Task.CompletedTask;
        }

        /// <summary>
        /// True comes from the confirm choice ("Stop Cleanup") and cancels the run; false comes
        /// from the other choice and resumes the paused run.
        /// </summary>
        private void PopupOnResult(bool result)
        {
            if (result)
                Cancel();
            else
                Resume();
        }

        private void Cancel()
        {
            _taskRunner.Cancel();
        }

        private ICommand _processCommand;

        public ICommand ProcessCommand =>
            _processCommand ??=
                new MVVMCommand(() => Process());

        /// <summary>
        /// Run Action
        /// </summary>
        private async Task Process()
        {
            // The body runs on a thread-pool thread, so the caller does not wait for the
            // controller work.
            await Task.Run(() =>
            {
                // Retry mode if existed pending
                if (_actionsExecutionController.HasPendingActions)
                {
                    // Pending actions from an earlier run mean this is a retry, so the controller
                    // takes those undone actions back before the new run starts.
                    _actionsExecutionController.TakeUndoneActions();
                }

                ProcessElementsAsync();
            });
        }

        /// <summary>
        /// Runs as the runner's task. Progress is measured against enabled items only: with 4
        /// enabled items, the third callback sets ProgressValue to 3 / 4 × 100 = 75. If there are
        /// no enabled items, the guard sets progress to 0 instead of dividing by zero.
        /// </summary>
        public Task StartRemoving()
        {
            // 오디오 재사용 처리 turn-on if needed
            _actionsExecutionController.CheckAndTurnOnStopAudioService();

            var actionItems = _actionsExecutionController.ActionItemList;
            var total = actionItems.Count(item => item.IsEnabled);
            var completed = 0;

            // The results are cleared first, so the counts and the summary cover only this run.
            _contextModel.ClearExecuteResults();
            LoggerManager.LogWriter.Instance.Information("Cleanup Started", LogChannels.File,
                LoggerManager.Commons.LogFormat.NoHeader);
            LoggerManager.LogWriter.Instance.BreakLine();
            _actionsExecutionController.RunActions(
                (actionItem, isSuccess) =>
                {
                    // Check pause and cancellation before the next action
                    _taskRunner.CheckPauseAndCancellation();
                    completed++;
                    _contextModel.ProgressValue =
                        (total > 0)
                            ? ((double)completed / total) * 100d
                            : 0d;

                    // Only Remove actions are counted, and only under (item type, outcome) keys
                    // that already exist in ExecuteResults; a pair with no existing key is not
                    // added.
                    if (actionItem.Action == ActionType.Remove &&
                        _contextModel.ExecuteResults.ContainsKey((actionItem.GetType(), isSuccess)))
                    {
                        _contextModel.ExecuteResults[(actionItem.GetType(), isSuccess)]++;
                    }

                    var ch = actionItem.LogChannel;
                    // An empty report message produces no log line. Otherwise a success is logged
                    // as information with " - Success", and a failure is logged as a warning with
                    // " - Failed", both on the item's own log channel.
                    if (isSuccess && actionItem.ReportMessage() != string.Empty)
                    {
                        LoggerManager.LogWriter.Instance.Information(
                            actionItem.ReportMessage() + " - Success", ch);
                    }
                    else if (actionItem.ReportMessage() != string.Empty)
                    {
                        LoggerManager.LogWriter.Instance.Warning(
                            actionItem.ReportMessage() + " - Failed", ch);
                    }
                }
            );

            // Affected Programs
            _contextModel.AffectedProgramList = _actionsExecutionController.GetAffectedPrograms();
            // The results are collected after every action has run; the summary control and
            // LogResult later read them from the shared context.
            _contextModel.UnremovableServices = _actionsExecutionController.GetUnremovableServices();
            _contextModel.UnremovableDrivers = _actionsExecutionController.GetUnremovableDrivers();
            _contextModel.UnremovableFiles = _actionsExecutionController.UnremovableFiles;

            return Task.CompletedTask;
        }

        public async Task ProcessElementsAsync()
        {
            // Each run gets a fresh runner, so Pause, Resume, Cancel and IsCancelEnabled always
            // refer to the latest run.
            InitializeTaskRunner(StartRemoving);
            await _taskRunner.RunAsync();
            // Set once RunAsync returns.
            _screenViewModel.Title = "Cleanup completed";
        }

        private void InitializeTaskRunner(Func<Task> taskMethod)
        {
            _taskRunner = new(taskMethod);
            _taskRunner.StatusChanged += OnStatusChanged;
        }

        /// <summary>
        /// IsPausing is cleared first, so only the Pausing status leaves it true. Paused and
        /// Running raise change notifications so cancel-enabled bindings update. Cancelled goes
        /// straight to the finished control. Any other status goes to RequestNextScreen, which
        /// decides between the finished control and the retry/finish buttons.
        /// </summary>
        private void OnStatusChanged(ProcessStatus status)
        {
            IsPausing = false;
            switch (status)
            {
                case ProcessStatus.Paused:
                    LoggerManager.LogWriter.Instance.Information(
                        "User paused cleanup. Awaiting input to resume or cancel.");
                    OnPropertyChanged(nameof(IsCancelEnabled)); // update enable state
                    break;
                case ProcessStatus.Running:
                    LoggerManager.LogWriter.Instance.Information(
                        "User resumed cleanup. Continuing removal process.");
                    OnPropertyChanged(nameof(IsCancelEnabled)); // update enable state
                    break;
                case ProcessStatus.Cancelled:
                    LoggerManager.LogWriter.Instance.Information(
                        "User cancelled cleanup. Proceeding to summary.");
                    _screenViewModel.RequestFinishScreen(true);
                    break;
                case ProcessStatus.Pausing:
                    LoggerManager.LogWriter.Instance.Information(
                        "Process is pausing...", LogChannels.Debug);
                    IsPausing = true;
                    break;
                default:
                    _screenViewModel.RequestNextScreen(this);
                    break;
            }
        }
        #endregion
    }
}
