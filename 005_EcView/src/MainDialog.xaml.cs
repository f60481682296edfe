using System.Windows;

namespace EcView
{
    /// <summary>
    /// main window of EcView: hosts MainDialogCtrl, which inherits the window's DataContext
    /// (the MainDialogViewModel that the program sets)
    /// </summary>
    public partial class MainDialog : Window
    {
        public MainDialog()
        {
            InitializeComponent();
        }
    }
}
