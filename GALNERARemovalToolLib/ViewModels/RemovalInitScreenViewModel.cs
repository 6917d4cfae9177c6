/*
 * Backs the start screen where the user chooses what to remove. Update loads the controller's
 * action list once and turns its group items into a tree of nodes, with leaf actions as value
 * nodes. Groups with nothing to show get a disabled message node. Checkbox changes flow back into
 * the action items' IsEnabled through per-node PropertyChanged handlers and through CheckAction,
 * and IsNoDataFound follows from the tree's state. SelectPathAction swaps a chosen installation
 * folder and its sub-items into the controller's ActionItemList, and ProcessCommand moves on once
 * that list is not empty.
 */
using GALNERARemovalToolLib.Models;
using GALNERARemovalToolLib.Services;
using LoggerManager.Commons;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace GALNERARemovalToolLib.ViewModels
{
    public class RemovalInitScreenViewModel : BaseViewModel
    {
        private readonly INavigationManager? _navigationManager;
        private ObservableCollection<Object>? _actionItemList;
        /// <summary>
        /// Holds the custom folder currently inserted into the controller's ActionItemList, so a
        /// later pick can remove it and its sub-items and reuse its position.
        /// </summary>
        private FolderItem? _selectFolder;
        private string _selectPathButtonText = "Select Path";
        private bool _isPathSelected;
        private string _confirmDeletionText = "galneRa Removal Tool will delete all contents within the selected folder. Make sure the selected path does not contain unrelated or important data.";
        private ActionsExecutionController? _actionsExecutionController;
        /// <summary>
        /// Makes Update run only once per instance. The main view model creates a new instance on
        /// each navigation back to this screen, and that new instance reloads everything.
        /// </summary>
        private bool _isAlreadyUpdate = false;
        private ICommand _processCommand;
        private ICommand _checkAction;
        private ICommand _selectPathAction;
        private bool _isNoDataFound = true;
        public RemovalInitScreenViewModel(ActionsExecutionController? actionsExecutionController, INavigationManager? navigationManager)
        {
            _navigationManager = navigationManager;
            _actionsExecutionController = actionsExecutionController;
            // The view manager is inherited from the navigation manager when that manager is also
            // a view model, which lets CloseCommand quit the app.
            var viewModel = navigationManager as BaseViewModel;
            if (viewModel != null)
            {
                ViewManager = viewModel.ViewManager;
                
            }
        }
        /// <summary>
        /// Holds the top-level nodes, one per GroupActionItem. It stays null until Update builds
        /// it, and the helpers that walk it assume Update has run.
        /// </summary>
        public ObservableCollection<TreeNodeViewModel<ActionItemModel>> Items { get; set; }
        public ObservableCollection<Object> ActionItemList
        {
            get => _actionItemList;
            set
            {
                _actionItemList = value;
                OnPropertyChanged(nameof(ActionItemList));
            }
        }
        public string SelectPathButtonText
        {
            get => _selectPathButtonText;
            set
            {
                _selectPathButtonText = value;
                OnPropertyChanged(nameof(SelectPathButtonText));
            }
        }
        public bool IsPathSelected
        {
            get => _isPathSelected;
            set
            {
                _isPathSelected = value;
                OnPropertyChanged(nameof(IsPathSelected));
            }
        }
        public string ConfirmDeletionText
        {
            get => _confirmDeletionText;
        }
        public ICommand ProcessCommand
        {
            get
            {
                // The command is created once and cached, so bindings see the same instance on
                // every read.
                return _processCommand ?? (_processCommand = new MVVMCommand(async () => await Process()));
            }
        }
        /// <summary>
        /// Unlike ProcessCommand, BackCommand and CloseCommand build a new command on every read.
        /// </summary>
        public ICommand BackCommand => new MVVMCommand(() => {
            return _navigationManager.RequestPreviousScreen();
        });
        public ICommand CloseCommand => new MVVMCommand(() => {
            return ViewManager?.QuitApp();
        });

        /// <summary>
        /// Computed on each read from IsNoDataFound.
        /// </summary>
        public string Description
        {
            get
            {
                if (IsNoDataFound)
                {
                    return "No components or data related to galneRa5 were found on your system";
                }
                return "Select the items to remove during cleanup";
            }
        }

        public bool IsNoDataFound { get => _isNoDataFound; set { _isNoDataFound = value; OnPropertyChanged(nameof(IsNoDataFound)); } }
        #region private methods

        public override void Update()
        {
            if (_actionsExecutionController == null)
                return;

            if (_isAlreadyUpdate)
                return;

            _isAlreadyUpdate = true;

            // Reloads the predefined actions and drops pending ones before ActionList.ActionItems
            // is copied into ActionItemList.
            _actionsExecutionController.LoadPredefinedActionsFromString("");
            _actionsExecutionController.ClearPendingActions();
            ActionItemList = new ObservableCollection<object>(_actionsExecutionController.ActionList.ActionItems);
            // Order matters: the tree must exist before ProcessEmptyGroup inspects it, and check
            // states must be settled before AnyItemChecked reads them.
            InitTreeActionItems();
            ProcessEmptyGroup();
            IsNoDataFound = !AnyItemChecked();

        }

        /// <summary>
        /// Counts value (leaf action) nodes at every depth under all top-level nodes. Message nodes
        /// added for empty groups are not value nodes, so they are not counted.
        /// </summary>
        private int CountValidActionItem()
        {
            int totalCount = 0;
            foreach (var node in Items)
            {
                totalCount += CountChildNode(node);
            }
            return totalCount;
        }

        private bool AnyItemChecked()
        {
            // Only top-level nodes are examined. A node counts unless IsChecked is exactly false,
            // so a partial (null) node counts. An empty Items collection gives false.
            foreach (var node in Items)
            {
                if (node.IsChecked != null && !node.IsChecked.Value)
                {
                    continue;
                }
                return true;
            }
            return false;
        }

        private int CountChildNode(TreeNodeViewModel<ActionItemModel> node)
        {
            // Counts the node's direct value children, then adds each child's own count
            // recursively. The node itself is never counted, so a leaf gives 0.
            int total = node.Children.Count(item => item.IsValueNode);
            foreach (var childNode in node.Children)
            {
                total += CountChildNode(childNode);
            }
            return total;
        }

        private Task Process()
        {
            // Nothing happens when there is no controller or its ActionItemList is empty.
            if(_actionsExecutionController == null || _actionsExecutionController.ActionItemList.Count <= 0)
                return Task.CompletedTask;

            _navigationManager.RequestNextScreen();

            return Task.CompletedTask;
        }
        private void InitTreeActionItems()
        {
            Items = new ObservableCollection<TreeNodeViewModel<ActionItemModel>>();
            // Only GroupActionItem entries become top-level nodes; any other entries in the
            // snapshot are skipped.
            foreach(var action in ActionItemList)
            {
                if(action is GroupActionItem group)
                {
                    TreeNodeViewModel<ActionItemModel> newItem = new TreeNodeViewModel<ActionItemModel>(new ActionItemModel(group.Name, group))
                    {
                        IsChecked = group.Checked,
                        IsVisibled = group.IsVisibled,
                        IsExpanded = false
                    };

                    // Keeps the group's IsEnabled in step with its checkbox, and a partial (null)
                    // state maps to false. The handler is subscribed after the initializer, so the
                    // initial IsChecked is not pushed back into the group.
                    newItem.PropertyChanged += (sender, evt) =>
                    {
                        if (evt.PropertyName == "IsChecked")
                        {
                            group.IsEnabled = (sender as TreeNodeViewModel<ActionItemModel>).IsChecked ?? false;
                        }
                    };
                    Items.Add(newItem);
                    InitChildNode(newItem, group);
                }
            }
        }

        /// <summary>
        /// Builds nodes for a group's children depth-first. Child groups recurse and stay non-value
        /// nodes; only leaf actions become value nodes.
        /// </summary>
        private void InitChildNode(TreeNodeViewModel<ActionItemModel> node, GroupActionItem group)
        {
            foreach (var action in group.Children)
            {
                TreeNodeViewModel<ActionItemModel> newItem = new TreeNodeViewModel<ActionItemModel>(new ActionItemModel(action.ToString(), action))
                {
                    IsChecked = action.Checked,
                    IsVisibled = action.IsVisibled
                };

                node.AddChild(newItem);
                // Applies the same mirroring as for groups. It is attached before the forced
                // uncheck below, so that change can also reach action.IsEnabled.
                newItem.PropertyChanged += (sender, evt) =>
                {
                    if (evt.PropertyName == "IsChecked")
                    {
                        action.IsEnabled = (sender as TreeNodeViewModel<ActionItemModel>).IsChecked ?? false;
                    }
                };

                if (action is GroupActionItem childGroup)
                {
                    InitChildNode(newItem, childGroup);
                    continue;
                }
                // A leaf under an unchecked parent starts unchecked even when its own action is
                // checked.
                if(node.IsChecked == false)
                {
                    newItem.IsChecked = false;
                }
                newItem.IsValueNode = true;
            }
        }

        /// <summary>
        /// For each top-level node, the loop marks empty groups in its subtree, replaces its
        /// children with a message if none of them is enabled, and then derives the node's own
        /// check state from its children.
        /// </summary>
        private void ProcessEmptyGroup()
        {
            foreach (var node in Items)
            {
                MapEmptyMessage(node);
                // True when the node has children and none of them is enabled, for example when
                // MapEmptyMessage has disabled them all.
                bool noItemFound = node.Children.Count(child => child.IsEnabled) == 0 && node.Children.Count() > 0;
                if (noItemFound)
                {
                    AddEmptyNode(node);
                }
                InitNodeCheck(node);
            }
        }

        /// <summary>
        /// Replaces all of the node's children with a single disabled, non-value message node that
        /// carries no action item. The message is the group's EmptyDataMsg, or else built from its
        /// name: a group named Logs gives No Logs found. A node without a group gives No data
        /// found.
        /// </summary>
        private TreeNodeViewModel<ActionItemModel> AddEmptyNode(TreeNodeViewModel<ActionItemModel> node)
        {
            string emptyMessage = "No data found";
            if (node.Data != null && node.Data.GetActionItem() is GroupActionItem group)
            {
                emptyMessage = String.IsNullOrEmpty(group.EmptyDataMsg) ? "No " + group.Name + " found" : group.EmptyDataMsg;
            }
            node.Children.Clear();
            TreeNodeViewModel<ActionItemModel> newItem = node.AddChild(new ActionItemModel(emptyMessage, null));
            newItem.IsValueNode = false;
            newItem.IsEnabled = false;
            return newItem;
        }

        private void InitNodeCheck(TreeNodeViewModel<ActionItemModel> node)
        {
            // A disabled node is always shown unchecked, whatever its children hold.
            if (!node.IsEnabled)
            {
                node.SingleCheck(false);
                return;
            }
            bool allAreChecked = true;
            bool someAreChecked = false;
            foreach (var child in node.Children)
            {
                if (!child.IsEnabled)
                    continue;

                // Disabled children are ignored; a partial child counts as checked and as not
                // checked.
                if(child.IsChecked != false)
                {
                    someAreChecked = true;
                }
                if (child.IsChecked != true)
                {
                    allAreChecked = false;
                }
            }
            // Example: enabled children that are checked and partial set someAreChecked to true
            // and allAreChecked to false, so the node becomes partial (null).
            if(allAreChecked && someAreChecked)
            {
                // Not taken when there are no enabled children, which leaves the node unchecked.
                node.SingleCheck(true);
            }
            else if(someAreChecked)
            {
                node.SingleCheck(null);
            }
            else
            {
                node.SingleCheck(false);
            }
        }

        /// <summary>
        /// Walks the non-value nodes depth-first, looking for groups that ended up with no
        /// children.
        /// </summary>
        private void MapEmptyMessage(TreeNodeViewModel<ActionItemModel> node)
        {
            if (node.IsValueNode)
                return;

            // A childless group is unchecked and given a message node, and then disabling spreads
            // upward.
            if(node.Children.Count() == 0 && node.Data != null && node.Data.GetActionItem() is GroupActionItem group)
            {
                node.IsChecked = false;
                TreeNodeViewModel<ActionItemModel> emptyNode = AddEmptyNode(node);
                emptyNode.IsEnabled = false;
                // The walk starts at the emptied group (the message node's parent). It disables
                // each node and moves to its parent, stopping at the root or when that parent
                // still has an enabled child. For A > B > C with C empty: C is disabled, B is
                // disabled only if all of B's children are disabled, and A likewise.
                TreeNodeViewModel<ActionItemModel> parentNode = emptyNode.Parent;
                while(parentNode != null)
                {
                    parentNode.IsEnabled = false;
                    parentNode = parentNode.Parent;
                    var children = parentNode?.Children;
                    if (children == null || children.Count(item => item.IsEnabled) > 0) break;
                }
                // Returning here skips the recursion, since the group's only child is now the
                // message node.
                return;
            }

            foreach(var child in node.Children)
            {
                MapEmptyMessage(child);
            }
        }
        #endregion
        #region CheckBox Control
        public ICommand CheckAction
        {
            get
            {
                // The command is cached like ProcessCommand.
                return _checkAction ?? (_checkAction = new MVVMCommand<TreeNodeViewModel<ActionItemModel>>(ExecuteCheckAction));
            }
        }

        /// <summary>
        /// Copies the clicked node's checkbox into its action's IsEnabled and then does the same
        /// for every descendant. IsChecked must be non-null on all of these nodes, because .Value
        /// on a null state throws InvalidOperationException. IsNoDataFound is re-evaluated even
        /// when the parameter is null.
        /// </summary>
        private async Task ExecuteCheckAction(TreeNodeViewModel<ActionItemModel> actionItem)
        {
            if (actionItem != null)
            {
                actionItem.Data.IsEnabled = actionItem.IsChecked.Value;
                if (actionItem.Children != null)
                {
                    SetChildrenStatusRecursive(actionItem.Children);
                }
            }
            IsNoDataFound = !AnyItemChecked();
        }
        #endregion
        #region Selected Path
        public ICommand SelectPathAction
        {
            get
            {
                return _selectPathAction ?? (_selectPathAction = new MVVMCommand<TreeNodeViewModel<ActionItemModel>>(ExecuteSelectPathAction));
            }
        }

        /// <summary>
        /// A cancelled folder dialog or a null node leaves everything unchanged.
        /// </summary>
        private async Task ExecuteSelectPathAction(TreeNodeViewModel<ActionItemModel> actionItem)
        {
            if (actionItem != null)
            {
                string? folderPath = PickFolder();
                if(folderPath != null)
                {
                    ///移除之前的自定義清除
                    int insertPos = _actionsExecutionController.ActionItemList.Count;
                    // Removing the previous folder's sub-items first shifts the folder back to
                    // where they began, so its index is where the new items go. Example: [a, b,
                    // s1, s2, F, c] becomes [a, b, F, c], insertPos is 2, and the final list is
                    // [a, b, s1', s2', F', c]. With no earlier pick, the new items are appended.
                    if (_selectFolder != null)
                    {
                        foreach (var item in _selectFolder.GetSubItems())
                        {
                            _actionsExecutionController.ActionItemList.Remove(item);
                        }
                        insertPos = _actionsExecutionController.ActionItemList.IndexOf(_selectFolder);
                        _actionsExecutionController.ActionItemList.Remove(_selectFolder);
                    }
                    ///建立新的自定義路徑清除
                    _selectFolder = new FolderItem()
                    {
                        Path = folderPath,
                        Name = "installation directory",
                        IsInstallFolder = true,
                        Action = ActionType.Remove,
                        LogChannel = LogChannels.None
                    };
                    ActionItemModel newItem = new ActionItemModel(_selectFolder.Name, _selectFolder);
                    TreeNodeViewModel<ActionItemModel> newChildItem = new TreeNodeViewModel<ActionItemModel>(newItem);
                    // The clicked node now stands for the custom folder and becomes an enabled,
                    // checked value node, so the count below includes it.
                    actionItem.ReplaceData(newItem);
                    actionItem.IsEnabled = true;
                    actionItem.IsChecked = true;
                    actionItem.IsValueNode = true;
                    SelectPathButtonText = "Change Path";
                    IsPathSelected = true;
                    foreach(var item in _selectFolder.GetSubItems())
                    {
                        // Sub-items go in before the folder itself, which keeps the layout that
                        // the removal step above relies on.
                        _actionsExecutionController.ActionItemList.Insert(insertPos++, item);
                    }
                    _actionsExecutionController.ActionItemList.Insert(insertPos, _selectFolder);
                    // This counts value nodes rather than checked nodes, so picking a folder
                    // clears the no-data state even if nothing else was found.
                    IsNoDataFound = CountValidActionItem() == 0;

                    // Raised for Items so that bindings on the tree re-read it.
                    OnPropertyChanged(nameof(Items));
                }
            }
        }

        private void SetChildrenStatusRecursive(ObservableCollection<TreeNodeViewModel<ActionItemModel>> treeNodes)
        {
            // A null collection ends the recursion.
            if (treeNodes == null)
                return;
            foreach(var node in treeNodes)
            {
                node.Data.IsEnabled = node.IsChecked.Value;
                SetChildrenStatusRecursive(node.Children);
            }
        }
        #endregion
        #region Select Folder
        /// <summary>
        /// Shows a single-folder picker opened at Program Files. It returns the chosen path, or
        /// null when the dialog is not confirmed.
        /// </summary>
        private string? PickFolder()
        {
            CommonOpenFileDialog dialog = new CommonOpenFileDialog
            {
                IsFolderPicker = true,
                Title = "Northwind",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                EnsurePathExists = true,
                Multiselect = false
            };
            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                return dialog.FileName;
            }
            return null;
        }
        #endregion
    }
}
