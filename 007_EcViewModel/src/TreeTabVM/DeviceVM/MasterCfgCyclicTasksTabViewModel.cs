namespace EcViewModel.TreeTabVM.DeviceVM
{
    /// <summary>
    /// The tab of the master's cyclic tasks configuration.
    /// </summary>
    public class MasterCfgCyclicTasksTabViewModel : NodeTabViewModel
    {
        public MasterCfgCyclicTasksTabViewModel(MainDialogViewModel mainViewModel, string key, ViewModelBase item, string displayName)
            : base(mainViewModel, key, item, displayName)
        {
        }
    }
}
