namespace EcViewModel.TreeTabVM.DeviceVM
{
    /// <summary>
    /// The tab of the master's watch list diagnosis.
    /// </summary>
    public class MasterDiagWatchlistTabViewModel : NodeTabViewModel
    {
        public MasterDiagWatchlistTabViewModel(MainDialogViewModel mainViewModel, string key, ViewModelBase item, string displayName)
            : base(mainViewModel, key, item, displayName)
        {
        }
    }
}
