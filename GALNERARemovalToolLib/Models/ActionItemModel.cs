/*
 * Wraps an optional ActionItem for display, forwarding the name and enabled state to it when one
 * is present and falling back to a stored name otherwise.
 */
namespace GALNERARemovalToolLib.Models
{
    /// <summary>
    /// This is an abstraction class about the models displayed in UI.
    /// It is being deprecated.
    /// </summary>
    public class ActionItemModel
    {
        private ActionItem _actionItem;
        private string _name;

        public ActionItemModel(string name, ActionItem action = null)
        {
            _name = name;
            _actionItem = action;
        }

        /// <summary>
        /// Unlike the name constructor, this one disables the wrapped item. If that item has a
        /// Parent, though, ActionItem.IsEnabled keeps reporting the parent's state.
        /// </summary>
        public ActionItemModel(ActionItem action = null)
        {
            _actionItem = action;
            if (_actionItem != null)
                _actionItem.IsEnabled = false;
        }

        public string Name
        {
            get
            {
                // Once an item is wrapped, its ToString wins, so a value assigned to Name is never
                // shown.
                if (_actionItem != null)
                    return _actionItem.ToString();
                
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public bool IsEnabled
        {
            get 
            { 
                // Reads false with no wrapped item, and the setter below then has no effect.
                return _actionItem != null && _actionItem.IsEnabled; 
            }
            set
            {
                if (_actionItem != null)
                {
                    _actionItem.IsEnabled = value;
                }
            }
        }

        public bool IsInstallationItem
        {
            get
            {
                if (_actionItem != null && _actionItem is FolderItem folder)
                {
                    return folder.IsInstallFolder;
                }

                return false;
            }
        }

        public ActionItem GetActionItem()
        {
            return _actionItem;
        }

    }
}
