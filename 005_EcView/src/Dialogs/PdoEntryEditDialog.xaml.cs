using System.Windows;

namespace EcView.Dialogs
{
    /// <summary>
    /// edits one PDO entry (PdoEntryEditDialogViewModel)
    /// </summary>
    public partial class PdoEntryEditDialog : Window
    {
        public PdoEntryEditDialog()
        {
            InitializeComponent();
        }
    }
}
