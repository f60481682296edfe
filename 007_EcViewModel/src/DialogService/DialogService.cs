using System;
using System.Linq;
using System.Windows;

namespace EcViewModel.DialogService
{
    /// <summary>
    /// Shows the windows that IWindowViewModelMappings names for dialog view models, and the
    /// message boxes and file dialogs of WPF and Windows Forms.
    /// </summary>
    public class DialogService : IDialogService
    {
        public bool? ShowDialog(object ownerViewModel, object viewModel)
        {
            // The mapped window type needs a public parameterless constructor, or CreateInstance
            // throws.
            Type windowType = ServiceLocator.Resolve<IWindowViewModelMappings>().GetWindowTypeFromViewModelType(viewModel.GetType());
            var window = (Window)Activator.CreateInstance(windowType);
            window.DataContext = viewModel;
            window.Owner = FindOwnerWindow(ownerViewModel);

            var closable = viewModel as ViewModelBase;
            // The handler is kept in a variable so that the finally block can remove the same
            // delegate instance.
            EventHandler close = (sender, args) => window.Close();
            if (closable != null)
                closable.RequestClose += close;
            try
            {
                // This blocks until the window closes. The finally block then unhooks
                // RequestClose, so a later request cannot call Close on a closed window, and the
                // view model keeps no reference to it.
                return window.ShowDialog();
            }
            finally
            {
                if (closable != null)
                    closable.RequestClose -= close;
            }
        }

        public MessageBoxResult ShowMessageBox(object ownerViewModel, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            Window owner = FindOwnerWindow(ownerViewModel);
            // Without an owner window the message box is shown unowned rather than failing.
            return owner != null
                ? MessageBox.Show(owner, messageBoxText, caption, button, icon)
                : MessageBox.Show(messageBoxText, caption, button, icon);
        }

        public bool ShowOpenFileDialog(object ownerViewModel, IOpenFileDialog openFileDialog)
        {
            // Null view model values are passed as empty strings.
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                FileName = openFileDialog.FileName ?? "",
                Filter = openFileDialog.Filter ?? "",
                InitialDirectory = openFileDialog.InitialDirectory ?? "",
                Title = openFileDialog.Title ?? "",
                Multiselect = openFileDialog.Multiselect
            };
            // ShowDialog returns a nullable bool, and both false and null count as cancel. On
            // cancel the view model keeps its own values.
            if (dialog.ShowDialog(FindOwnerWindow(ownerViewModel)) != true)
                return false;
            openFileDialog.FileName = dialog.FileName;
            // FileNames is written only here, on confirm, so it stays as it was after a cancel.
            openFileDialog.FileNames = dialog.FileNames;
            return true;
        }

        public bool ShowSaveFileDialog(object ownerViewModel, ISaveFileDialog saveFileDialog)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                FileName = saveFileDialog.FileName ?? "",
                Filter = saveFileDialog.Filter ?? "",
                InitialDirectory = saveFileDialog.InitialDirectory ?? "",
                Title = saveFileDialog.Title ?? ""
            };
            if (dialog.ShowDialog(FindOwnerWindow(ownerViewModel)) != true)
                return false;
            saveFileDialog.FileName = dialog.FileName;
            return true;
        }

        public bool ShowFolderBrowserDialog(object ownerViewModel, FolderBrowserDialogViewModel folderBrowserDialog)
        {
            // A Windows Forms dialog, disposed by the using block. Unlike the other dialogs it is
            // shown without an owner window.
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.Description = folderBrowserDialog.Description ?? "";
                dialog.SelectedPath = folderBrowserDialog.SelectedPath ?? "";
                // Only OK counts. Any other result leaves SelectedPath on the view model
                // untouched.
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return false;
                folderBrowserDialog.SelectedPath = dialog.SelectedPath;
                return true;
            }
        }

        /// <summary>
        /// The window whose data context is the owner view model, else the active window of the
        /// application; null where WPF has no application (a host program).
        /// </summary>
        private static Window FindOwnerWindow(object ownerViewModel)
        {
            if (Application.Current == null)
                return null;
            // The window list is copied once, so that all three lookups read the same set.
            var windows = Application.Current.Windows.OfType<Window>().ToList();
            // The order of preference is: data context match, then the active window, then the
            // main window. The main window may itself be null.
            return windows.FirstOrDefault(w => w.DataContext == ownerViewModel)
                   ?? windows.FirstOrDefault(w => w.IsActive)
                   ?? Application.Current.MainWindow;
        }
    }
}
