namespace EcViewModel.TreeTabVM.DeviceVM
{
    /// <summary>
    /// The tab of the master's trace data configuration.
    /// </summary>
    public class MasterCfgTraceDataTabViewModel : WorkspaceViewModel
    {
        public MasterCfgTraceDataTabViewModel(MainDialogViewModel mainViewModel)
            : base(mainViewModel)
        {
        }
    }
}
