namespace EcViewModel.TreeTabVM.DeviceVM
{
    /// <summary>
    /// The tab of the master's performance diagnosis.
    /// </summary>
    public class MasterDiagPerformanceTabViewModel : NodeTabViewModel
    {
        public MasterDiagPerformanceTabViewModel(MainDialogViewModel mainViewModel, string key, ViewModelBase item, string displayName)
            : base(mainViewModel, key, item, displayName)
        {
        }
    }
}
