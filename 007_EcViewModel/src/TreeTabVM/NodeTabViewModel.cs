namespace EcViewModel.TreeTabVM
{
    /// <summary>
    /// A configuration or diagnosis tab of the selected tree node: it shows the node's view model
    /// of one entry (DeviceViewModel.ViewModels, SlaveViewModel.ViewModels), named by its text.
    /// </summary>
    public class NodeTabViewModel : WorkspaceViewModel
    {
        public NodeTabViewModel(MainDialogViewModel mainViewModel, string key, ViewModelBase item, string displayName)
            : base(mainViewModel)
        {
            Key = key;
            Item = item;
            DisplayName = displayName;
        }

        /// <summary>
        /// The entry's key in the node's ViewModels ("General", "Pdos", "GeneralDiag", ...).
        /// </summary>
        public string Key { get; private set; }

        /// <summary>
        /// The node's view model that the tab shows (its view comes from a DataTemplate).
        /// </summary>
        public ViewModelBase Item { get; private set; }

        /// <summary>
        /// The tab becomes the active view: its item is activated.
        /// </summary>
        public override void OnActivation()
        {
            Item.OnActivation();
        }

        public override void OnRefresh()
        {
            Item.OnRefresh();
        }
    }
}
