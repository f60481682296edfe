/*
 * Produces and collects consistency messages for one named source. CreateConsistencyMessage builds
 * an entry from an error type, text and message kind. AddConsistencyMessage adds a sub-message,
 * and CheckConsistency returns a bool. QueueConsistencyCheck takes no member, unlike the engine's
 * method of the same name.
 */
using System;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;
namespace Pelnolia.VPSystem.VPManagement.Consistency
{
	public interface IVPConsistencyProvider : IDisposable
	{
        #region Properties

        IVPConsistencyEngine ConsistencyEngine { get; }
        string ConsistencySourceName { get; }
        IVPConsistencyOutputEntry MessageOutputEntryInternal { get; }
        bool IsNewCodeTimestampNeeded { get; set; }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// The jump-to item defaults to null, so callers may omit it.
        /// </summary>
        IVPConsistencyOutputEntry CreateConsistencyMessage(EVPErrorTypes type, string message, EVPConsistencyMessageType msgType, bool createDefaultAction, VPConsistencyJumpToDataItem consistencyJumpToDataItem = null);
        void AddConsistencyMessage(IVPConsistencyOutputEntry subMessage);
        bool CheckConsistency();
        Boolean CallbackConsistencyAction(EVPActionTypes type, IVPConsistencyOutputEntry context);

        void QueueConsistencyCheck();

        #endregion Public Methods
    }
}
