using System.Windows;
using EcViewModel.DialogsVM;

namespace EcView.Dialogs
{
    /// <summary>
    /// lists the ESI files per vendor and adds, deletes and exports them (EditEsiFilesDialogViewModel)
    /// </summary>
    public partial class EditEsiFilesDialog : Window
    {
        public EditEsiFilesDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// the tree selects one item: a selected file becomes the view model's selection, a vendor
        /// node selects no file
        /// </summary>
        private void FilesSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var vm = DataContext as EditEsiFilesDialogViewModel;
            if (vm != null)
                vm.SelectedFiles = e.NewValue is EditEsiFilesDialogFile ? new[] { e.NewValue } : new object[0];
        }
    }
}
