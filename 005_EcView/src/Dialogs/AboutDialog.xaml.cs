using System.Windows;

namespace EcView.Dialogs
{
    /// <summary>
    /// about box: product name, version and details of AboutDialogViewModel
    /// </summary>
    public partial class AboutDialog : Window
    {
        public AboutDialog()
        {
            InitializeComponent();
        }
    }
}
