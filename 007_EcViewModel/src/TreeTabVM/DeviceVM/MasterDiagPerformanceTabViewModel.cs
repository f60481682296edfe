namespace EcViewModel.TreeTabVM.DeviceVM
{
    /// <summary>
    /// The tab of the master's performance diagnosis.
    /// </summary>
    public class MasterDiagPerformanceTabViewModel : WorkspaceViewModel
    {
        public MasterDiagPerformanceTabViewModel(MainDialogViewModel mainViewModel)
            : base(mainViewModel)
        {
        }
    }
}
