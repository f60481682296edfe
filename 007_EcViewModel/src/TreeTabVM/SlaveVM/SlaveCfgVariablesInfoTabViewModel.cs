namespace EcViewModel.TreeTabVM.SlaveVM
{
    /// <summary>
    /// The tab of the slave's variables information.
    /// </summary>
    public class SlaveCfgVariablesInfoTabViewModel : NodeTabViewModel
    {
        public SlaveCfgVariablesInfoTabViewModel(MainDialogViewModel mainViewModel, string key, ViewModelBase item, string displayName)
            : base(mainViewModel, key, item, displayName)
        {
        }
    }
}
