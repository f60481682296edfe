using System.Windows;

namespace EcView.Dialogs
{
    /// <summary>
    /// shows that an action runs (ProgressDialogViewModel); the view model closes it when the
    /// action ends, Cancel closes it at once
    /// </summary>
    public partial class ProgressDialog : Window
    {
        public ProgressDialog()
        {
            InitializeComponent();
        }
    }
}
