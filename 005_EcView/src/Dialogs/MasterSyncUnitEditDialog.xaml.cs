using System.Windows;

namespace EcView.Dialogs
{
    /// <summary>
    /// edits one master sync unit (MasterSyncUnitEditDialogViewModel)
    /// </summary>
    public partial class MasterSyncUnitEditDialog : Window
    {
        public MasterSyncUnitEditDialog()
        {
            InitializeComponent();
        }
    }
}
