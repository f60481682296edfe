namespace EcViewModel.DialogService
{
    public interface IOpenFileDialog : IFileDialog
    {
        bool Multiselect { get; set; }

        /// <summary>
        /// All chosen files when Multiselect is set.
        /// </summary>
        string[] FileNames { get; set; }
    }
}
