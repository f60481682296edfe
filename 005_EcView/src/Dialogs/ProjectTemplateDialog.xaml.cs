using System.Windows;

namespace EcView.Dialogs
{
    /// <summary>
    /// edits the project template settings of ProjectTemplateDialogViewModel
    /// </summary>
    public partial class ProjectTemplateDialog : Window
    {
        public ProjectTemplateDialog()
        {
            InitializeComponent();
        }
    }
}
