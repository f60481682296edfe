/*
 * Shows messages in the project status bar. It writes the text and a kind-specific set of brushes
 * and font weight into one shared status message object, then asks the status bar extension to
 * refresh. Both collaborators come in through the constructor; the parameterless constructor takes
 * them from the binding manager's model owner. The four message kinds differ only in colors and
 * weight.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.DialogFactory;

namespace Pelnolia.VPSystem.VPObjects.VPProjectManagement
{
    public class VPProjectStatusMessageService : IVPMessageService
    {
        #region declaration
        private VPProjectStatusMessage ProjectStatusMessage { get; }
        private IVPStatusBarExtension StatusBarExtension { get; }
        #endregion

        #region construction

        /// <summary>
        /// Resolves both dependencies through
        /// VPBindingManager.Instance.ModelViewManager.ModelOwner, so that chain must already be set
        /// up. A null extension or message found there raises ArgumentNullException in the other
        /// constructor.
        /// </summary>
        public VPProjectStatusMessageService()
            : this(VPBindingManager.Instance.ModelViewManager.ModelOwner.StatusBarExtension,
                   VPBindingManager.Instance.ModelViewManager.ModelOwner.StatusMessage)
        { }

        public VPProjectStatusMessageService(IVPStatusBarExtension statusBarExtension,  VPProjectStatusMessage projectStatusMessage)
        {
            // Both arguments are checked before anything is stored, so a failed construction
            // leaves no partly set instance.
            if (statusBarExtension == null)
                throw new ArgumentNullException(nameof(statusBarExtension));

            if (projectStatusMessage == null)
                throw new ArgumentNullException(nameof(projectStatusMessage));
            
            ProjectStatusMessage = projectStatusMessage;
            StatusBarExtension = statusBarExtension;
        }
        #endregion

        #region message handling

        /// <summary>
        /// Normal messages: white, normal-weight text with lime-green foreground on dark green.
        /// </summary>
        void IVPMessageService.SendMessage(string message, object messageSuppressionContext)
        {
            ProjectStatusMessage.Message = message;
            ProjectStatusMessage.TextForeground = Brushes.White;
            ProjectStatusMessage.TextWeight = FontWeights.Normal;
            ProjectStatusMessage.Foreground = Brushes.LimeGreen;
            ProjectStatusMessage.Background = Brushes.DarkGreen;

            // Refresh comes after all five properties are set, so the status bar reads the
            // complete message and style together.
            StatusBarExtension.RefreshStatusMessage();
        }

        /// <summary>
        /// Errors: red bold text, with red foreground and background alike.
        /// </summary>
        void IVPMessageService.SendErrorMessage(string message, object messageSuppressionContext)
        {
            ProjectStatusMessage.Message = message;
            ProjectStatusMessage.TextForeground = Brushes.Red;
            ProjectStatusMessage.TextWeight = FontWeights.Bold;
            ProjectStatusMessage.Foreground = Brushes.Red;
            ProjectStatusMessage.Background = Brushes.Red;

            StatusBarExtension.RefreshStatusMessage();
        }

        /// <summary>
        /// Info messages: white normal-weight text and white foreground on light gray.
        /// </summary>
        void IVPMessageService.SendInfoMessage(string message, object messageSuppressionContext)
        {
            ProjectStatusMessage.Message = message;
            ProjectStatusMessage.TextForeground = Brushes.White;
            ProjectStatusMessage.TextWeight = FontWeights.Normal;
            ProjectStatusMessage.Foreground = Brushes.White;
            ProjectStatusMessage.Background = Brushes.LightGray;

            StatusBarExtension.RefreshStatusMessage();
        }

        /// <summary>
        /// Warnings: gold bold text and gold foreground on yellow.
        /// </summary>
        void IVPMessageService.SendWarningMessage(string message, object messageSuppressionContext)
        {
            ProjectStatusMessage.Message = message;
            ProjectStatusMessage.TextForeground = Brushes.Gold;
            ProjectStatusMessage.TextWeight = FontWeights.Bold;
            ProjectStatusMessage.Foreground = Brushes.Gold;
            ProjectStatusMessage.Background = Brushes.Yellow;

            StatusBarExtension.RefreshStatusMessage();
        }
        #endregion
    }
}
