/*
 * Extends the consistency provider for project symbols: it exposes the usage collector, the last
 * check time and the engine context, builds consistency output entries, and validates symbol names
 * and addresses.
 */
using Pelnolia.S7System.S7Variable;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.Interfaces
{
    public interface IVPS7SymbolConsistencyProvider : IVPConsistencyProvider
    {
        IVPS7SymbolUsageCollector SymbolUsages { get; }
        System.DateTime LastConsistencyCheckTime { get; }
        IVPConsistencyEngineContext Context { get; }

        /// <summary>
        /// The jump target argument is optional and defaults to null.
        /// </summary>
        IVPConsistencyOutputEntry CreateConsistencyMessage(EVPErrorTypes type, string message,
          EVPConsistencyMessageType msgType, bool createDefaultAction, VPS7ProjectVariableBase ownerOfMassage,
          VPConsistencyJumpToDataItem consistencyJumpToDataItem = null);

        /// <summary>
        /// Unlike ValidateAddress, this returns nothing, and the caller supplies the error code.
        /// </summary>
        void ValidateName(IVPS7ProjectVariable symbol, int error);
        bool ValidateAddress(IVPS7ProjectVariable symbol);
    }
}
