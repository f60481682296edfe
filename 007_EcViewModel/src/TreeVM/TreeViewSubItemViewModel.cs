namespace EcViewModel.TreeVM
{
    /// <summary>
    /// A node below the root of the tree (I/O devices, device, slave, slot): it has a context
    /// menu and follows the mode and the language of the main dialog.
    /// </summary>
    public abstract class TreeViewSubItemViewModel : TreeViewItemViewModel
    {
        protected TreeViewSubItemViewModel(TreeViewItemViewModel parent)
            : base(parent)
        {
            ContextMenu = new MenuItemViewModel();
        }

        /// <summary>
        /// The menu shown for this node; filled for the current mode by OnOperationModeSwitch.
        /// </summary>
        public MenuItemViewModel ContextMenu { get; private set; }

        /// <summary>
        /// Called when the main dialog switches between configuration and diagnosis.
        /// </summary>
        public virtual void OnOperationModeSwitch(OperationMode mode)
        {
        }

        public virtual void OnLanguageSwitch()
        {
            ContextMenu.OnLanguageSwitch();
        }

        /// <summary>
        /// Rows of name and value that the main dialog shows as a short info of the node.
        /// </summary>
        /// <summary>
        /// Switches the texts of a context menu of this node to the active language.
        /// </summary>
        protected static void LanguageSwitch(MenuItemViewModel menu)
        {
            menu?.OnLanguageSwitch();
        }

        public virtual string[][] GetShortInfo()
        {
            return new string[0][];
        }

        /// <summary>
        /// Called when the state of the slave behind the node may have changed.
        /// </summary>
        public virtual void UpdateSlaveState()
        {
        }
    }
}
