using System.Windows;

namespace EcView.Dialogs
{
    /// <summary>
    /// lets the user pick the export format of ExportVariablesDialogViewModel
    /// </summary>
    public partial class ExportVariablesDialog : Window
    {
        public ExportVariablesDialog()
        {
            InitializeComponent();
        }
    }
}
