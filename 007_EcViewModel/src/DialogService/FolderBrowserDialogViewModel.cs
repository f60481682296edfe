namespace EcViewModel.DialogService
{
    /// <summary>
    /// Settings and result of the folder dialog that IDialogService shows.
    /// </summary>
    public class FolderBrowserDialogViewModel
    {
        public string Description { get; set; }

        public string SelectedPath { get; set; }
    }
}
