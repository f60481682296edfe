namespace EcViewModel.DialogService
{
    public class OpenFileDialogViewModel : IOpenFileDialog
    {
        public string FileName { get; set; }

        /// <summary>
        /// DialogService writes this only when the user confirms. Otherwise it keeps its prior
        /// value, null by default.
        /// </summary>
        public string[] FileNames { get; set; }

        public string Filter { get; set; }

        public string InitialDirectory { get; set; }

        public string Title { get; set; }

        public bool Multiselect { get; set; }
    }
}
