namespace EcViewModel.TreeTabVM.DeviceVM
{
    /// <summary>
    /// The tab of the master's watch list diagnosis.
    /// </summary>
    public class MasterDiagWatchlistTabViewModel : WorkspaceViewModel
    {
        public MasterDiagWatchlistTabViewModel(MainDialogViewModel mainViewModel)
            : base(mainViewModel)
        {
        }
    }
}
