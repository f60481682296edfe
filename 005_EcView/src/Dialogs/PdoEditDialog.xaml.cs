using System.Windows;

namespace EcView.Dialogs
{
    /// <summary>
    /// edits name, index, flags, sync manager, excludes and entries of a PDO (PdoEditDialogViewModel)
    /// </summary>
    public partial class PdoEditDialog : Window
    {
        public PdoEditDialog()
        {
            InitializeComponent();
        }
    }
}
