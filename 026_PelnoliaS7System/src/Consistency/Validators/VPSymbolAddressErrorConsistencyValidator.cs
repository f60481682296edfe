/*
 * Checks the address of one S7 project variable through its symbol consistency provider and
 * records a soft error message when the provider rejects it. Members with another provider or type
 * are left to other validators, and UI owner children and system variables pass unchecked. On an
 * error, a single symbol fix action is added to the provider's message entry, carrying the
 * variable and the provider's symbol usages. Property change notifications are queued on every
 * checked path, whether the check found an error or not.
 */
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.Languages;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPManagement;
using System;
using System.Linq;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.S7System.Notification;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;

namespace Pelnolia.S7System.Consistency.Validators
{
	internal class VPSymbolAddressErrorConsistencyValidator : IVPConsistencyValidator
	{
		EVPConsistencyValidatorPriority IVPConsistencyValidator.Priority => EVPConsistencyValidatorPriority.NameError;

		bool IVPConsistencyValidator.CheckConsistency(IVPConsistencyMember consistencyMember)
		{
			var hasConsistencyError = false;

			// Validator not responsible for member
			if (!(consistencyMember.ConsistencyProvider is IVPS7SymbolConsistencyProvider provider) || !(consistencyMember is IVPS7ProjectVariable variable))
				return false;

			// item ui owner children like symbol table footer are always consistent
			if (variable is IVPItemUIOwnerChildren)
				return true;

			// don't validate system symbol variable
			if (variable.Status == EVPItemStatus.System)
				return true;

			// When the address info is valid but the offset exceeds 65535 (for example 70000),
			// CreateAddressInfo is called before ValidateAddress, so the provider sees the address
			// info as it stands after that call.
			if (variable.AddressInfo.IsValid && variable.AddressOffset > ushort.MaxValue)
				variable.AddressInfo.CreateAddressInfo();

			// The provider decides validity, and its detail text is read back from the variable's
			// InValidAddressError below.
			if (!provider.ValidateAddress(variable))
			{
				hasConsistencyError = true;
				var message = string.Format(VPS7SystemLanguageManager.Instance.GetText((int)TextConstantsS7.SymbolConsistencyAddressIsInvalidNumbered, "@The address {1} of symbol {2}.{0} is invalid"), variable.Name, variable.Address, variable.OwnerName);
				// With createDefaultAction set, the provider may attach its own default action,
				// which is separate from the symbol fix action added below.
				var messageEntry = provider.CreateConsistencyMessage(EVPErrorTypes.SoftError, message, EVPConsistencyMessageType.SymbolTable_AddressError, createDefaultAction: true);
				messageEntry.MessageDetail = variable.InValidAddressError;
				provider.AddConsistencyMessage(messageEntry);
			}

			// This block runs only after this call has added an error message, so the provider's
			// current output entry is the one the fix action is attached to.
			if (provider.MessageOutputEntryInternal != null && hasConsistencyError)
			{
				// Only one symbol fix action is allowed per message entry, so a fix already added
				// to the same entry by the name validator is not duplicated.
				if (provider.MessageOutputEntryInternal.Actions.All((ac) => ac.ActionType != EVPActionTypes.FixProblem_SymbolFix))
				{
					// Create action for consistent correction
					var addressAction = provider.MessageOutputEntryInternal.CreateAction(EVPActionTypes.FixProblem_SymbolFix, provider.CallbackConsistencyAction);
					if (addressAction != null)
					{
						addressAction.Sequence = 3;
						addressAction.Data = CreateActionData(variable, provider);
						addressAction.AutomationType = EVPActionAutomationType.PrivilegedAccess;
						addressAction.ImageSource = "/Pelnolia.Icons;component/Environment/Consistency_Error_16.png";
						addressAction.UICaption = VPS7SystemLanguageManager.Instance.GetText((int)TextConstantsS7.ButtonFixSymbolCaptionNumbered, "@Parametrierung des Symbols korrigieren");
						addressAction.SetTooltipInfo(variable.Name, string.Format(VPS7SystemLanguageManager.Instance.GetText((int)TextConstantsS7.ButtonFixSymbolHintNumbered, "@Die Parametrierung vom Symbol {0} manuell korrigieren."), variable.Name));
					}
				}
			}

			// This runs even when no error was found, so an address error that has gone away is
			// also refreshed in bound views.
			ReportSymbolConsistencyMessages(variable);
			// Returns false both for an address error and for members this validator does not
			// handle.
			return !hasConsistencyError;
		}

		private void ReportSymbolConsistencyMessages(IVPS7ProjectVariable symbolVariable)
		{
			// The notifications are queued through the dispatcher container with the variable
			// passed as the argument, rather than raised directly from the caller's thread.
			VPApplicationDispatcherContainer.BackgroundAction((symbol) =>
			{
				symbol.RaisePropertyChanged(nameof(IVPS7ProjectVariable.IsAddressError));
				symbol.RaisePropertyChanged(nameof(IVPS7ProjectVariable.InValidAddressError));
				symbol.RaisePropertyChanged(nameof(IVPS7ProjectVariable.HasError));
				symbol.RaisePropertyChanged(nameof(IVPS7ProjectVariable.HasWarning));
				symbol.RaisePropertyChanged(nameof(IVPS7ProjectVariable.Error));

				// The error event on the owner is fired only while the variable still reports an
				// address error.
				if (symbol.IsAddressError)
					VPDynamicEventManager.Instance.InvokeHandler(symbol.Owner, "{02948E1A-ED10-4446-9556-3E45540CA667}", symbol, EVPVariableChangeContext.Error);
			}, symbolVariable);
		}

		private VPSymbolConsistencyActionData CreateActionData(IVPS7ProjectVariable symbolVariable, IVPS7SymbolConsistencyProvider provider)
		{
			return new VPSymbolConsistencyActionData(symbolVariable, provider.SymbolUsages);
		}

	}
}
