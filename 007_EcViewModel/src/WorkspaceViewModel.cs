namespace EcViewModel
{
    /// <summary>
    /// A tab of the main dialog. The tab's name is its DisplayName.
    /// </summary>
    public abstract class WorkspaceViewModel : ViewModelBase
    {
        protected WorkspaceViewModel(MainDialogViewModel mainViewModel)
        {
            MainViewModel = mainViewModel;
        }

        public MainDialogViewModel MainViewModel { get; private set; }
    }
}
