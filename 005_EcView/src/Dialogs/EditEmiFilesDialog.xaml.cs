using System.Windows;

namespace EcView.Dialogs
{
    /// <summary>
    /// lists the EMI files and adds or deletes them (EditEmiFilesDialogViewModel)
    /// </summary>
    public partial class EditEmiFilesDialog : Window
    {
        public EditEmiFilesDialog()
        {
            InitializeComponent();
        }
    }
}
