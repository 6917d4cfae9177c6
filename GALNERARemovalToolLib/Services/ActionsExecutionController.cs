/*
 * Loads a profile of actions through ActionLoader, from a file or a string, and flattens groups
 * into one ordered list of primitive actions. RunActions executes each enabled item and sorts
 * failures into unremovable files, services, drivers and a pending list. After a run, callers can
 * ask RestartManager which programs hold the unremovable files. TakeUndoneActions swaps the
 * pending items into the run list so a later RunActions retries only them. A load must come before
 * RunActions, and the result queries are only meaningful after it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LoggerManager;
using GALNERARemovalToolLib.Commons;
using GALNERARemovalToolLib.Models;
using GALNERARemovalToolLib.Utils;

namespace GALNERARemovalToolLib.Services
{
    /// <summary>
    /// handle the removal actions
    /// </summary>
    public class ActionsExecutionController
    {
        /// <summary>
        /// Used as the fallback content when LoadPredefinedActionsFromString gets a null or empty
        /// argument.
        /// </summary>
        string _profileContent = null;
        public string ProfileContent { get => _profileContent; set => _profileContent = value; }

        private Actions _actionList = new Actions();
        /// <summary>
        /// Filled by RunActions from PendingFilesException and from failed FileItem removals, and
        /// cleared at the start of each run.
        /// </summary>
        private List<string> _unremovableFiles = new List<string>(); // file cannot be removed due to being used by some process
        public List<string> UnremovableFiles { get { return _unremovableFiles; } }

        /// <summary>
        /// RunActions never clears this list, so failures accumulate across runs until
        /// TakeUndoneActions or ClearPendingActions.
        /// </summary>
        private List<ActionItem> _pendingActions = new List<ActionItem>();
        public bool HasPendingActions { get { return _pendingActions.Count > 0; } }

        private List<ActionItem> _primitiveActions = new List<ActionItem>();
        /// <summary>
        /// Returns the same list instance that loading and TakeUndoneActions refill in place, so a
        /// held reference sees later changes.
        /// </summary>
        public List<ActionItem> ActionItemList { get { return _primitiveActions; } }

        public Actions ActionList { get => _actionList; private set => _actionList = value; }

        private List<string> _unremovableServices = new List<string>();
        private List<(string driver, bool isRequireRestart)> _unremovableDrivers = new List<(string driver, bool isRequireRestart)>();
        private bool _hasFailedRemovingService = false;
        private bool _hasFailedRemovingDriver = false;

        #region Public Methods
        /// <summary>
        /// get the state of bool _hasFailedRemovingService
        /// </summary>
        /// <returns></returns>
        public bool HasFailedRemovingService()
        {
            return _hasFailedRemovingService;
        }

        /// <summary>
        /// get the state of bool _hasFailedRemovingDriver
        /// </summary>
        /// <returns></returns>
        public bool HasFailedRemovingDriver()
        {
            return _hasFailedRemovingDriver;
        }
        /// <summary>
        /// load actions from xml config file
        /// </summary>
        /// <param name="path">path to xml config file</param>
        public void LoadPredefinedActions(string path)
        {
            // A load failure is only logged. If the loader throws, the previously loaded lists
            // stay as they were.
            try
            {
                _actionList = ActionLoader.LoadFromFile(path);
                BreakIntoPrimitiveActions();
            }
            catch (Exception)
            {
                LogWriter.Instance.Error($"Failed to load actions file: {path}");
            }
        }

        public void LoadPredefinedActionsFromString(string content = "")
        {
            try
            {
                if (string.IsNullOrEmpty(content))
                {
                    content = ProfileContent;
                }
                _actionList = ActionLoader.LoadFromString(content);
                BreakIntoPrimitiveActions();
            }
            catch (Exception)
            {
                LogWriter.Instance.Error("Failed to load actions from string");
            }
        }

        /// <summary>
        /// begin executing jobs in the list one by one.
        /// a message will be recorded for each job execution.
        /// </summary>
        /// <param name="onExecuted">receives each executed item and whether it succeeded</param>
        public void RunActions(Action<ActionItem, bool> onExecuted = null)
        {
            // Per-run results are reset here, but the pending list is not.
            _unremovableFiles.Clear();
            _unremovableServices.Clear();
            _unremovableDrivers.Clear();
            _hasFailedRemovingService = false;
            _hasFailedRemovingDriver = false;

            foreach (var actionItem in ActionItemList)
            {
                bool success = false;
                try
                {
                    // The continue inside the try skips the callback as well, so disabled items
                    // are neither reported nor added to pending.
                    if (!actionItem.IsEnabled)
                        continue;

                    actionItem.Execute();
                    LogWriter.Instance.Information($"{actionItem.Action} {actionItem.ToString()} successful");
                    success = true;
                }
                catch (DirectoryNotFoundException)
                {
                    // A missing directory or file counts as success, so the item is not queued for
                    // retry, though it is still logged as an error.
                    success = true;
                    LogWriter.Instance.Error($"{actionItem.Action} {actionItem.ToString()} failed, {actionItem.Identifier} not found");
                }
                catch (FileNotFoundException)
                {
                    success = true;
                    LogWriter.Instance.Error($"{actionItem.Action} {actionItem.ToString()} failed, {actionItem.Identifier} not found");
                }
                catch (PendingFilesException e)
                {
                    // Success stays false, so the item is also added to the pending list below.
                    _unremovableFiles.AddRange(e.PendingFiles);
                }
                catch (RemoveServiceException e)
                {
                    _unremovableServices.Add(e.ServiceName());
                    _hasFailedRemovingService = true;
                }
                catch (RemoveDriverException e)
                {
                    _unremovableDrivers.Add((e.DriverName(), e.IsRequireRestart()));
                    _hasFailedRemovingDriver = true;
                }
                catch (Exception e)
                {
                    // Recording the path lets GetAffectedPrograms find the processes holding the
                    // file.
                    if (actionItem is FileItem fileItem && fileItem.Action == ActionType.Remove)
                    {
                        _unremovableFiles.Add(fileItem.Path);
                    }
                    LogWriter.Instance.Error($"{actionItem.Action} {actionItem.ToString()} failed, {e.Message}");
                }

                // Runs once per enabled item, after its outcome has been classified.
                onExecuted?.Invoke(actionItem, success);
                if (!success)
                    _pendingActions.Add(actionItem);

            }

            // If the GALNERA integrated audio driver is not removed, restart computer and the driver will come back
            // To work around, can try to force hardware rescan
            ScanForHardwareChanges();
        }

        /// <summary>
        /// Turns each unremovable path into a FileInfo and asks RestartManager which programs use
        /// those files. The list is empty before any failed run.
        /// </summary>
        public List<ProgramInfo> GetAffectedPrograms()
        {
            RestartManager restartManager = new RestartManager();
            List<FileInfo> fileInfos = _unremovableFiles.ConvertAll((string filePath) => { return new FileInfo(filePath); });
            restartManager.RegisterProcessFile(fileInfos.ToArray());

            return restartManager.GetAffectedPrograms();
        }
        
        public List<string> GetUnremovableServices()
        {
            return _unremovableServices;
        }

        public List<(string driver, bool isRequireRestart)> GetUnremovableDrivers()
        {
            return _unremovableDrivers;
        }

        public void TakeUndoneActions()
        {
            // Refills the existing list instead of replacing it, so ActionItemList references stay
            // valid. A fresh pending list then collects the next run's failures.
            _primitiveActions.Clear();
            _primitiveActions.AddRange(_pendingActions);
            _pendingActions = new List<ActionItem>();
        }

        /// <summary>
        /// Enable AudioService stop if Audio driver is removable.
        /// Ex: galneRa installed on machine have not control to Audio driver and so Audio driver remove is fail
        ///         -> after x64/86 remove user should re-check and enable Audio service stop 
        /// </summary>
        public void CheckAndTurnOnStopAudioService()
        {
            // Takes the last Stop ServiceItem seen before the first enabled audio removal,
            // whatever that service's name is. For example, given [Stop A, Remove AudioDriver
            // (enabled), Stop B], A is enabled and B is left untouched.
            ActionItem audioStop = null;
            bool isAudioDriverRemovable = false;

            foreach (var action in ActionItemList)
            {
                if (action.Action == ActionType.Stop && action is ServiceItem)
                {
                    audioStop = action;
                    continue;
                }

                if (action.Action == ActionType.Remove && HandleAudioAction(action) && action.IsEnabled)
                {
                    isAudioDriverRemovable = true;
                    break;
                }

            }

            // With no enabled audio removal found, the chosen stop item is disabled.
            if (audioStop != null)
                audioStop.IsEnabled = isAudioDriverRemovable;
        }

        /// <summary>
        /// clear pending actions.
        /// Caution: corrupted or unsynced installation may occurs.
        /// </summary>
        public void ClearPendingActions()
        {
            if (_pendingActions != null)
                _pendingActions.Clear();
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Rebuilds the run list from scratch on every load.
        /// </summary>
        private void BreakIntoPrimitiveActions()
        {
            _primitiveActions.Clear();
            var items = ReOrderAction(_actionList.ActionItems);

            foreach (var item in items)
            {
                DetectSubItem(item);
            }
        }

        private void DetectSubItem(ActionItem item)
        {
            // Only the group's children reach the run list, never the group item itself.
            if (item is GroupActionItem groupItem)
            {
                foreach (var subItem in groupItem.Children)
                {
                    DetectSubItem(subItem);
                }
                return;
            }

            // Sub-items of an IActionGroup that is not a GroupActionItem are added before the item
            // itself, so they run first.
            if (item is IActionGroup groupAction)
            {
                foreach (var subItem in groupAction.GetSubItems())
                {
                    DetectSubItem(subItem);
                }
            }
            _primitiveActions.Add(item);
            return;
        }

        /// <summary>
        /// reorder actions as user specified "Order" attribute in XML
        /// </summary>
        /// <param name="actionItems"></param>
        /// <returns></returns>
        private List<ActionItem> ReOrderAction(List<ActionItem> actionItems)
        {
            // Only top-level items are reordered, and children keep their own order. OrderBy is
            // stable, so Orders 2, 0, 0 become 0, 0, 2, with the two zeros kept in XML order.
            // Items without an Order attribute default to 0.
            return actionItems.OrderBy(item => item.Order).ToList();
        }

        private bool HandleAudioAction(object action)
        {
            // The match is case-sensitive: a name containing "audio" in lowercase does not count.
            if ((action is DriverItem driver && driver.Name.Contains("Audio")) ||
               (action is ServiceItem service && service.Name.Contains("Audio")))
            {
                return true;
            }
            return false;
        }

        private void ScanForHardwareChanges()
        {
            // Asks PnPUtil to rescan devices after the run.
            ProcessUtils.RunCMD("pnputil.exe", "/scan-devices");
        }

        #endregion
    }
}
