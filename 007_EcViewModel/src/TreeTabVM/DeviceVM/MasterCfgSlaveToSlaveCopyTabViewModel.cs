namespace EcViewModel.TreeTabVM.DeviceVM
{
    /// <summary>
    /// The tab of the master's slave-to-slave copy configuration.
    /// </summary>
    public class MasterCfgSlaveToSlaveCopyTabViewModel : NodeTabViewModel
    {
        public MasterCfgSlaveToSlaveCopyTabViewModel(MainDialogViewModel mainViewModel, string key, ViewModelBase item, string displayName)
            : base(mainViewModel, key, item, displayName)
        {
        }
    }
}
