/*
 * Turns a block's compile-error flag into a consistency warning and a message that offers a
 * compile action. The check returns false when the member is not a block, a UI owner and an item.
 * It returns true for deleted items and for blocks without a compile error. On a compile error it
 * sets the UI warning, builds a CompileError message, orders that message by block kind, and adds
 * it with a compile action of extended automation.
 */
using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.S7System.Languages;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;

namespace Pelnolia.S7System.Consistency.Validators
{
    /// <summary>
    ///     Validates if the block has a compile error.
    /// </summary>
    internal class VPCompileErrorConsistencyValidator : IVPConsistencyValidator
    {
        /// <summary>
        ///     Gets the priority at which the order validators are executed.
        /// </summary>
        EVPConsistencyValidatorPriority IVPConsistencyValidator.Priority => EVPConsistencyValidatorPriority.Low;

        /// <summary>
        ///     Checks the consistency of the <see cref="IVPConsistencyMember" />.
        /// </summary>
        /// <param name="consistencyMember">The consistency member.</param>
        bool IVPConsistencyValidator.CheckConsistency(IVPConsistencyMember consistencyMember)
        {
            IVPConsistencyProvider consistencyProvider = consistencyMember.ConsistencyProvider;
            IVPS7Block block = consistencyMember as IVPS7Block;
            IVPItemUIOwner itemUiOwner = consistencyMember as IVPItemUIOwner;
            // The instance-block cast is optional and only affects the message sequence.
            IVPCodeUnitDI instanceBlock = consistencyMember as IVPCodeUnitDI;
            IVPItem item = consistencyMember as IVPItem;

            if (block == null || itemUiOwner == null || item == null) return false;
            
            // Deleted items are treated as consistent, without looking at the compile state.
            if (item.ItemData.Status == EVPItemStatus.Delete) 
                return true;

            if (block.HasCompileError)
            {
                var headerMessage = VPS7SystemLanguageManager.Instance.GetText(20011004, "@The last compilation is failed.");

                // The title combines the block's string form with its name in parentheses, and the
                // same tooltip text is reused for the action below.
                string titlePatternText = $"{block} ({block.Name})";
                string toolTipPatternText = string.Format(
                    VPS7SystemLanguageManager.Instance.GetText(20001029, "@A recompile of block instance {0} is required."), block);

                itemUiOwner.SetObjectConsistencyWarningAsync(new VPItemInfoStatusInfoConsistencyWarning(titlePatternText, toolTipPatternText, null));

                IVPConsistencyOutputEntry entry = consistencyProvider.CreateConsistencyMessage(EVPErrorTypes.Consistency,
                    headerMessage, EVPConsistencyMessageType.CompileError, true);
                
                var hasErrorMessage = itemUiOwner.ItemUI.ItemInfo.ErrorInfo;
                // The detail prefers the message from the item's UI error info and falls back to
                // the header when that message is null or empty.
                entry.MessageDetail = string.IsNullOrEmpty(hasErrorMessage.Message) ? headerMessage : hasErrorMessage.Message;

                // Sequence by kind: FB, OB, SFB or SFC gives 99, an instance unit with an
                // InstanceReference gives 100, DB or UDT gives 98, FC gives 97, and any other kind
                // keeps 101. The instance test comes before the DB test, so an instance unit of
                // type DB with a reference gets 100, not 98.
                int compilerSequence = 101;
                if (block.BlockType == EVPBlockTypes.FB ||
                    block.BlockType == EVPBlockTypes.OB ||
                    block.BlockType == EVPBlockTypes.SFB ||
                    block.BlockType == EVPBlockTypes.SFC)
                {
                    compilerSequence = 99;
                }
                else if (instanceBlock != null && instanceBlock.InstanceReference != null)
                {
                    compilerSequence = 100;
                }
                else if (block.BlockType == EVPBlockTypes.DB ||
                         block.BlockType == EVPBlockTypes.UDT)
                {
                    compilerSequence = 98;
                }
                else if (block.BlockType == EVPBlockTypes.FC)
                {
                    compilerSequence = 97;
                }
                
                entry.Sequence = compilerSequence;

                // A null action leaves the message without a compile option, but it is still
                // added.
                var actionMessage = entry.CreateAction(EVPActionTypes.CompileCodeUnit, consistencyProvider.CallbackConsistencyAction);
                if (actionMessage != null)
                {
                    actionMessage.Sequence = 100;
                    actionMessage.AutomationType = EVPActionAutomationType.Extended;
                    actionMessage.ImageSource = "/Pelnolia.Icons;component/Environment/Consistency_Warning_16.png";

                    // The block type name and number are concatenated, so an FB numbered 10 gives
                    // "FB10".
                    string caption = string.Format(VPS7SystemLanguageManager.Instance.GetText(20001030, "@Compile block{0}"), block.BlockType.ToString() + block.BlockNumber);
                    actionMessage.UICaption = caption;

                    string toolTip = string.Format(VPS7SystemLanguageManager.Instance.GetText(20001031, "@Compile block {0} with the actual changes."), block.BlockType + block.BlockNumber.ToString());
                    actionMessage.SetTooltipInfo(block.Name, toolTip, toolTipPatternText, string.Empty);
                }

                consistencyProvider.AddConsistencyMessage(entry);

                // False is returned only after the warning and message are in place.
                return false;
            }

            return true;
        }
    }
}
