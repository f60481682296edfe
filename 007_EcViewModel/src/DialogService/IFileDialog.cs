namespace EcViewModel.DialogService
{
    /// <summary>
    /// Settings and result of a file dialog that IDialogService shows.
    /// </summary>
    public interface IFileDialog
    {
        string FileName { get; set; }

        string Filter { get; set; }

        string InitialDirectory { get; set; }

        string Title { get; set; }
    }
}
