using System.Windows;

namespace EcView.Dialogs
{
    /// <summary>
    /// edits a process variable (VariableEditDialogViewModel)
    /// </summary>
    public partial class VariableEditDialog : Window
    {
        public VariableEditDialog()
        {
            InitializeComponent();
        }
    }
}
