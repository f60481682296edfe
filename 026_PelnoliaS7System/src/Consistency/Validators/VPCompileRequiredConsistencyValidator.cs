/*
 * Flags a block that needs recompiling but has no compile error, as a dependent consistency
 * warning with a compile action. CheckConsistency views the member as a block, a UI owner and an
 * item, and fails when any of these views is missing. Discarded items pass unchanged. For a
 * flagged block it posts an asynchronous warning to the item UI and creates a warning message on
 * the member's consistency provider. It then picks a sequence number from the block kind, attaches
 * a compile action carrying that number, adds the message to the provider and returns false.
 */
using System.Linq;
using System;
using Pelnolia.S7System.Extension;
using Pelnolia.S7System.Implementation;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.Languages;
using Pelnolia.S7System.Types;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.Consistency.Validators
{
    /// <summary>
    /// The <see cref="VPCompileRequiredConsistencyValidator"/> validates the compile required state of the <see cref="IVPS7Block"/>.
    /// </summary>
    internal class VPCompileRequiredConsistencyValidator : IVPConsistencyValidator
    {
        #region Implementation of IVPConsistencyValidator

        EVPConsistencyValidatorPriority IVPConsistencyValidator.Priority
        {
            get
            {
                return EVPConsistencyValidatorPriority.Dependent;
            }
        }

        bool IVPConsistencyValidator.CheckConsistency(IVPConsistencyMember consistencyMember)
        {
            var consistencyProvider = consistencyMember.ConsistencyProvider;

            var codeUnit = consistencyMember as IVPS7Block;
            var itemUi = consistencyMember as IVPItemUIOwner;
            // The instance-data-block view is optional: it is left out of the null check below and
            // only used to choose sequence 100.
            var codeUnitDi = consistencyMember as IVPCodeUnitDI;
            var item = consistencyMember as IVPItem;
            if ((codeUnit == null) || (itemUi == null) || (item == null))
            {
                return false;
            }

            // Discarded items count as consistent, so they get no warning, message or action.
            if (item.ItemData.Status == EVPItemStatus.Discarded)
            {
                return true;
            }

            // A block that has a compile error is not flagged here, even when a compile is
            // required.
            if (codeUnit.IsCompileRequired && !codeUnit.HasCompileError)
            {
                // The label is the block's string form followed by its member name in parentheses.
                string consistencyItem = string.Format("{0} ({1})", codeUnit.ToString(), ((IVPConsistencyMemberBlock)codeUnit).Name);
                string message = string.Format(VPS7SystemLanguageManager.Instance.GetText(20001029, "@A recompile of block instance {0} is required."), codeUnit.ToString());

                itemUi.SetObjectConsistencyWarningAsync(new VPItemInfoStatusInfoConsistencyWarning(consistencyItem, message, null));
                IVPConsistencyOutputEntry consistencyMessage = consistencyProvider.CreateConsistencyMessage(EVPErrorTypes.Warning, message, EVPConsistencyMessageType.Dependent, true, null);

                // 101 is kept when none of the branches below match.
                int actionSequence = 101;

                #region Evaluate Action Sequence

                // The checks run in order and the first match wins, so a global block type gets 99
                // even if it also carries an instance reference.
                if (((IVPConsistencyMemberBlock)codeUnit).BlockType == EVPBlockTypes.FunctionBlockGlobal || ((IVPConsistencyMemberBlock)codeUnit).BlockType == EVPBlockTypes.OrganizationBlockGlobal || ((IVPConsistencyMemberBlock)codeUnit).BlockType == EVPBlockTypes.ProgramBlockGlobal || ((IVPConsistencyMemberBlock)codeUnit).BlockType == EVPBlockTypes.SourceBlockGlobal)
                {
                    // from global code unit
                    actionSequence = 99;
                }
                else if (codeUnitDi != null && codeUnitDi.InstanceReference != null)
                {
                    // Instance data block
                    actionSequence = 100;
                }
                else if (((IVPConsistencyMemberBlock)codeUnit).BlockType == EVPBlockTypes.FunctionBlockLocal || ((IVPConsistencyMemberBlock)codeUnit).BlockType == EVPBlockTypes.FunctionLocal)
                {
                    // from local code unit
                    actionSequence = 98;
                }
                else if (((IVPConsistencyMemberBlock)codeUnit).BlockType == EVPBlockTypes.DB)
                {
                    // from user data type
                    actionSequence = 97;
                }

                #endregion
                // The same number is copied onto the compile action below.
                consistencyMessage.Sequence = actionSequence;

                // Create the compile action
                IVPConsistencyMessageAction compileAction = consistencyMessage.CreateAction(EVPActionTypes.CompileCodeUnit, consistencyProvider.CallbackConsistencyAction);
                // If no action is created, the message is still added without one.
                if (compileAction != null)
                {
                    compileAction.Sequence = actionSequence;
                    compileAction.AutomationType = EVPActionAutomationType.UndoAutomated;
                    compileAction.ImageSource = "/Pelnolia.Icons;component/Environment/Consistency_Warning_16.png";
                    var uiCaption = string.Format(VPS7SystemLanguageManager.Instance.GetText(20001030, "@Compile block {0}"), ((IVPConsistencyMemberBlock)codeUnit).BlockType.ToString() + ((IVPConsistencyMemberBlock)codeUnit).BlockNumber);
                    compileAction.UICaption = uiCaption;
                    var description = string.Format(VPS7SystemLanguageManager.Instance.GetText(20001031, "@Compile block {0} with the actual changes."), ((IVPConsistencyMemberBlock)codeUnit).BlockType.ToString() + ((IVPConsistencyMemberBlock)codeUnit).BlockNumber);
                    // The tooltip title is built from the block header's type and number, while
                    // the caption above uses the member-block fields.
                    compileAction.SetTooltipInfo(codeUnit.Header.BlockType.ToString() + codeUnit.Header.BlockNumber, description, message, string.Empty); //// use this message (it is more meaningful than the "codeUnit.ToString()" variable)
                }

                consistencyProvider.AddConsistencyMessage(consistencyMessage);
                // False reports the member as inconsistent once the message is recorded.
                return false;
            }

            return true;
        }
        #endregion
    }
}
