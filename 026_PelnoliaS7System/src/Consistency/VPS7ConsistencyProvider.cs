/*
 * Produces and collects consistency messages for the S7 block that owns this provider. The
 * constructor registers four validators. CheckConsistency seeds an internal "consistent" message
 * and runs the base check. Afterwards it resets the block's stored error or warning state when the
 * collected messages hold none. Messages passed to AddConsistencyMessage replace that seed with
 * the first real message and attach every later one beneath it. CreateConsistencyMessage builds
 * each message, labels it with the block's source name and can attach a Go To action.
 */
using System;
using System.Collections.Generic;
using Pelnolia.S7System.Consistency.Validators;
using Pelnolia.S7System.Contracts.Blocks;
using Pelnolia.S7System.Extension.Element;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.Languages;
using Pelnolia.S7System.S7Block;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.Consistency
{
    public class VPS7ConsistencyProvider : VPConsistencyProviderBase, IVPS7ConsistencyProvider
    {

        #region properties

        /// <summary>
        /// Null when the owner is not an S7Block.
        /// </summary>
        private S7Block.S7Block OwnerAsBlock => Owner as S7Block.S7Block;

        public override string ConsistencySourceName
        {
            get
            {
                var ownerAsBlock = OwnerAsBlock;
                // Returns the type text from S7BlockTypes.Parse, directly followed by the block
                // number and then the block name in brackets. Without a block header, the base
                // class name is used instead.
                return ownerAsBlock?.Header != null
                    ? $"{S7BlockTypes.Parse(ownerAsBlock.Header.BlockType)}{ownerAsBlock.Header.BlockNumber} ({ownerAsBlock.Name})"
                    : base.ConsistencySourceName;
            }
        }

        /// <summary>
        /// Always false here; derived providers may override it.
        /// </summary>
        public virtual bool DependencyUpdateRequired => false;


        /// <summary>
        /// Set in CheckConsistency's finally block, so it records the end of every attempt,
        /// including attempts that threw.
        /// </summary>
        protected DateTime LastConsistencyCheckTime;
        #endregion
        #region construction

        public VPS7ConsistencyProvider(IVPConsistencyMember owner, IVPConsistencyEngineContext consistencyEngineContext)
            : base(owner, consistencyEngineContext)
        {
            RegisterConsistencyValidator<VPCompileErrorConsistencyValidator>();
            RegisterConsistencyValidator<VPCompileRequiredConsistencyValidator>();
            RegisterConsistencyValidator<VPCompileWarningConsistencyValidator>();
            RegisterConsistencyValidator<VPBlockNameConsistencyValidator>();
        }

        public override bool IsNewCodeTimestampNeeded { get; set; }
        #endregion


        #region consistency checks

        public override IVPConsistencyOutputEntry CreateConsistencyMessage(EVPErrorTypes type, string message, EVPConsistencyMessageType msgType, bool createDefaultAction, VPConsistencyJumpToDataItem consistencyJumpToDataItem = null)
        {
            var consistencySourceName1 = ConsistencySourceName;
            var item = new VPConsistencyMessageOutput(this, consistencySourceName1)
            {
                ConsistencyMemberAsIdentifier = OwnerAsBlock,
                ConsistencyEngineAsMessageContext = OwnerAsBlock.ProjectOwner as IVPConsistencyEngineContext
            };
            item.Type = type;
            item.OutputSourceCaption = OwnerAsBlock.Name;
            item.Device = OwnerAsBlock.GetCpuDeviceOwner();
            item.Message = message;
            item.ConsistencyMessageType = msgType;
            var consistencyMessageOutput = item;
            // Path joins the project, device and source names with dots. A block with no owner
            // project gets "EmptyProject!" as its first part.
            consistencyMessageOutput.Path = (OwnerAsBlock.OwnerProject != null ? OwnerAsBlock.OwnerProject.Name : "EmptyProject!") + "." + consistencyMessageOutput.DeviceName + "." + consistencySourceName1;
            if (!createDefaultAction)
            {
                return consistencyMessageOutput;
            }

            // The action is typed GoTo only when a jump target was passed; the target itself is
            // stored in the action's Data below.
            var messageAction = consistencyMessageOutput.CreateAction((consistencyJumpToDataItem != null
                ? EVPActionTypes.GoTo
                : 0), CallbackConsistencyAction);

            if (messageAction == null)
            {
                return consistencyMessageOutput;
            }
            {
                messageAction.Sequence = -1;
                messageAction.Data = consistencyJumpToDataItem;
                messageAction.AutomationType = EVPActionAutomationType.None;
                messageAction.ImageSource = "/Pelnolia.Icons;component/Environment/GoTo_16.png";
                messageAction.UICaption = VPS7SystemLanguageManager.Instance.GetText(20001025,"@Go To..");
                messageAction.IsMainActionCommand = true;
                messageAction.SetTooltipInfo(OwnerAsBlock.Name, VPS7SystemLanguageManager.Instance.GetText(20001026,"@Go to source of consistency message."), string.Empty, string.Empty);
            }
            return consistencyMessageOutput;
        }

        public override void AddConsistencyMessage(IVPConsistencyOutputEntry subMessage)
        {
            if (subMessage == null || OwnerAsBlock == null)
            {
                return;
            }

            // An Internal message is never promoted to root; it always goes beneath the current
            // root.
            if (subMessage.Type != EVPErrorTypes.Internal)
            {
                // The first non-Internal message replaces a missing root or the Internal seed from
                // CheckConsistency. Later messages become its sub-messages.
                if (MessageOutputEntryInternal == null || MessageOutputEntryInternal.Type == EVPErrorTypes.Internal)
                {
                    MessageOutputEntryInternal = subMessage;
                    return;
                }
            }
            MessageOutputEntryInternal.AddSubMessage(subMessage);
        }

        public override bool CheckConsistency()
        {
            if (OwnerAsBlock == null)
            {
                return false;
            }

            try
            {
                // Seeds the root with an internal "consistent" message. A default Go To action is
                // requested for every block type except DB.
                MessageOutputEntryInternal = CreateConsistencyMessage(EVPErrorTypes.Internal, string.Format(VPS7SystemLanguageManager.Instance.GetText(20001027,"@The block {0} is consistent."), ConsistencySourceName), EVPConsistencyMessageType.Information, (OwnerAsBlock.Header.BlockType != EVPBlockTypes.DB));
                var checkConsistency = base.CheckConsistency();

                // Error and warning state are reset separately. A block with only warnings
                // therefore loses its error state but keeps its warning state.
                if (!MessageOutputEntryInternal.ContainsError())
                {
                    OwnerAsBlock.ResetConsistencyErrorAsync();
                }

                if (!MessageOutputEntryInternal.ContainsWarning())
                {
                    OwnerAsBlock.ResetConsistencyWarningAsync();
                }

                return checkConsistency;
            }
            catch (System.Exception e)
            {
                // On any exception, the root becomes a runtime-error message with the exception
                // text as its detail. After the finally block runs, the method returns false.
                MessageOutputEntryInternal.Type = EVPErrorTypes.Empty;
                MessageOutputEntryInternal.Message =
                    VPS7SystemLanguageManager.Instance.GetText(20001028, "@Runtime error on the consistency check detected [show details].");
                MessageOutputEntryInternal.MessageDetail = e.Message;
            }
            finally
            {
                LastConsistencyCheckTime = DateTime.Now;
            }
            return false;
        }

        /// <summary>
        /// Yields nothing here; derived providers may override it to return block dependencies.
        /// </summary>
        public virtual IEnumerable<IVPS7BlockType> GetBlockDependencies(bool research)
        {
            yield break;
        }
        #endregion
    }
}
