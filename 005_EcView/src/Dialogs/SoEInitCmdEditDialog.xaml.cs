using System.Windows;
using EcViewModel.DialogsVM;

namespace EcView.Dialogs
{
    /// <summary>
    /// edits a SoE init command, chosen from the IDN list or typed in (SoEInitCmdEditDialogViewModel)
    /// </summary>
    public partial class SoEInitCmdEditDialog : Window
    {
        public SoEInitCmdEditDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// the selected dictionary entry fills index, value and comment through the view model
        /// </summary>
        private void DictionarySelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var vm = DataContext as SoEInitCmdEditDialogViewModel;
            if (vm != null)
                vm.SelectedItem = e.NewValue;
        }
    }
}
