/*
 * Flags a block whose symbol name is also used by another live symbol in the project, and
 * refreshes the error state of other symbols once a block is marked for deletion. The member must
 * be all of these: a block with a symbol variable, an S7 block, an item and a UI owner, and its
 * provider must be a symbol consistency provider. Otherwise the check returns false and produces
 * no message. For a block that is not deleted, a duplicate name in the project's symbolic cache
 * produces a consistency message with an open action, a name validation and a UI error. For a
 * deleted block, other cached symbols carrying address or name errors are revalidated and their UI
 * state is refreshed.
 */
using System;
using System.Linq;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.Languages;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.S7System.Consistency.Validators
{
    /// <summary>
    ///     Validates if the block name is equal to the symbol name.
    /// </summary>
    internal class VPBlockNameConsistencyValidator : IVPConsistencyValidator
    {
        /// <summary>
        ///     Gets the priority at which the order validators are executed.
        /// </summary>
        EVPConsistencyValidatorPriority IVPConsistencyValidator.Priority => EVPConsistencyValidatorPriority.High;

        /// <summary>
        ///     Checks the consistency of the <see cref="IVPConsistencyMember" />.
        /// </summary>
        /// <param name="consistencyMember">The consistency member.</param>
        bool IVPConsistencyValidator.CheckConsistency(IVPConsistencyMember consistencyMember)
        {
            IVPS7SymbolConsistencyProvider consistencyProvider =
                consistencyMember.ConsistencyProvider as IVPS7SymbolConsistencyProvider;
            // The symbol variable is only available through the block interface, so a member that
            // is not a block leaves it null and fails the guard below.
            IVPConsistencyMemberBlock block = consistencyMember as IVPConsistencyMemberBlock;
            IVPS7Block s7Block = consistencyMember as IVPS7Block;
            IVPS7ProjectVariable symbolVariable = null;
            IVPItem item = consistencyMember as IVPItem;
            IVPItemUIOwner itemUiOwner = consistencyMember as IVPItemUIOwner;

            if (block != null)
                symbolVariable = block.SymbolVariable;

            // A missing interface or symbol variable counts as inconsistent but adds no message
            // and no UI error.
            if (consistencyProvider == null || symbolVariable == null || s7Block == null ||
                item == null || itemUiOwner == null) return false;

            // The symbolic cache belongs to the owning project, so both branches scan every symbol
            // of that project, not only this block's.
            var consistency = s7Block.ProjectOwner.SymbolicCache;

            if (item.ItemData.Status != EVPItemStatus.Delete)
            {

                // A clash is an entry that is not deleted, has an id other than this symbol's, has
                // a project-variable source outside the "Catalog" group, and has an Equals-equal
                // name. A null group name counts as outside the group. Example: two live blocks
                // whose symbols are both named "Motor" clash, but they do not clash if one of them
                // is in group "Catalog".
                if (consistency.GetEntries().Where(entry =>
                    // Check only symbols that are non-delete
                    entry.Source.Status != EVPItemStatus.Delete &&

                    // Ignore the current managed symbol variable
                    !entry.SymbolId.Equals(symbolVariable.Id)
                ).Where(cacheEntry => cacheEntry.Source as IVPS7ProjectVariable != null).Select(cacheEntry => cacheEntry.Source as IVPS7ProjectVariable).Where(symbol => symbol != null).Where(symbol =>
                      !(symbol.GroupName?.Equals("Catalog") ?? false) &&
                      symbol.Name.Equals(symbolVariable.Name)).Any())
                {
                    // The format takes the name as {0} and the owner as {1}, so the text shows
                    // owner.name.
                    string text = String.Format(VPS7SystemLanguageManager.Instance.GetText(20001041, "@The symbol name {1}.{0} is used by another symbols."), symbolVariable.Name, symbolVariable.OwnerName);
                    IVPConsistencyOutputEntry entry = consistencyProvider.CreateConsistencyMessage(EVPErrorTypes.Consistency,
                       text, EVPConsistencyMessageType.MultipleSymbolEntry | EVPConsistencyMessageType.NameError, true);

                    // CreateAction may return null; the message is then still added and reported,
                    // only without an action.
                    IVPConsistencyMessageAction symbolNamesDifferAction = entry.CreateAction(EVPActionTypes.Open, consistencyProvider.CallbackConsistencyAction);
                    if (symbolNamesDifferAction != null)
                    {
                        symbolNamesDifferAction.Sequence = 3;
                        // The action data pairs the symbol with its provider's SymbolUsages, or
                        // with null when that provider is not a symbol consistency provider.
                        symbolNamesDifferAction.Data = CreateActionData(symbolVariable);
                        symbolNamesDifferAction.AutomationType = EVPActionAutomationType.Semi;
                        symbolNamesDifferAction.ImageSource = "/Pelnolia.Icons;component/Environment/Consistency_Error_16.png";
                        symbolNamesDifferAction.UICaption = VPS7SystemLanguageManager.Instance.GetText(20001043, "@Parametrierung des Symbols korrigieren");
                        symbolNamesDifferAction.SetTooltipInfo(symbolVariable.Name, String.Format(VPS7SystemLanguageManager.Instance.GetText(20001044, 
                            "@Die Parametrierung vom Symbol {0} manuell korrigieren."), symbolVariable.Name), string.Empty, string.Empty);
                    }

                    // The entry is added only after its action is fully configured.
                    consistencyProvider.AddConsistencyMessage(entry);

                    // Name validation runs for the symbol language id after the message is
                    // recorded.
                    consistencyProvider.ValidateName(symbolVariable, VPAbstractCompiler.SymbolLanguageId);

                    // The UI error reuses the message text under the owner name, and the duplicate
                    // case is the only path in this method that returns false after the guard.
                    itemUiOwner.SetObjectConsistencyErrorAsync(new VPItemInfoStatusInfoConsistencyError(symbolVariable.OwnerName, text));
                    return false;
                }
            }
            else
            {
                // Update all symbols in the cache with a "Name-Error", because a symbol entry is deleted,
                // otherwise this error will always be valid.
                var symbolsWithError = consistency.GetEntries()
                    .Where(entry => entry.Source.Status != EVPItemStatus.Delete &&
                                    !entry.SymbolId.Equals(symbolVariable.Id))
                    .Where(cacheEntry => cacheEntry.Source as IVPS7ProjectVariable != null)
                    .Select(cacheEntry => cacheEntry.Source as IVPS7ProjectVariable)
                    .Where(symbol => symbol != null && (symbol.IsAddressError || symbol.IsNameError));

                // The query is deferred and runs here, while the deleted block's own symbol stays
                // excluded by its id.
                foreach (var symbol in symbolsWithError)
                {
                    // Revalidating may clear the name error now that the deleted entry no longer
                    // counts.
                    symbol.ValidateVariableName(false);
                    ReportSymbolConsistencyMessages(symbol);

                    var symbolItemUiOwner = (symbol as IVPItemUIOwnerChildren)?.ItemUIOwnerContext;
                    // The UI error is reset only when revalidation cleared the name error and the
                    // symbol has a UI owner context; otherwise the displayed error stays.
                    if (symbol.IsNameError == false && symbolItemUiOwner != null)
                        symbolItemUiOwner.ResetConsistencyErrorAsync();
                }

            }
            // Reached for a deleted block, and for a live block without a duplicate name.
            return true;
        }

        /// <summary>
        /// Reports symbol consistency messages.
        /// </summary>
        /// <param name="symbolVariable">The symbol variable.</param>
        private void ReportSymbolConsistencyMessages(IVPS7ProjectVariable symbolVariable)
        {
            // Raises change notifications for every error-related property on the symbol, so that
            // bound views re-read the state that ValidateVariableName may have changed.
            VPApplicationDispatcherContainer.BackgroundAction(symbol =>
            {
                symbol.RaisePropertyChanged("IsAddressError");
                symbol.RaisePropertyChanged("InValidAddressError");
                symbol.RaisePropertyChanged("IsNameError");
                symbol.RaisePropertyChanged("InValidNameError");
                symbol.RaisePropertyChanged("HasError");
                symbol.RaisePropertyChanged("HasWarning");
                symbol.RaisePropertyChanged("Error");
            }, symbolVariable);
        }

        /// <summary>
        /// Creates the data of action.
        /// </summary>
        /// <returns>Action data</returns>
        private VPSymbolConsistencyActionData CreateActionData(IVPS7ProjectVariable symbolVariable)
        {
            // The provider cast uses the symbol's own consistency provider, not the block's.
            return new VPSymbolConsistencyActionData(symbolVariable, (symbolVariable.ConsistencyProvider as IVPS7SymbolConsistencyProvider)?.SymbolUsages);
        }
    }
}
