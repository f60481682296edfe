using System;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPOnlineManagement.Language;
using Pelnolia.VPSystem.VPTypes.Constants;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPOnlineManagement.Exception
{
    /// <summary>
    /// Base class for all other VPOnlineExceptions.
    /// </summary>
    public class VPOnlineException : VPSystemException, IVPOnlineException
    {
        /// <summary>
        /// Virtual so derived exceptions can resolve their texts through another language manager.
        /// </summary>
        public virtual IVPLanguageManager Langloader
        {
            get
            {
                return VPSystemOnlineManagementLanguageManager.Instance;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sender">Sender that initiate this exception.</param>
        /// <param name="func">The specific method in which the exception occured.</param>
        public VPOnlineException(Object sender, string func) : base(sender, func) { }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sender">Sender that initiate this exception.</param>
        /// <param name="func">The specific method in which the exception occured.</param>
        /// <param name="e">The inner exception that is relevant to this exception.</param>
        public VPOnlineException(Object sender, string func, System.Exception e) : base(sender, func, e) { }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sender">Sender that initiate this exception.</param>
        /// <param name="func">The specific method in which the exception occured.</param>
        /// <param name="message">A message that describes this exception.</param>
        /// <param name="e">The inner exception that is relevant to this exception.</param>
        public VPOnlineException(Object sender, string func, string message, System.Exception e) : base(sender, func, message, e) { }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sender">Sender that initiate this exception.</param>
        /// <param name="func">The specific method in which the exception occured.</param>
        /// <param name="message">A message that describes this exception.</param>
        public VPOnlineException(Object sender, string func, string message) : base(sender, func, message) { }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sender">Sender that initiate this exception.</param>
        /// <param name="func">The specific method in which the exception occured.</param>
        /// <param name="errorCode">The specific exception error code.</param>
        public VPOnlineException(Object sender, string func, uint errorCode) : base(sender, func, errorCode)
        {
            // The code is cast to a communication return code, and the message comes from the
            // exception manager of the bound communication connector. That connector must
            // therefore be reachable when this exception is built. It replaces whatever text the
            // base constructor set.
            Message = VPBindingManager.Instance.CommunicationConnector.ExceptionManager.GetText((EVPCommunicationReturnCodes)errorCode);
            
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sender">Sender that initiate this exception.</param>
        /// <param name="func">The specific method in which the exception occured.</param>
        /// <param name="errorCode">The specific exception error code.</param>
        /// <param name="exception">An exception of type IVPException.</param>
        public VPOnlineException(Object sender, string func, uint errorCode, IVPException exception) : base(sender, func, errorCode, exception)
        {
            // Same lookup as the constructor without an inner exception, so both error-code
            // constructors yield the same message for the same code.
            Message = VPBindingManager.Instance.CommunicationConnector.ExceptionManager.GetText((EVPCommunicationReturnCodes)errorCode);
        }

        #region IVPOnlineException Member            
        /// <summary>
        /// Flush message.
        /// </summary>
        public override void Flush()
        {
            // Always routes the message to the communication controller output, whatever the
            // sender was.
            base.Flush(SVPOutputControllerIds.CommunicationController);
        }
        #endregion
    }
}
