/*
 * Screen view model for the cleanup phase. It hosts one control at a time in CurrentControl:
 * process buttons first, then either retry/finish buttons or the finished control. It owns the
 * ShareContextModel, which each control copies in its constructor, so the run's progress and
 * results flow through that one object. The Request methods make the navigation choices from the
 * controller's pending and failure state. LogResult writes the final summary from the context.
 */
using System;
using System.Linq;
using GALNERARemovalToolLib;
using GALNERARemovalToolLib.Models;
using GALNERARemovalToolLib.Services;
using GALNERARemovalToolLib.ViewModels.Controls;

namespace GALNERARemovalToolLib.ViewModels;

public class RemovalProcessingScreenViewModel : BaseViewModel
{
    #region Field

    private ActionsExecutionController _actionsExecutionController;
    private BaseControlModel _currentControl;
    private ShareContextModel _contextModel = new ShareContextModel();


    private INavigationManager _navigationManager;


    private string _title;

    #endregion

    #region Constructors

    public RemovalProcessingScreenViewModel(
        ActionsExecutionController actionsExecutionController,
        INavigationManager navigationManager)
    {
        _title = "Cleanup in process…";
        _navigationManager = navigationManager;
        // The view manager is copied only when the navigation manager is also a BaseViewModel;
        // otherwise it stays unset. The process controls use it to open the cancel popup.
        if (navigationManager is BaseViewModel baseViewModel)
        {
            ViewManager = baseViewModel.ViewManager;
        }

        _actionsExecutionController = actionsExecutionController;
        // Created after the context field is initialized, because the control copies ContextModel
        // in its constructor; a context assigned later would not reach it.
        _currentControl = new ProcessControlButtonsViewModel(actionsExecutionController, this);
        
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

    /// <summary>
    /// True while the controller still has pending actions, meaning some actions were not finished.
    /// </summary>
    public bool HasError => _actionsExecutionController.HasPendingActions;

    public BaseControlModel CurrentControl
    {
        get => _currentControl;
        set
        {
            _currentControl = value;
            OnPropertyChanged(nameof(CurrentControl));
        }
    }

    public string Title
    {
        get => _title;
        set
        {
            _title = value;
            OnPropertyChanged(nameof(Title));
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// From the process controls: with no pending actions, or when a service removal failed, go to
    /// the finished control; otherwise show the retry/finish buttons. From the retry/finish
    /// buttons: quit, but only when the navigation manager is the main window view model; in any
    /// other case nothing happens.
    /// </summary>
    public void RequestNextScreen(BaseControlModel baseControlModel)
    {
        if (baseControlModel is ProcessControlButtonsViewModel)
        {
            if (!HasError || (_actionsExecutionController?.HasFailedRemovingService() ?? false))
            {
                RequestFinishScreen(false);
                return;
            }

            CurrentControl = new TaskActionButtonsViewModel(this);
            return;
        }

        if (baseControlModel is TaskActionButtonsViewModel)
        {
            if (_navigationManager is MainWindowsViewModel mainWindowsViewModel)
                mainWindowsViewModel.ViewManager.QuitApp();
        }
    }

    public void RequestPreviousScreen(BaseControlModel baseControlModel)
    {
        if (baseControlModel is TaskActionButtonsViewModel)
        {
            CurrentControl = new ProcessControlButtonsViewModel(_actionsExecutionController, this);
        }
    }

    /// <summary>
    /// Always swaps in a new finished control with the navigation manager.
    /// </summary>
    public void RequestFinishScreen(bool error)
    {
        CurrentControl = new FinishedControlButtonViewModel(this, _navigationManager);
    }



    public void LogResult()
    {
        LoggerManager.LogWriter.Instance.BreakLine();
        LoggerManager.LogWriter.Instance.Information("Cleanup completed", LoggerManager.Commons.LogChannels.File,
            LoggerManager.Commons.LogFormat.NoHeader);
        LoggerManager.LogWriter.Instance.BreakLine();

        foreach (var result in ContextModel.ExecuteResults)
        {
            // The type name is split before each uppercase letter except the first, and the first
            // word is kept. For example, a (RegistryItem, true) key with value 3 is logged as
            // "Registry entries removed: 3". Other types get a plain "s" added instead.
            string type = System.Text.RegularExpressions.Regex.Split(result.Key.Item1.Name, @"(?<!^)(?=[A-Z])")[0];
            type += result.Key.Item1 == typeof(RegistryItem) ? " entries" : "s";
            LoggerManager.LogWriter.Instance.Information($"{type} {(result.Key.Item2 ? "removed" : "skipped")}: {result.Value}");
        }

        // A null or empty list skips its whole section, heading included.
        if (ContextModel.UnremovableFiles != null && ContextModel.UnremovableFiles.Count > 0)
        {
            LoggerManager.LogWriter.Instance.BreakLine();
            LoggerManager.LogWriter.Instance.Warning("The following files are locked and could not be removed:");

            foreach (var item in ContextModel.UnremovableFiles)
            {
                LoggerManager.LogWriter.Instance.Warning(item ?? "");
            }
        }

        if (ContextModel.AffectedProgramList != null && ContextModel.AffectedProgramList.Count > 0)
        {
            LoggerManager.LogWriter.Instance.BreakLine();
            LoggerManager.LogWriter.Instance.Warning("Locked files are currently held by the following applications:");

            foreach (var program in ContextModel.AffectedProgramList)
            {
                LoggerManager.LogWriter.Instance.Warning(program.ProgramName ?? "");
            }

            LoggerManager.LogWriter.Instance.BreakLine();
            LoggerManager.LogWriter.Instance.Warning("Please close the listed applications and retry or skip these items.");
        }

        if (_actionsExecutionController.HasFailedRemovingService())
        {
            LoggerManager.LogWriter.Instance.BreakLine();
            LoggerManager.LogWriter.Instance.Warning("Some services could not be removed. Please reboot and run the tool again to complete removal:");

            // Service names come from the context list that StartRemoving filled; null names are
            // logged as empty lines.
            foreach (var service in ContextModel.UnremovableServices)
            {
                LoggerManager.LogWriter.Instance.Warning(service ?? "");
            }
        }

        if (_actionsExecutionController.HasFailedRemovingDriver())
        {
            foreach (var driver in ContextModel.UnremovableDrivers)
            {
                LoggerManager.LogWriter.Instance.Warning(driver.Item1 ?? "");
            }

            // Driver names are always listed, but the reboot notice appears only when at least one
            // driver tuple has true as its second item.
            if (ContextModel.UnremovableDrivers.Select(driver => driver.Item2).Contains(true))
            {
                LoggerManager.LogWriter.Instance.BreakLine();
                LoggerManager.LogWriter.Instance.Warning("A system reboot is required to complete the removal process.");
            }
        }

        LoggerManager.LogWriter.Instance.BreakLine();
    }

    #endregion
}
