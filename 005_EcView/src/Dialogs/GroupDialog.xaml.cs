using System.Windows;

namespace EcView.Dialogs
{
    /// <summary>
    /// edits a slave group: name, sync unit, pinned offsets and hot connect (GroupDialogViewModel)
    /// </summary>
    public partial class GroupDialog : Window
    {
        public GroupDialog()
        {
            InitializeComponent();
        }
    }
}
