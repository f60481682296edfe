namespace Pelnolia.VPSystem.VPManagement.DialogFactory
{
    using System;
    using System.Windows;
    using Pelnolia.VPSystem.VPTypes.Enumeration;
    using Pelnolia.VPSystem.VPTypes.Interfaces;

    /// <summary>
    /// Dialog provider of plain WPF message boxes: it answers the user requests and shows the system
    /// messages of VPDialogProviderFactory. Progress and group dialogs get no handler here.
    /// </summary>
    public class VPMessageBoxDialogProvider : IVPDialogProvider
    {
        public void RegisterHandler()
        {
            VPDynamicEventManager.Instance.RegisterHandler<VPDialogProviderRequestArg, EVPDialogButtonTypes>(
                VPBindingManager.Instance, VPDialogProviderFactory.UserRequestDialogKey, ShowUserRequest);
            VPDynamicEventManager.Instance.RegisterHandler<IVPException, EVPErrorTypes>(
                VPBindingManager.Instance, VPDialogProviderFactory.SystemDialogKey, ShowSystemMessage);
        }

        private static EVPDialogButtonTypes ShowUserRequest(VPDialogProviderRequestArg request)
        {
            // Only the Yes and Cancel flags matter: Yes picks the Yes/No family, and Cancel adds a
            // cancel button. For example Yes|Cancel gives YesNoCancel, and no flags give OK.
            var withCancel = (request.Buttons & EVPMessageButtons.CancelButton) != 0;
            var buttons = (request.Buttons & EVPMessageButtons.YesButton) != 0
                ? (withCancel ? MessageBoxButton.YesNoCancel : MessageBoxButton.YesNo)
                : (withCancel ? MessageBoxButton.OKCancel : MessageBoxButton.OK);

            switch (MessageBox.Show(GetText(request), request.HeaderCaption, buttons, MessageBoxImage.Question))
            {
                case MessageBoxResult.OK:
                    return EVPDialogButtonTypes.OkButton;
                case MessageBoxResult.Yes:
                    return EVPDialogButtonTypes.YesButton;
                case MessageBoxResult.No:
                    return EVPDialogButtonTypes.NoButton;
                case MessageBoxResult.Cancel:
                    return EVPDialogButtonTypes.CancelButton;
                // Any other result maps to None.
                default:
                    return EVPDialogButtonTypes.None;
            }
        }

        private static void ShowSystemMessage(IVPException exception, EVPErrorTypes type)
        {
            // Every type other than Error and Warning gets the information icon.
            var image = type == EVPErrorTypes.Error ? MessageBoxImage.Error
                : type == EVPErrorTypes.Warning ? MessageBoxImage.Warning : MessageBoxImage.Information;
            // A null caption is shown as empty text.
            MessageBox.Show(GetText(exception), exception.HeaderCaption ?? string.Empty, MessageBoxButton.OK, image);
        }

        private static string GetText(IVPMessageContentOwner content)
        {
            // The detail goes on a second line only when it is not empty.
            return string.IsNullOrEmpty(content.MessageDetail)
                ? content.Message
                : content.Message + Environment.NewLine + content.MessageDetail;
        }
    }
}
