using System.Windows;

namespace EcView.Dialogs
{
    /// <summary>
    /// edits name, data type and count of a trace variable (TraceVariableEditDialogViewModel)
    /// </summary>
    public partial class TraceVariableEditDialog : Window
    {
        public TraceVariableEditDialog()
        {
            InitializeComponent();
        }
    }
}
