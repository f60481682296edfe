namespace EcViewModel.TreeTabVM.SlaveVM
{
    /// <summary>
    /// The tab of the slave's variables information.
    /// </summary>
    public class SlaveCfgVariablesInfoTabViewModel : WorkspaceViewModel
    {
        public SlaveCfgVariablesInfoTabViewModel(MainDialogViewModel mainViewModel)
            : base(mainViewModel)
        {
        }
    }
}
