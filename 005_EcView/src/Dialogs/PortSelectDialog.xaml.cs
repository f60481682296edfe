using System.Windows;

namespace EcView.Dialogs
{
    /// <summary>
    /// selects the parent port a slave is connected to (PortSelectDialogViewModel)
    /// </summary>
    public partial class PortSelectDialog : Window
    {
        public PortSelectDialog()
        {
            InitializeComponent();
        }
    }
}
