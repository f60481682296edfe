using System.Collections.Generic;
using Pelnolia.S7System.Enumeration;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    ///     Interface for a mediator which passes variable address commands and results between its participants.
    /// </summary>
    public interface IVPVariablesAddressMediator
    {
        #region Functions

        /// <summary>
        /// Registers a participant that will receive broadcast commands and results.
        /// </summary>
        void AddParticipant(IVPVariablesAddressMediatorParticipant participant);

        /// <summary>
        /// Sends the result to the participants; sender is passed so it need not handle its own
        /// message.
        /// </summary>
        void BroadcastResult(EVPVariablesAddressMediatorResults message, IVPVariablesAddressMediatorParticipant sender);

        /// <summary>
        /// Sends the command and its variables to the participants; sender identifies where the
        /// command comes from.
        /// </summary>
        void BroadcastCommand(EVPVariablesAddressMediatorCommands message, IList<IVPS7Variable> variables, IVPVariablesAddressMediatorParticipant sender);

        #endregion
    }
}
