namespace EcViewModel.TreeTabVM.SlaveVM
{
    /// <summary>
    /// The tab of the slave's cyclic tasks configuration.
    /// </summary>
    public class SlaveCfgCyclicTasksTabViewModel : NodeTabViewModel
    {
        public SlaveCfgCyclicTasksTabViewModel(MainDialogViewModel mainViewModel, string key, ViewModelBase item, string displayName)
            : base(mainViewModel, key, item, displayName)
        {
        }
    }
}
