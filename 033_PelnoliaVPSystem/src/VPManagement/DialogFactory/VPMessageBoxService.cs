using System.Windows;

namespace Pelnolia.VPSystem.VPManagement.DialogFactory
{
    /// <summary>
    /// Shows each message in a modal message box whose icon gives the kind of message. The
    /// suppression context is not used.
    /// </summary>
    public class VPMessageBoxService : IVPMessageService
    {
        void IVPMessageService.SendMessage(string message, object messageSuppressionContext) => Show(message, MessageBoxImage.None);

        void IVPMessageService.SendErrorMessage(string message, object messageSuppressionContext) => Show(message, MessageBoxImage.Error);

        void IVPMessageService.SendInfoMessage(string message, object messageSuppressionContext) => Show(message, MessageBoxImage.Information);

        void IVPMessageService.SendWarningMessage(string message, object messageSuppressionContext) => Show(message, MessageBoxImage.Warning);

        private static void Show(string message, MessageBoxImage image)
        {
            MessageBox.Show(message, Application.Current?.MainWindow?.Title ?? string.Empty, MessageBoxButton.OK, image);
        }
    }
}
