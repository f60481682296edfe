using System;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Threading;
using EcCore;
using EcResources.Language;
using EcViewModel.DialogService;

namespace EcViewModel.DialogsVM
{
    /// <summary>
    /// Runs an action while a modal progress dialog is shown.
    /// </summary>
    public static class ProgressDialogViewModelHelper
    {
        /// <summary>
        /// Text id of the message that an action was cancelled (this build's own number).
        /// </summary>
        public const int CancelledTextId = 95701;

        /// <summary>
        /// Returns false when the user cancelled; showCancelMessage then tells the user. An
        /// exception of the action is thrown again here.
        /// </summary>
        public static bool Show(object ownerViewModel, string text, Action action, bool showCancelMessage = false)
        {
            var vm = new ProgressDialogViewModel(text, action);
            var dispatcher = Dispatcher.CurrentDispatcher;
            // Started from the dialog's message loop, so the close request cannot come before the
            // window listens for it.
            dispatcher.BeginInvoke(new Action(() => vm.Start(dispatcher)));
            var dialogService = ServiceLocator.Resolve<IDialogService>();
            dialogService.ShowDialog(ownerViewModel, vm);
            if (vm.IsCancelled)
            {
                if (showCancelMessage)
                {
                    dialogService.ShowMessageBox(ownerViewModel, EcLanguageManager.Instance[CancelledTextId].Text, EcDefaultSettings.ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
                }
                return false;
            }
            if (vm.Error != null)
            {
                ExceptionDispatchInfo.Capture(vm.Error).Throw();
            }
            return true;
        }
    }
}
