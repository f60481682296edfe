using System.Windows;

namespace EcView.Dialogs
{
    /// <summary>
    /// compares the configured slaves with the slaves found on the bus (MasterDiffDialogViewModel); differences in the item colour
    /// </summary>
    public partial class MasterDiffDialog : Window
    {
        public MasterDiffDialog()
        {
            InitializeComponent();
        }
    }
}
