/*
 * Code-behind for the log message view. When the DataContext changes, it passes the new context to
 * the "vmAccess" ObjectDataProvider in the control's resources. If that context is a
 * MessageWindowViewModel, it also sets the log grid's column headers from the view model's
 * language manager.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using EcResources;
using EcViewModel;

namespace EcView
{
    public partial class MessageWindowView : UserControl
    {
        public MessageWindowView()
        {
            InitializeComponent();
        }

        private void MsgWindowDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // explicit binding of resource with the viewmodel
            var resource = this.Resources["vmAccess"] as ObjectDataProvider;
            if (resource == null)
                return;
            // This runs before the type check, so the provider follows any new context, including
            // null.
            resource.ObjectInstance = DataContext;
            var vm = DataContext as MessageWindowViewModel;
            if (vm == null)
                return;
            // create a localized list header
            foreach (var col in _gridLogEntries.Columns)
            {
                // Key matching is exact and case-sensitive, and columns with other keys keep their
                // existing headers.
                if (col.Key.Equals("LogLevel"))
                    col.HeaderText = vm.LangMan[LangResourceIds.MsgLogLevel].Text;
                if (col.Key.Equals("Time"))
                    col.HeaderText = vm.LangMan[LangResourceIds.MsgTimestamp].Text;
                if (col.Key.Equals("Message"))
                    col.HeaderText = vm.LangMan[LangResourceIds.MsgMessage].Text;
            }
        }
    }
}
