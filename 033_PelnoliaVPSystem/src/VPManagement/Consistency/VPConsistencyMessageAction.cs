/*
 * Action item attached to a consistency message. Executing it compiles and runs the stored action
 * expression with the action type and the entry. When that returns true, the type is not None, and
 * the entry carries both an engine context and a member, the member is queued for a new check on
 * that engine. This lets a repair action trigger a recheck of the member it repaired.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Input;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement.OutputManagement;

namespace Pelnolia.VPSystem.VPManagement.Consistency
{
    public class VPConsistencyMessageAction : VPActionItem, IVPConsistencyMessageAction
    {
        public object Data { get; set; }

        public bool ActionHandled { get; set; }

        public VPConsistencyMessageAction(EVPActionTypes actionType, Func<EVPActionTypes, IVPOutputEntry, bool> action)
            : base(actionType, action)
        { }

        /// <summary>
        /// Passes a null action to the base and sets the typed action through Initialize instead.
        /// </summary>
        public VPConsistencyMessageAction(EVPActionTypes actionType, Func<EVPActionTypes, IVPConsistencyOutputEntry, bool> action) 
            : base(actionType, null)
        {
            Initialize(action);
        }

        public override void OnExecuteAction(IVPOutputEntry entry)
        {
            var msgEntry = entry as IVPConsistencyOutputEntry;
            // Entries that are not consistency entries are ignored.
            if (Action == null || msgEntry == null) return;

            try
            {
                // The wait cursor is restored in finally, even when the action throws.
                VPApplicationDispatcherContainer.SetApplicationCursor(Cursors.Wait);

                // Records which action ran on the entry before it runs.
                msgEntry.CurrentActionSequence = Sequence;

                // Try to start consistency repair by engine/node data
                if (Action.Compile()(ActionType, entry) && ActionType != EVPActionTypes.None 
                    && msgEntry.ConsistencyEngineAsMessageContext != null
                    && msgEntry.ConsistencyMemberAsIdentifier != null)
                {
                    msgEntry.ConsistencyEngineAsMessageContext.ConsistencyEngine.QueueConsistencyCheck(msgEntry.ConsistencyMemberAsIdentifier);
                }
            }
            catch (Exception ex)
            {
                // Errors are wrapped and flushed to output rather than rethrown.
                new VPSystemException(this, "::OnExecuteAction", ex).Flush();
            }
            finally
            {
                VPApplicationDispatcherContainer.SetApplicationCursor();
            }
        }

        /// <summary>
        /// Same flow without the cursor and without setting CurrentActionSequence; the caller
        /// chooses whether a successful action queues a recheck.
        /// </summary>
        public void OnExecuteAction(IVPConsistencyOutputEntry entry, bool triggerConsistencyCheck)
        {
            if (Action == null || entry == null)
                return;

            try
            {
                if (Action.Compile()(ActionType, entry) && triggerConsistencyCheck && ActionType != EVPActionTypes.None
                    && entry.ConsistencyEngineAsMessageContext != null
                    && entry.ConsistencyMemberAsIdentifier != null)
                {
                    entry.ConsistencyEngineAsMessageContext.ConsistencyEngine.QueueConsistencyCheck(entry.ConsistencyMemberAsIdentifier);
                }
            }
            catch (Exception ex)
            {
                new VPSystemException(this, "::OnExecuteAction", ex).Flush();
            }
        }

        #region Implementation of IDisposable
        public override void OnDispose()
        {
            try
            {
                // Clears Data in try so base.OnDispose runs even if that throws.
                Data = null;
            }
            finally
            {
                base.OnDispose();
            }
        }
        #endregion
    }
}
