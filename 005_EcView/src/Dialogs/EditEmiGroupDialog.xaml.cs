using System.Windows;

namespace EcView.Dialogs
{
    /// <summary>
    /// edits name, description and type of an EMI group (EditEmiGroupDialogViewModel)
    /// </summary>
    public partial class EditEmiGroupDialog : Window
    {
        public EditEmiGroupDialog()
        {
            InitializeComponent();
        }
    }
}
