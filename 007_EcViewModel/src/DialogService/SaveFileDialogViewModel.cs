namespace EcViewModel.DialogService
{
    public class SaveFileDialogViewModel : ISaveFileDialog
    {
        /// <summary>
        /// ShowSaveFileDialog writes back only this property, and only on confirm.
        /// </summary>
        public string FileName { get; set; }

        public string Filter { get; set; }

        public string InitialDirectory { get; set; }

        public string Title { get; set; }
    }
}
