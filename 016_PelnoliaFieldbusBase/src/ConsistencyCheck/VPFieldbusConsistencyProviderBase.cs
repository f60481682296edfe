using System;
using System.Linq.Expressions;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Fieldbus.Base.ConsistencyCheck
{
    /// <summary>
    /// Baseclass for fieldbus consisency providers
    /// </summary>
    public abstract class VPFieldbusConsistencyProviderBase : VPConsistencyProviderBase
    {
        #region Constructors

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="consistencyEngineContext"></param>
        protected VPFieldbusConsistencyProviderBase(IVPConsistencyMember owner, IVPConsistencyEngineContext consistencyEngineContext) : base(owner, consistencyEngineContext)
        {
            // Starts at construction time, so LastConsistencyCheckTime is never default even
            // before the first check.
            LastConsistencyCheckTime = DateTime.Now;
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Creates context command
        /// </summary>
        /// <param name="contextMessageObject"></param>
        protected abstract void OpenContextCommand(object contextMessageObject);

        #endregion Methods

        #region properties
        /// <inheritdoc />
        public override bool IsNewCodeTimestampNeeded { get; set; }

        /// <summary>
        /// Gets the last consistency check time.
        /// </summary>
        /// <value>The last consistency check time.</value>
        public DateTime LastConsistencyCheckTime { get; private set; }
        /// <summary>
        /// Creates consistency output message
        /// </summary>
        /// <param name="type"></param>
        /// <param name="message"></param>
        /// <param name="msgType"></param>
        /// <param name="createDefaultAction"></param>
        /// <param name="consistencyJumpToDataItem"></param>
        /// <returns></returns>
        /// <inheritdoc />
        public override IVPConsistencyOutputEntry CreateConsistencyMessage(EVPErrorTypes type, string message,
            EVPConsistencyMessageType msgType, bool createDefaultAction,
            VPConsistencyJumpToDataItem consistencyJumpToDataItem = null)
        {
            string sourceName = ConsistencySourceName;
            VPConsistencyMessageOutput consistencyMessageOutput = new VPConsistencyMessageOutput(this, sourceName);

            consistencyMessageOutput.Type = type;
            // Device is null when the engine context is not an IVPDevice.
            consistencyMessageOutput.Device = ConsistencyEngineContext as IVPDevice;
            consistencyMessageOutput.Message = message;
            consistencyMessageOutput.ConsistencyMessageType = msgType;
            // Owner is stored as the identifier; CheckConsistency removes earlier output by
            // matching this value, so changing it would leave stale messages behind.
            consistencyMessageOutput.ConsistencyMemberAsIdentifier = Owner;
            consistencyMessageOutput.ConsistencyEngineAsMessageContext = ConsistencyEngineContext;

            // Das Löschen erfolgt rekursiv. Um sicherzustellen, dass alle Meldungen direkt beim Starten der Konsistenzprüfung entfernt
            // werden, müssen die Fehler eine neueste Sequenznummer haben. Ansonsten kann es vorkommen, dass die Meldungen aufpoppen,
            // dann sofort gelöscht werden, und anschließend, wenn der Fehler behoben ist, eine Meldung existiert, die nicht gelöscht wird.
            consistencyMessageOutput.Sequence = 1;

            return consistencyMessageOutput;
        }

        /// <inheritdoc />
        public override string ConsistencySourceName => Owner.MemberName;

        /// <inheritdoc />
        public override bool CallbackConsistencyAction(EVPActionTypes type, IVPConsistencyOutputEntry context)
        {
            try
            {
                // A null context, or any action type other than the two below, returns false.
                if (context != null)
                {
                    switch (type)
                    {
                        case EVPActionTypes.OpenContext:
                            OpenContextCommand(context.MessageObject);
                            return true;
                        // Copying is reported as handled without any work here.
                        case EVPActionTypes.CopyToClipBoard:
                            return true;
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from OpenContextCommand are logged and the call returns false instead
                // of throwing.
                new VPSystemException(this, "::CallbackConsistencyAction", e).Flush();
            }
            return false;
        }

        /// <summary>
        /// Add sub level consistency message to message output. You should use both to make sure that there are not
        /// message bunches
        /// </summary>
        /// <param name="subMessage">Submessage to add at message</param>
        public override void AddConsistencyMessage(IVPConsistencyOutputEntry subMessage)
        {
            // Null messages are ignored rather than stored.
            if (subMessage == null)
                return;

            // The first message becomes the root entry; later ones hang beneath it as sub
            // messages, so one check yields a single grouped entry.
            if (MessageOutputEntryInternal == null)
            {
                MessageOutputEntryInternal = subMessage;
            }
            else
            {
                MessageOutputEntryInternal.AddSubMessage(subMessage);
            }
        }

        /// <summary>
        /// Removes the previous messages of the owner and runs the registered consistency checks
        /// </summary>
        /// <returns>Passed (true) or Failed (false)</returns>
        /// <inheritdoc />
        public override bool CheckConsistency()
        {
            try
            {
                // Old output from this owner must be removed before the base check runs, otherwise
                // new messages would be added next to outdated ones.
                MessageOutputEntryInternal?.RemoveOutput(err => err.Identifier == Owner);
                MessageOutputEntryInternal = null;

                // Any exception during removal or checking is swallowed and the method reports
                // false.
                return base.CheckConsistency();
            }
            catch (Exception)
            {
            }
            finally
            {
                // The timestamp is updated in every outcome, including failures.
                LastConsistencyCheckTime = DateTime.Now;
            }
            return false;
        }
        #endregion properties
    }
}
