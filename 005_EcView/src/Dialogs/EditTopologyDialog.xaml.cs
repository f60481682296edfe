using System.Windows;

namespace EcView.Dialogs
{
    /// <summary>
    /// shows the bus topology: each slave with its ports and the slave connected to each (EditTopologyDialogViewModel)
    /// </summary>
    public partial class EditTopologyDialog : Window
    {
        public EditTopologyDialog()
        {
            InitializeComponent();
        }
    }
}
