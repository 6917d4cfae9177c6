/*
 * Wraps a TreeNode tree as a matching tree of view models for a tri-state checkbox tree. Checking
 * a node pushes the value down to its enabled descendants and recomputes each ancestor as checked,
 * unchecked or indeterminate. Disabling a node disables its whole subtree, and an ancestor is
 * disabled once none of its children remain enabled. The AddChild and RemoveChild methods change
 * the TreeNode and the view model Children together, and set or clear Parent, so the two trees
 * stay in step.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using GALNERARemovalToolLib.DataStructure;

namespace GALNERARemovalToolLib.ViewModels
{
    public class TreeNodeViewModel<T> : BaseViewModel
    {
        #region Field

        private TreeNode<T> _node;

        private ObservableCollection<TreeNodeViewModel<T>> _children;

        /// <summary>
        /// Null for roots. It is set by the parent's constructor and by AddChild, and cleared by
        /// RemoveChild; the upward recursions stop at null.
        /// </summary>
        public TreeNodeViewModel<T> Parent;

        private ICommand _toggleExpanderCommand;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds child view models recursively, each linked to this parent so check changes
        /// propagate upward.
        /// </summary>
        public TreeNodeViewModel(TreeNode<T> node)
        {
            _node = node;

            _children = new ObservableCollection<TreeNodeViewModel<T>>();
            foreach (var child in _node.Children)
            {
                _children.Add(new TreeNodeViewModel<T>(child) { Parent = this });
            }
        }

        /// <summary>
        /// Creates a new single node with no children and no Parent.
        /// </summary>
        public TreeNodeViewModel(T data)
        {
            _children = new ObservableCollection<TreeNodeViewModel<T>>();
            _node = new TreeNode<T>(data);
        }

        #endregion

        #region Properties

        public TreeNode<T> Node => _node;

        public T Data => _node.Data;

        public ObservableCollection<TreeNodeViewModel<T>> Children => _children;

        /// <summary>
        /// Null when Data is null.
        /// </summary>
        public string DisplayName => _node.Data?.ToString();
        
        

        #endregion

        #region --- IsChecked ---

        public ICommand ToggleExpanderCommand =>
            _toggleExpanderCommand ??= new MVVMCommand(() => ToggleExpander());

        /// <summary>
        /// Three states: null means indeterminate (some children checked), true and false are
        /// ordinary.
        /// </summary>
        private bool? _isChecked = false;
        private bool _isEnabled = true;
        private bool _isExpanded = true;
        private bool _isVisibled = true;

        public bool? IsChecked
        {
            get => _isChecked;
            set
            {
                // Ignored while the node is disabled or when the value does not change. The order
                // is: store the value, recompute the ancestors, then push the new value to the
                // descendants.
                if (_isChecked != value && _isEnabled) 
                {
                    SingleCheck(value);
                    ParentRecursiveChecked(Parent);
                    ChildrenRecursiveChecked(_children, _isChecked);
                    OnPropertyChanged(nameof(IsChecked));
                }
            }
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
            }
        }

        /// <summary>
        /// True for a root, meaning a node without a Parent; it says nothing about whether the node
        /// has children.
        /// </summary>
        public bool IsParent
        {
            get => Parent == null;
        }

        /// <summary>
        /// Disabling cascades to every descendant; enabling does not re-enable any children. The
        /// ancestors are recomputed in both cases.
        /// </summary>
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled != value)
                {
                    SingleEnable(value);
                    ChildrenRecursiveEnable(_children, _isEnabled);
                    ParentRecursiveEnable(Parent, _isEnabled);
                    OnPropertyChanged(nameof(IsEnabled));
                }
            }
        }

        #endregion

        /// <summary>
        /// The flip runs on a thread-pool thread, so the IsExpanded notification comes from that
        /// thread.
        /// </summary>
        private async Task ToggleExpander()
        {
            await Task.Run(() =>
            {
                IsExpanded = !IsExpanded;
            });
        }

        public bool IsVisibled
        {
            get => _isVisibled;
            set
            {
                if (_isVisibled != value)
                {
                    _isVisibled = value;
                    OnPropertyChanged(nameof(IsVisibled));
                }
            }
        }

        /// <summary>
        /// Returns early on no change, so the recursions raise notifications only for nodes that
        /// actually change.
        /// </summary>
        private void SingleEnable(bool isEnabled)
        {
            if (_isEnabled == isEnabled)
                return;
            _isEnabled = isEnabled;
            OnPropertyChanged(nameof(IsEnabled));
            
        }

        #region Is Value Node (Not Category Node)
        public bool IsValueNode { get; set; }
        #endregion

        #region Check Tree Func
        /// <summary>
        /// Sets the value and notifies without cascading, even when nothing changed. The recursions
        /// call this instead of the IsChecked setter, so they do not trigger themselves again.
        /// </summary>
        public void SingleCheck(bool? isChecked)
        {
            _isChecked = isChecked;
            OnPropertyChanged(nameof(IsChecked));
        }

        private void ParentRecursiveChecked(TreeNodeViewModel<T>? parent)
        {
            if (parent != null)
            {
                // Examples: children {true, enabled false} give null; {true, disabled false} give
                // true; {false, false} give false. A parent with no children is set to true,
                // because allAreChecked stays true.
                var someAreChecked = false;
                var allAreChecked = true;

                foreach (var child in parent.Children)
                {
                    // An indeterminate child counts as both checked and unchecked, and unchecked
                    // children only count when enabled.
                    if (child.IsChecked == null)
                    {
                        someAreChecked = true;
                        allAreChecked = false;
                    }
                    else
                    {
                        if (child.IsChecked == true)
                        {
                            someAreChecked = true;
                        }
                        else
                        {
                            // 비활성화된 CheckBox 의 Checked 유무는 반영하지 않음..
                            if (child.IsEnabled)
                            {
                                allAreChecked = false;
                            }
                        }
                    }
                }

                // All enabled children checked (or none unchecked) gives checked; a mix or an
                // indeterminate child gives null; otherwise unchecked.
                if (allAreChecked)
                {
                    parent.SingleCheck(true);
                }
                else if (someAreChecked)
                {
                    parent.SingleCheck(null);
                }
                else
                {
                    parent.SingleCheck(false);
                }

                // The same recomputation continues up to the root, one level at a time.
                ParentRecursiveChecked(parent.Parent);
            }
        }

        private void ChildrenRecursiveChecked(ObservableCollection<TreeNodeViewModel<T>>? children,
            bool? isChecked)
        {
            if (children != null)
            {
                foreach (var child in children)
                {
                    // A disabled child keeps its own value, and its whole subtree is left
                    // untouched as well.
                    if (child.IsEnabled)
                    {
                        child.SingleCheck(isChecked);
                        ChildrenRecursiveChecked(child.Children, isChecked);
                    }
                }
            }
        }
        #endregion

        #region Enable Tree Func
        private void ChildrenRecursiveEnable(ObservableCollection<TreeNodeViewModel<T>>? children,
            bool enabled)
        {
            // Enabling returns at once, so only a disable reaches the descendants.
            if (children == null || enabled == true)
                return;
            
            foreach (var child in children)
            {
                child.SingleEnable(enabled);
                ChildrenRecursiveEnable(child.Children, enabled);
            }
        }

        private void ParentRecursiveEnable(TreeNodeViewModel<T>? parent, bool enabled)
        {
            if (parent != null)
            {
                // The parent is enabled only if at least one child is enabled; a parent with no
                // children is disabled. The enabled argument is only passed up the chain.
                bool isEnabled = false;
                foreach (var child in parent.Children)
                {
                    if (child.IsEnabled == true)
                    {
                        isEnabled = child.IsEnabled;
                        break;
                    }
                }
                parent.SingleEnable(isEnabled);
                ParentRecursiveEnable(parent.Parent, enabled);
            }
        }
        #endregion

        #region Utils

        /// <summary>
        /// Creates the node under the underlying TreeNode and marks it as a value node. The check
        /// state of this node is not recomputed.
        /// </summary>
        public TreeNodeViewModel<T> AddChild(T data)
        {
            var child = new TreeNodeViewModel<T>(_node.AddChild(data));
            child.Parent = this;
            child.IsValueNode = true;
            _children.Add(child);
            OnPropertyChanged(nameof(Children));
            return child;
        }

        /// <summary>
        /// Only the underlying data changes; this node and its links stay as they are.
        /// </summary>
        public void ReplaceData(T data)
        {
            _node.Data = data;
            OnPropertyChanged(nameof(Data));
            OnPropertyChanged(nameof(DisplayName));
        }

        /// <summary>
        /// Links both the underlying node and the view model; unlike AddChild(T data), it leaves
        /// IsValueNode as it is.
        /// </summary>
        public TreeNodeViewModel<T> AddChild(TreeNodeViewModel<T> childNode)
        {
            _node.AddChild(childNode.Node);
            childNode.Parent = this;
            _children.Add(childNode);
            OnPropertyChanged(nameof(Children));
            return childNode;
        }

        public bool RemoveChild(TreeNodeViewModel<T> childViewModel)
        {
            // The view model is removed only if the underlying node was removed, so a child that
            // is not found leaves both trees unchanged and returns false.
            if (_node.RemoveChild(childViewModel.Node))
            {
                _children.Remove(childViewModel);
                childViewModel.Parent = null;
                OnPropertyChanged(nameof(Children));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Taken from the underlying node's Depth.
        /// </summary>
        public int Level => _node.Depth;

        #endregion
    }
}
