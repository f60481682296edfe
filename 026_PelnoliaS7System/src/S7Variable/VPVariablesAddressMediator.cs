/*
 * Relays address results and commands among registered participants: each broadcast reaches every
 * registered participant except the sender. Participants are appended in order and never removed
 * here. Each command receiver gets its own copy of the variables list, so changes one makes to
 * that list do not reach the others.
 */
using System.Collections.Generic;
using System.Linq;

using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Interfaces;

namespace Pelnolia.S7System.S7Variable
{
    public class VPVariablesAddressMediator : IVPVariablesAddressMediator
    {
        private readonly List<IVPVariablesAddressMediatorParticipant> _participants;

        public VPVariablesAddressMediator()
        {
            _participants = new List<IVPVariablesAddressMediatorParticipant>();
        }

        #region IVPVariablesAddressMediator implementation

        public void AddParticipant(IVPVariablesAddressMediatorParticipant participant)
        {
            _participants.Add(participant);
        }

        public void BroadcastResult(EVPVariablesAddressMediatorResults message, IVPVariablesAddressMediatorParticipant sender)
        {
            // Except is set-based, so a participant registered twice is notified only once.
            foreach (var participant in _participants.Except(new[] {sender}))
            {
                participant.UpdateStatus(message);
            }
        }

        public void BroadcastCommand(EVPVariablesAddressMediatorCommands message, IList<IVPS7Variable> variables, IVPVariablesAddressMediatorParticipant sender)
        {
            foreach (var participant in _participants.Except(new[] {sender}))
            {
                participant.ReceiveCommand(message, variables.ToList());
            }
        }

        #endregion IVPVariablesAddressMediator implementation
    }
}
