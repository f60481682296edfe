using System.Windows;

namespace EcView.Dialogs
{
    /// <summary>
    /// lists the slaves that may replace the selected one (ChangeSlaveDialogViewModel)
    /// </summary>
    public partial class ChangeSlaveDialog : Window
    {
        public ChangeSlaveDialog()
        {
            InitializeComponent();
        }
    }
}
