namespace EcViewModel.TreeTabVM.SlaveVM
{
    /// <summary>
    /// The tab of the slave's cyclic tasks configuration.
    /// </summary>
    public class SlaveCfgCyclicTasksTabViewModel : WorkspaceViewModel
    {
        public SlaveCfgCyclicTasksTabViewModel(MainDialogViewModel mainViewModel)
            : base(mainViewModel)
        {
        }
    }
}
