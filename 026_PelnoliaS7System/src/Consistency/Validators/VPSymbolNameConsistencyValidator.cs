/*
 * Checks that a symbol variable's name and address are unique among all non-deleted symbols in the
 * consistency context. It records or clears the matching errors on the symbol and its hardware
 * variable reference, and adds error messages plus one navigation action. When it finds or
 * resolves a conflict, it queues consistency checks on the other symbols involved so both sides
 * are re-evaluated. A deleted symbol instead queues a recheck of every symbol that currently has a
 * name or address error. Property-change notifications are then raised on a background dispatcher
 * action.
 */
using System;
using System.Linq;
using Pelnolia.S7System.Contracts.Variables;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.Languages;
using Pelnolia.S7System.Notification;
using Pelnolia.S7System.S7Variable;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.Consistency.Validators
{
    internal class VPSymbolNameConsistencyValidator : IVPConsistencyValidator
    {
        EVPConsistencyValidatorPriority IVPConsistencyValidator.Priority
        {
            get
            {
                return EVPConsistencyValidatorPriority.NameValidator;
            }
        }

        /// <summary>
        /// Returns true when the symbol has neither a name nor an address conflict, and true at
        /// once for synthetic UI child symbols. Returns false when the cast fails or when either
        /// conflict was found.
        /// </summary>
        bool IVPConsistencyValidator.CheckConsistency(IVPConsistencyMember consistencyMember)
        {
            IVPS7SymbolConsistencyProvider provider = consistencyMember.ConsistencyProvider as IVPS7SymbolConsistencyProvider;

            IVPS7ProjectVariable symbolVariable = consistencyMember as IVPS7ProjectVariable;

            if (provider == null || symbolVariable == null)
            {
                return false;
            }

            #region is synthetic symbol
            // Symbols that are UI owner children take no part in name or address uniqueness.
            if (symbolVariable is IVPItemUIOwnerChildren)
            {
                return true;
            }
            #endregion

            bool isNameError = false;
            bool isAddressError = false;

            if (symbolVariable.Status != EVPItemStatus.Deleted)
            {
                IVPS7AddressInfo address = symbolVariable.AddressInfo;

                // Names are compared upper-cased, so "Motor" and "MOTOR" conflict. A null name
                // becomes empty here, and a null name on the other symbol never matches.
                string symbolName = symbolVariable.Name?.ToUpper() ?? string.Empty;

                // Excludes the symbol itself by comparing the other symbol's SymbolId with this
                // one's Id, and skips deleted symbols.
                var allSymbols = from symbol in provider.Context.GetConsistencyMembers<IVPConsistencyMemberSymbol>().OfType<IVPS7ProjectVariable>()
                                 where
                                    !symbol.SymbolId.Equals(symbolVariable.Id)
                                    && !symbol.Status.Equals(EVPItemStatus.Deleted)
                                 select symbol;

                foreach (IVPS7ProjectVariable symbol in allSymbols)
                {
                    // A symbol with no group name conflicts on a plain name match, but it is not
                    // queued for a recheck.
                    if (string.IsNullOrWhiteSpace((symbol as IVPS7VariableProperties).GroupName))
                    {
                        isNameError |= symbolName.Equals(symbol.Name?.ToUpper());
                    }
                    else if (!(symbol as IVPS7VariableProperties).GroupName.Equals("Catalog") && symbolName.Equals(symbol.Name?.ToUpper()))
                    {
                        // A grouped symbol outside the "Catalog" group with the same name is a
                        // conflict. If it is not yet flagged, it is queued so it also gets the
                        // name error. Symbols in the "Catalog" group never cause a name conflict.
                        isNameError = true;
                        if (!symbol.IsNameError)
                        {
                            symbol.ConsistencyProvider.QueueConsistencyCheck();
                        }
                    }
                    else if (symbol.IsNameError)
                    {
                        // Another symbol still flagged with a name error, whose name equals this
                        // symbol's previous name, may have been freed by a rename. It is queued so
                        // its error can clear.
                        if (string.Equals(symbol.Name?.ToUpper(), symbolVariable.PreviousName?.ToUpper()))
                        {
                            symbol.ConsistencyProvider.QueueConsistencyCheck();
                        }
                    }

                    // Address comparison needs address info on both sides. Otherwise only the name
                    // check applies to that pair.
                    if (address == null || symbol.AddressInfo == null)
                    {
                        continue;
                    }

                    // Addresses clash only when prefix, byte and bit all match. For example, the
                    // same prefix with 4.0 and 4.1 is no conflict. A null prefix on the other
                    // symbol counts as a mismatch.
                    if (!(symbol.AddressInfo.PreFix?.Equals(address.PreFix) ?? false) || symbol.AddressInfo.ByteAddress != address.ByteAddress || symbol.AddressInfo.BitAddress != address.BitAddress)
                    {
                        continue;
                    }

                    bool isOveride = false;
                    if (symbol is IVPS7SymbolVariable sym)
                    {
                        if (symbolVariable is IVPS7SymbolVariable symbolVar)
                        {
                            // Two symbol variables with different scope ids may share an address
                            // without conflict.
                            if (!sym.ScopeId.Equals(symbolVar.ScopeId))
                            {
                                isOveride = true;
                            }
                        }
                    }

                    if (isOveride)
                    {
                        continue;
                    }

                    isAddressError = true;
                    // A symbol that already carries an address error is not queued again.
                    if (symbol.IsAddressError)
                    {
                        continue;
                    }

                    symbol.ConsistencyProvider?.QueueConsistencyCheck();
                }


                if (isNameError)
                {
                    string message = string.Format(VPS7SystemLanguageManager.Instance.GetText(20001041, "@The symbol name {1}.{0} is used by another symbols."), symbolVariable.Name, symbolVariable.OwnerName);
                    var errorMessage = provider.CreateConsistencyMessage(EVPErrorTypes.Error, message, EVPConsistencyMessageType.ConsistencyErrorSymbolNameUnique, true);
                    provider.AddConsistencyMessage(errorMessage);
                    // Sets name error code 20010000 on the symbol and on its hardware reference.
                    // The later branch clears it with code 0 once the conflict is gone.
                    provider.ValidateName(symbolVariable, 20010000);

                    if (symbolVariable is IVPS7SymbolVariable sch && sch.HwVariableReference != null)
                    {
                        provider.ValidateName(sch.HwVariableReference, 20010000);
                    }
                }
                else
                {
                    if (symbolVariable.IsNameError)
                    {
                        // Clearing happens only when the symbol is currently flagged, so symbols
                        // without an error are left untouched.
                        provider.ValidateName(symbolVariable, 0);
                        if (symbolVariable is IVPS7SymbolVariable sa && sa.HwVariableReference != null)
                        {
                            provider.ValidateName(sa.HwVariableReference, 0);
                        }
                    }
                }

                if (isAddressError)
                {
                    string message = string.Format(VPS7SystemLanguageManager.Instance.GetText(20001042, "@The address {1} of symbol {2}.{0} is used by another symbols"), symbolVariable.Name, symbolVariable.Address, symbolVariable.OwnerName);
                    var errorMessage = provider.CreateConsistencyMessage(EVPErrorTypes.Error, message, EVPConsistencyMessageType.ConsistencyErrorSymbolAddressUnique, true);
                    provider.AddConsistencyMessage(errorMessage);
                    // Uses the local ValidateAddress rather than the provider, mirroring the name
                    // handling with code 20010010.
                    ValidateAddress(symbolVariable, 20010010);

                    if (symbolVariable is IVPS7SymbolVariable sc && sc.HwVariableReference != null)
                    {
                        ValidateAddress(sc.HwVariableReference, 20010010);
                    }
                }
                else
                {
                    if (symbolVariable.IsAddressError)
                    {
                        ValidateAddress(symbolVariable, 0);
                        if (symbolVariable is IVPS7SymbolVariable sg && sg.HwVariableReference != null)
                        {
                            ValidateAddress(sg.HwVariableReference, 0);
                        }
                    }
                }

                // Only one multi-level navigation action is added per output entry, however many
                // times the check reruns while an error stands.
                if (provider.MessageOutputEntryInternal != null && (isNameError || isAddressError))
                {
                    if (provider.MessageOutputEntryInternal.Actions.All(ac => !ac.ActionType.Equals(EVPActionTypes.MultiLevelNavigation)))
                    {
                        var renameIconAction = provider.MessageOutputEntryInternal.CreateAction(
                             EVPActionTypes.MultiLevelNavigation,
                             provider.CallbackConsistencyAction);

                        if (renameIconAction != null)
                        {
                            renameIconAction.Sequence = 3;
                            renameIconAction.Data = CreateActionData(symbolVariable, provider);
                            renameIconAction.AutomationType = EVPActionAutomationType.Automatic;
                            renameIconAction.ImageSource = "/Pelnolia.Icons;component/Environment/Consistency_Error_16.png";
                            renameIconAction.UICaption = VPS7SystemLanguageManager.Instance.GetText(20001043, "@Parametrierung des Symbols korrigieren");
                            renameIconAction.SetTooltipInfo(
                                symbolVariable.Name,
                                string.Format(VPS7SystemLanguageManager.Instance.GetText(20001044, "@Die Parametrierung vom Symbol {0} manuell korrigieren."), symbolVariable.Name),
                                string.Empty,
                                string.Empty);
                        }
                    }
                }

                // Runs for every non-deleted symbol, with or without errors, so bound views pick
                // up cleared flags too.
                ReportSymbolConsistencyMessages(symbolVariable);
            }
            else
            {
                // A deleted symbol frees its name and address, so every symbol still flagged with
                // either error is queued to re-evaluate.
                var symbols = (from symbol in provider.Context.GetConsistencyMembers<IVPConsistencyMemberSymbol>().OfType<IVPS7ProjectVariable>()
                               where symbol.Status != EVPItemStatus.Deleted
                                        && (symbol.IsAddressError || symbol.IsNameError)
                               select symbol);

                foreach (IVPS7ProjectVariable symbol in symbols)
                {
                    symbol.ConsistencyProvider.QueueConsistencyCheck();
                }
            }

            // returns false when error must be reported
            return !isNameError && !isAddressError;
        }

        /// <summary>
        /// A positive code sets an address error on the symbol. A zero or negative code removes
        /// only codes 20010010 and 20001042 and leaves other address errors in place.
        /// </summary>
        private void ValidateAddress(IVPS7ProjectVariable symbol, int error)
        {
            if (error > 0)
            {
                symbol.SetError(EVPVariableErrorType.AddressError, false, error);
                return;
            }

            // ToList takes a snapshot, so removing entries from the error collection does not
            // disturb the enumeration.
            foreach (int err in symbol.Errors[EVPVariableErrorType.AddressError].ToList().Where(err => err == 20010010 || err == 20001042))
            {
                symbol.Errors[EVPVariableErrorType.AddressError].TryRemove(err);
            }
        }

        private void ReportSymbolConsistencyMessages(IVPS7ProjectVariable symbolVariable)
        {
            // Raises the notifications through a dispatcher background action with the symbol
            // passed in, rather than directly on the calling thread.
            VPApplicationDispatcherContainer.BackgroundAction<IVPS7ProjectVariable>(symbol =>
            {
                symbol.RaisePropertyChanged("IsAddressError");
                symbol.RaisePropertyChanged("InValidAddressError");
                symbol.RaisePropertyChanged("IsNameError");
                symbol.RaisePropertyChanged("InValidNameError");
                symbol.RaisePropertyChanged("HasError");
                symbol.RaisePropertyChanged("HasWarning");
                symbol.RaisePropertyChanged("Error");

                if (symbol.Status != EVPItemStatus.Deleted )
                {
                    // The owner's dynamic event handler is invoked with the Error change context
                    // only while the symbol still has a name or address error.
                    if (symbol.IsAddressError || symbol.IsNameError)
                    {
                        VPDynamicEventManager.Instance.InvokeHandler((IVPGlobalEventCacheOwner)symbol.Owner, "{02948E1A-ED10-4446-9556-3E45540CA667}", symbol, EVPVariableChangeContext.Error);
                    }
                }
            },
            symbolVariable);
        }

        private VPSymbolConsistencyActionData CreateActionData(IVPS7ProjectVariable symbolVariable, IVPS7SymbolConsistencyProvider provider)
        {
            var result = new VPSymbolConsistencyActionData(
                symbolVariable,
                provider.SymbolUsages);

            return result;
        }
    }
}
