using System.Windows;

namespace EcView.Dialogs
{
    /// <summary>
    /// lets the user pick one of the master units of SelectMasterUnitDialogViewModel
    /// </summary>
    public partial class SelectMasterUnitDialog : Window
    {
        public SelectMasterUnitDialog()
        {
            InitializeComponent();
        }
    }
}
