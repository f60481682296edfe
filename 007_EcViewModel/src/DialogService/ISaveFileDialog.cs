namespace EcViewModel.DialogService
{
    /// <summary>
    /// Adds no members. Its type alone marks a save dialog for DialogService.
    /// </summary>
    public interface ISaveFileDialog : IFileDialog
    {
    }
}
