using System;
using Pelnolia.VPSystem.VPOnlineManagement.Language;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPOnlineManagement.Exception
{
    /// <summary>
    /// Exception type that is thrown when  connection to the controller is invalid(null).
    /// </summary>
    public class VPOnlineDisconnectedException : VPOnlineException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sender">Sender that initiate this exception.</param>
        /// <param name="func">The specific method in which the exception occured.</param>
        public VPOnlineDisconnectedException(Object sender, string func)
            : base(sender, func)
        {
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sender">Sender that initiate this exception.</param>
        /// <param name="func">The specific method in which the exception occured.</param>
        /// <param name="e">The inner exception that is relevant to this exception.</param>
        public VPOnlineDisconnectedException(Object sender, string func, System.Exception e)
            : base(sender, func, e)
        {
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sender">Sender that initiate this exception.</param>
        /// <param name="func">The specific method in which the exception occured.</param>
        /// <param name="message">A message that describes this exception.</param>
        /// <param name="e">The inner exception that is relevant to this exception.</param>
        public VPOnlineDisconnectedException(Object sender, string func, string message, System.Exception e)
            : base(sender, func, message, e)
        {
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sender">Sender that initiate this exception.</param>
        /// <param name="func">The specific method in which the exception occured.</param>
        /// <param name="message">A message that describes this exception.</param>
        public VPOnlineDisconnectedException(Object sender, string func, string message)
            : base(sender, func, message)
        {
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sender">Sender that initiate this exception.</param>
        /// <param name="func">The specific method in which the exception occured.</param>
        /// <param name="errorCode">The specific exception error code.</param>
        public VPOnlineDisconnectedException(Object sender, string func, uint errorCode)
            : base(sender, func, errorCode)
        {
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sender">Sender that initiate this exception.</param>
        /// <param name="func">The specific method in which the exception occured.</param>
        /// <param name="errorCode">The specific exception error code.</param>
        /// <param name="exception">An exception of type IVPException.</param>
        public VPOnlineDisconnectedException(Object sender, string func, uint errorCode, IVPException exception)
            : base(sender, func, errorCode, exception)
        {
        }
    }
}
