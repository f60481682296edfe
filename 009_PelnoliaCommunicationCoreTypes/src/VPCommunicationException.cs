using System;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement;

namespace Pelnolia.Communication.Core.Types
{
    /// <summary>
    /// Defines the <see cref="VPCommunicationException" />.
    /// </summary>
    public class VPCommunicationException : VPSystemException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VPCommunicationException"/> class.
        /// </summary>
        /// <param name="sender">Die Instanzen die diese Exception geworfen hat.</param>
        /// <param name="func">Die Methode bzw. Funktion wo Sie geworfen wurde.</param>
        public VPCommunicationException(object sender, string func)
            : base(sender, func)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPCommunicationException"/> class.
        /// </summary>
        /// <param name="sender">Die Instanzen die diese Exception geworfen hat.</param>
        /// <param name="func">Die Methode bzw. Funktion wo Sie geworfen wurde.</param>
        /// <param name="e">Die innere Exception.</param>
        public VPCommunicationException(object sender, string func, Exception e)
            : base(sender, func, e)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPCommunicationException"/> class.
        /// Konstruktor der Klasse Exception.
        /// </summary>
        /// <param name="sender">Die Instanzen die diese Exception geworfen hat.</param>
        /// <param name="func">Die Methode bzw. Funktion wo Sie geworfen wurde.</param>
        /// <param name="message">Ein zusätzlicher Nachrichtenkommentar.</param>
        /// <param name="e">Die innere Exception.</param>
        public VPCommunicationException(object sender, string func, string message, Exception e)
            : base(sender, func, message, e)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPCommunicationException"/> class.
        /// </summary>
        /// <param name="sender">Die Instanzen die diese Exception geworfen hat.</param>
        /// <param name="func">Die Methode bzw. Funktion wo Sie geworfen wurde.</param>
        /// <param name="message">Ein zusätzlicher Nachrichtenkommentar.</param>
        public VPCommunicationException(object sender, string func, string message)
            : base(sender, func, message)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPCommunicationException"/> class.
        /// </summary>
        /// <param name="sender">Die Instanzen die diese Exception geworfen hat.</param>
        /// <param name="func">Die Methode bzw. Funktion wo Sie geworfen wurde.</param>
        /// <param name="errorCode">The errorCode<see cref="uint"/>.</param>
        public VPCommunicationException(object sender, string func, uint errorCode)
            : base(sender, func, errorCode)
        {
            // Message is set here, after the base constructor has run with the raw code, so the
            // looked-up text replaces whatever message the base produced. The uint is cast
            // straight to EVPCommunicationReturnCodes; a value with no matching member still casts
            // without error, and what text comes back for it depends on GetText.
            Message = VPBindingManager.Instance.CommunicationConnector.ExceptionManager.GetText((EVPCommunicationReturnCodes)errorCode);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPCommunicationException"/> class.
        /// </summary>
        /// <param name="sender">Die Instanzen die diese Exception geworfen hat.</param>
        /// <param name="func">Die Methode bzw. Funktion wo Sie geworfen wurde.</param>
        /// <param name="errorCode">The errorCode<see cref="uint"/>.</param>
        /// <param name="exception">The exception<see cref="IVPException"/>.</param>
        public VPCommunicationException(object sender, string func, uint errorCode, IVPException exception)
            : base(sender, func, errorCode, exception)
        {
            // Same lookup as the constructor above; the wrapped IVPException goes only to the
            // base, so the text shown comes from errorCode alone, not from the inner exception.
            // This runs inside a constructor: if the binding manager, connector or exception
            // manager is not yet set up, the failure surfaces while building this exception rather
            // than as it.
            Message = VPBindingManager.Instance.CommunicationConnector.ExceptionManager.GetText((EVPCommunicationReturnCodes)errorCode);
        }
    }
}
