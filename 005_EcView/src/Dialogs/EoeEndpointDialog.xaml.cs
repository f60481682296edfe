using System.Windows;

namespace EcView.Dialogs
{
    /// <summary>
    /// sets up the EoE endpoint of the master (EoeEndpointDialogViewModel)
    /// </summary>
    public partial class EoeEndpointDialog : Window
    {
        public EoeEndpointDialog()
        {
            InitializeComponent();
        }
    }
}
