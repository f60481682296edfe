using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.VPSystem.VPManagement.OnlineManagement;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Communication function with explicit login and logout and status events.
    /// </summary>
    public interface IVPS7OnlineFunction : IVPCommunicationObjectExtended, IVPCommunicationObject
    {
        /// <summary>
        /// Raised when the communication status changes.
        /// </summary>
        event DVPComStatusChanged OnComStatusChanged;

        /// <summary>
        /// Error from the last failed operation.
        /// </summary>
        IVPException LastError { get; }

        /// <summary>
        /// Provides the login for this function as <see cref="System.Boolean" />
        /// </summary>
        /// <returns></returns>
        bool LogIn();

        /// <summary>
        /// Ends the session opened by LogIn.
        /// </summary>
        void LogOut();
    }
}
