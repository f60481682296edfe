namespace EcViewModel.TreeTabVM.DeviceVM
{
    /// <summary>
    /// The tab of the master's trace data configuration.
    /// </summary>
    public class MasterCfgTraceDataTabViewModel : NodeTabViewModel
    {
        public MasterCfgTraceDataTabViewModel(MainDialogViewModel mainViewModel, string key, ViewModelBase item, string displayName)
            : base(mainViewModel, key, item, displayName)
        {
        }
    }
}
