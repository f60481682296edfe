namespace EcViewModel.TreeTabVM.DeviceVM
{
    /// <summary>
    /// The tab of the master's cyclic tasks configuration.
    /// </summary>
    public class MasterCfgCyclicTasksTabViewModel : WorkspaceViewModel
    {
        public MasterCfgCyclicTasksTabViewModel(MainDialogViewModel mainViewModel)
            : base(mainViewModel)
        {
        }
    }
}
