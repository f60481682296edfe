using System.Windows;

namespace EcView.Dialogs
{
    /// <summary>
    /// edits the capture file settings: folder, IP address in the name, snapshot count (CaptureFileDialogViewModel)
    /// </summary>
    public partial class CaptureFileDialog : Window
    {
        public CaptureFileDialog()
        {
            InitializeComponent();
        }
    }
}
