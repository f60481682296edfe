using System.Windows;

namespace EcView.Dialogs
{
    /// <summary>
    /// cabling analysis result of LineCrossedDialogViewModel; affected slaves are drawn in red
    /// </summary>
    public partial class LineCrossedDialog : Window
    {
        public LineCrossedDialog()
        {
            InitializeComponent();
        }
    }
}
