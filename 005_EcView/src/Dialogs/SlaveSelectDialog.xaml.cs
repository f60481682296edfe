using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using EcViewModel.DialogsVM;

namespace EcView.Dialogs
{
    /// <summary>
    /// selects a slave (or module) from the ESI catalogue: vendor, group, device
    /// (SlaveSelectDialogViewModel)
    /// </summary>
    public partial class SlaveSelectDialog : Window
    {
        public SlaveSelectDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// the selected tree node becomes the view model's selection; only a device node enables OK
        /// </summary>
        private void DevicesSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var vm = DataContext as SlaveSelectDialogViewModel;
            if (vm != null)
                vm.SelectedDevices = e.NewValue != null ? new List<object> { e.NewValue } : null;
        }

        /// <summary>
        /// a double click on a device works as OK
        /// </summary>
        private void DevicesMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var vm = DataContext as SlaveSelectDialogViewModel;
            if (vm != null && vm.SelectedDevice != null && vm.OkCommand.CanExecute(null))
                vm.OkCommand.Execute(null);
        }
    }
}
