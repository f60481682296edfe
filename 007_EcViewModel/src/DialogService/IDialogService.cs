using System.Windows;

namespace EcViewModel.DialogService
{
    /// <summary>
    /// Shows dialogs for view models, owned by the window that shows the owner view model.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Shows the window mapped to the view model modally; the view model closes it with its
        /// RequestClose event.
        /// </summary>
        bool? ShowDialog(object ownerViewModel, object viewModel);

        MessageBoxResult ShowMessageBox(object ownerViewModel, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon);

        bool ShowOpenFileDialog(object ownerViewModel, IOpenFileDialog openFileDialog);

        bool ShowSaveFileDialog(object ownerViewModel, ISaveFileDialog saveFileDialog);

        bool ShowFolderBrowserDialog(object ownerViewModel, FolderBrowserDialogViewModel folderBrowserDialog);
    }
}
