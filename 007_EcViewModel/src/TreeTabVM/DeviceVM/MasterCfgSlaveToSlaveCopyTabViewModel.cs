namespace EcViewModel.TreeTabVM.DeviceVM
{
    /// <summary>
    /// The tab of the master's slave-to-slave copy configuration.
    /// </summary>
    public class MasterCfgSlaveToSlaveCopyTabViewModel : WorkspaceViewModel
    {
        public MasterCfgSlaveToSlaveCopyTabViewModel(MainDialogViewModel mainViewModel)
            : base(mainViewModel)
        {
        }
    }
}
