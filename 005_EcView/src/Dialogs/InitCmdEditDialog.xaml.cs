using System.Windows;
using EcViewModel.DialogsVM;

namespace EcView.Dialogs
{
    /// <summary>
    /// edits a CoE init command, chosen from the object dictionary or typed in (InitCmdEditDialogViewModel)
    /// </summary>
    public partial class InitCmdEditDialog : Window
    {
        public InitCmdEditDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// the selected dictionary entry fills index, value and comment through the view model
        /// </summary>
        private void DictionarySelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var vm = DataContext as InitCmdEditDialogViewModel;
            if (vm != null)
                vm.SelectedItem = e.NewValue;
        }
    }
}
