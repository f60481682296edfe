using System.Windows;

namespace EcView.Dialogs
{
    /// <summary>
    /// edits cycle time and comment of a cyclic task (CyclicTaskEditDialogViewModel)
    /// </summary>
    public partial class CyclicTaskEditDialog : Window
    {
        public CyclicTaskEditDialog()
        {
            InitializeComponent();
        }
    }
}
