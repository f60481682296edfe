/*
 * Decides whether a changed or deleted symbol variable forces the code blocks that use it to be
 * recompiled, and raises an information message listing those blocks. For each usage, the block
 * counts as using the symbol if it is registered as a direct usage or if any of its networks
 * mentions the symbol by name in source. Each using block is marked for compile, ASCII stream
 * creation and source re-decoding, and queues its own consistency check. The message gets one
 * go-to action per block, plus an automatic usage-update action when the symbol was renamed.
 */
using System;
using Pelnolia.S7System.Contracts.Variables;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.Languages;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.Consistency.Validators
{
    internal class VPSymbolCompileRequiredConsistencyValidator : IVPConsistencyValidator
    {
        EVPConsistencyValidatorPriority IVPConsistencyValidator.Priority
        {
            get
            {
                return EVPConsistencyValidatorPriority.SymbolValidator;
            }
        }

        /// <summary>
        /// Returns true when nothing needs doing. Returns false when the cast fails or when at
        /// least one block uses the symbol; only in that last case is the message added to the
        /// provider.
        /// </summary>
        bool IVPConsistencyValidator.CheckConsistency(IVPConsistencyMember consistencyMember)
        {
            IVPS7SymbolConsistencyProvider provider = consistencyMember.ConsistencyProvider as IVPS7SymbolConsistencyProvider;

            IVPS7ProjectVariable symbolVariable = consistencyMember as IVPS7ProjectVariable;

            // A member that is not a project variable, or that has no symbol consistency provider,
            // is reported as inconsistent instead of being skipped.
            if (provider == null || symbolVariable == null)
            {
                return false;
            }

            // True only for a non-null Name that differs from OrignalName, or from PreviousName
            // when OrignalName is null. For example, Name "Pump2" with OrignalName "Pump1" gives
            // true. A null Name gives false. If both the original and the previous name are null,
            // a non-null Name also gives true.
            bool isChanged = !symbolVariable.Name?.Equals(symbolVariable.OrignalName ?? symbolVariable.PreviousName) ?? false;

            // Deleted symbols always go on to the usage search. Changed symbols go on only if they
            // have an address or name error, were renamed, or have a non-empty PreviousAddress
            // that differs from the current Address.
            if ((symbolVariable.Status == EVPItemStatus.Changed
                && (((symbolVariable as IVPVariable).IsAddressError
                        || symbolVariable.IsNameError
                        || isChanged)
                    || (!string.IsNullOrEmpty(symbolVariable.PreviousAddress) && !symbolVariable.PreviousAddress.Equals((symbolVariable as IVPVariable).Address))))
                || symbolVariable.Status == EVPItemStatus.Deleted
                )
            {
                string message = isChanged ? string.Format(VPS7SystemLanguageManager.Instance.GetText(20001045, "@Changed name of variable '{0}.{1}'."), symbolVariable.OwnerName, symbolVariable.Name) :
                    string.Format(VPS7SystemLanguageManager.Instance.GetText(20001048, "@The variable '{0}.{1}' is changed."), symbolVariable.OwnerName, symbolVariable.Name);

                // The message is built before any usage is known. When no block turns out to use
                // the symbol, it is never passed to AddConsistencyMessage.
                var infoMessage = provider.CreateConsistencyMessage(EVPErrorTypes.Information, message, EVPConsistencyMessageType.ConsistencySymbolUsageChanged, true);
                infoMessage.MessageDetail = VPS7SystemLanguageManager.Instance.GetText(20001046, "@A change of symbol usage is required.");
                var actionData = new VPSymbolConsistencyActionData(symbolVariable, provider.SymbolUsages);
                bool isUsed = false;
                int sequence = 1;

                foreach (var usage in provider.SymbolUsages.Usages)
                {
                    bool isBlockUsed = false;
                    // Defaults to network 1 when the block matches through a direct usage, so the
                    // jump target is then the block's first network.
                    int network = 1;

                    // Usages whose code unit lacks the monitoring extension are ignored and never
                    // set isUsed.
                    if (usage.CodeUnit is IVPCodeUnitMonitoringExtension block)
                    {
                        // check if the block has specific usages
                        if (usage.HasSymbolUsage(symbolVariable))
                        {
                            isBlockUsed = true;
                        }
                        else
                        {
                            // check if the block has usages in source code
                            foreach (IVPS7CodeNetwork Network in block.GetNetworks.GetCodeNetworks)
                            {
                                // at changed or deleted variables we have to compare by the previous name 
                                if (Network.Code.SourceCodeProvider.HasSymbolUsageBySymbolName(isChanged ? symbolVariable.PreviousName : symbolVariable.Name))
                                {
                                    isBlockUsed = true;
                                    // The scan stops at the first matching network, so the jump
                                    // goes to the lowest-listed network that names the symbol.
                                    network = Network.Number;
                                    break;
                                }
                            }
                        }

                        isUsed |= isBlockUsed;
                        if (isBlockUsed)
                        {
                            // Marks the block for rebuild and queues the block's own consistency
                            // check so its state is refreshed after this change.
                            block.IsCompileRequired = true;
                            block.NeedToCreateAsciiStream = true;
                            block.ConsistencyProvider.QueueConsistencyCheck();
                            var jumpInformation = new VPConsistencyJumpToDataItem() { BlockName = block.Name, Network = network, LineNumber = 1 };

                            var renameIconAction = infoMessage.CreateAction(
                                 EVPActionTypes.GotoObject,
                                 provider.CallbackConsistencyAction);

                            if (renameIconAction != null)
                            {
                                // Go-to actions are numbered 1, 2, 3 and so on in usage order.
                                // Sequence therefore ends one past the last go-to action.
                                renameIconAction.Sequence = sequence++;
                                renameIconAction.Data = jumpInformation;
                                renameIconAction.AutomationType = EVPActionAutomationType.MostOutput;
                                renameIconAction.ImageSource = "/Pelnolia.Icons;component/Environment/GoTo_16.png";
                                renameIconAction.UICaption = string.Format(VPS7SystemLanguageManager.Instance.GetText(20001038, "@Go to {0}"), jumpInformation.BlockName);
                                renameIconAction.IsMainActionCommand = false;
                                renameIconAction.SetTooltipInfo(
                                    block.Name,
                                    VPS7SystemLanguageManager.Instance.GetText(20001040, "@Go to using of the block."),
                                    string.Empty,
                                    string.Empty);
                            }

                            // The same action data later drives the usage-update action, so it
                            // must hold every using block.
                            actionData.BlocksOfUsage.Add((IVPGlobalEventCacheOwner)block);

                            // method signal decode required
                            foreach (IVPS7CodeNetwork Network in block.GetNetworks.GetCodeNetworks)
                            {
                                // Every network of a using block is flagged, not only the one that
                                // matched, so the whole block's source is decoded again.
                                Network.Code.SourceCodeProvider.RequireDecoding = true;
                            }
                        }
                    }
                }

                // With no using block, execution falls through to return true and the symbol
                // change needs no follow-up.
                if (isUsed)
                {
                    if (isChanged)
                    {
                        var updateUsage = infoMessage.CreateAction(
                             EVPActionTypes.DeclareUpdatingSymbolUsageRequired, 
                             provider.CallbackConsistencyAction);

                        if (updateUsage != null)
                        {
                            // Takes the next free number, so it follows the go-to actions. For
                            // example, two using blocks give go-to actions 1 and 2 and this action
                            // 3.
                            updateUsage.Sequence = sequence;
                            updateUsage.Data = actionData;
                            updateUsage.AutomationType = EVPActionAutomationType.Automatic;
                            updateUsage.ImageSource = "/Pelnolia.Icons;component/Environment/Consistency_Warning_16.png";
                            updateUsage.UICaption = VPS7SystemLanguageManager.Instance.GetText(20001047, "@Change of use in the program");
                        }
                    }

                    provider.AddConsistencyMessage(infoMessage);
                    return false;
                }
            }

            return true;
        }
    }
}
