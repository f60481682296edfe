/*
 * Participant side of the address mediator: it is given its mediator through
 * InitializeMediatorParticipant, sends and receives commands that carry variable lists, and
 * receives result statuses.
 */
using System.Collections.Generic;
using Pelnolia.S7System.Enumeration;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    ///     Interface for a participant of a <see cref="IVPVariablesAddressMediator"/>.
    /// </summary>
    public interface IVPVariablesAddressMediatorParticipant
    {
        #region Functions

        void ReceiveCommand(EVPVariablesAddressMediatorCommands argument, IList<IVPS7Variable> variables);

        void SendCommand(EVPVariablesAddressMediatorCommands argument, IList<IVPS7Variable> variables);

        /// <summary>
        /// Takes result messages rather than commands.
        /// </summary>
        void UpdateStatus(EVPVariablesAddressMediatorResults argument);

        void InitializeMediatorParticipant(IVPVariablesAddressMediator mediator);

        #endregion
    }
}
