/*
 * Sends plain, error, info or warning messages. Each call takes an optional
 * messageSuppressionContext object, which is null by default.
 */
namespace Pelnolia.VPSystem.VPManagement.DialogFactory
{
    public interface IVPMessageService
    {
        #region Public Methods

        void SendMessage(string message, object messageSuppressionContext = null);
        void SendErrorMessage(string message, object messageSuppressionContext = null);
        void SendInfoMessage(string message,object messageSuppressionContext = null);
        void SendWarningMessage(string message, object messageSuppressionContext = null);
        #endregion Public Methods
    }
}
