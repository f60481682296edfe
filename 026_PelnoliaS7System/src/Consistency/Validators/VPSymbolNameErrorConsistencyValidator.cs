/*
 * Checks the name of one S7 project variable against the smart variable naming rules and records a
 * soft error message through the symbol consistency provider when it fails. Members that are not
 * S7 project variables with a symbol provider are rejected, and UI owner children and system
 * variables pass unchecked. ValidateName also updates the variable's own NameError set, adding the
 * rule's error code on failure and clearing stale codes on success. A single symbol fix action is
 * then attached to the provider's message entry, and property change notifications are queued on
 * every checked path.
 */
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.Implementation;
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
	internal class VPSymbolNameErrorConsistencyValidator : IVPConsistencyValidator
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

			// ValidateName changes the variable's error set, so InValidNameError below reflects
			// the code it just stored.
			if (!ValidateName(variable))
			{
				hasConsistencyError = true;
				var message = string.Format(VPS7SystemLanguageManager.Instance.GetText((int)TextConstantsS7.SymbolNameIsInvalidNumbered, "@The symbol name of {1}.{0} is invalid."), variable.Name, variable.OwnerName);
				var messageEntry = provider.CreateConsistencyMessage(EVPErrorTypes.SoftError, message, EVPConsistencyMessageType.SymbolTable_NameError, createDefaultAction: true);
				messageEntry.MessageDetail = variable.InValidNameError;
				provider.AddConsistencyMessage(messageEntry);
			}

			// Only one symbol fix action is allowed per message entry, so an action already added
			// to the same entry by the address validator is reused rather than duplicated.
			if (provider.MessageOutputEntryInternal != null && hasConsistencyError)
			{
				if (provider.MessageOutputEntryInternal.Actions.All((ac) => ac.ActionType != EVPActionTypes.FixProblem_SymbolFix))
				{
					// Create action for consistent correction
					var nameAction = provider.MessageOutputEntryInternal.CreateAction(EVPActionTypes.FixProblem_SymbolFix, provider.CallbackConsistencyAction);
					if (nameAction != null)
					{
						nameAction.Sequence = 3;
						nameAction.Data = CreateActionData(variable, provider);
						nameAction.AutomationType = EVPActionAutomationType.PrivilegedAccess;
						nameAction.ImageSource = "/Pelnolia.Icons;component/Environment/Consistency_Error_16.png";
						nameAction.UICaption = VPS7SystemLanguageManager.Instance.GetText((int)TextConstantsS7.ButtonFixSymbolCaptionNumbered, "@Parametrierung des Symbols korrigieren");
						nameAction.SetTooltipInfo(variable.Name, string.Format(VPS7SystemLanguageManager.Instance.GetText((int)TextConstantsS7.ButtonFixSymbolHintNumbered, "@Die Parametrierung vom Symbol {0} manuell korrigieren."), variable.Name));
					}
				}
			}

			ReportSymbolConsistencyMessages(variable);
			return !hasConsistencyError;
		}

		/// <summary>
		/// Returns whether the naming rule produced no error code and keeps the variable's
		/// NameError set in step with that result.
		/// </summary>
		private bool ValidateName(IVPS7ProjectVariable symbol)
		{
			// The rule is run at the smart restriction level, and its error code is kept for both
			// the error set and the return value.
			bool isValid = VPProjectVariableHelper.TestVariableName(symbol as IVPProjectVariableNameOwner, out int error, EVPRestrictLevel.Smart, false);
			if (!isValid)
			{
				symbol.SetError(EVPVariableErrorType.NameError, false, error);
			}
			else
			{
				// On success, every NameError code is removed except the two listed codes, which
				// this rule does not clear. ToList takes a snapshot first, so removing keys does
				// not disturb the enumeration. For example, a set holding a stale rule code and
				// the name in use code keeps only the name in use code.
				foreach (int key in symbol.Errors[EVPVariableErrorType.NameError].ToList().Where((err) => err != (int)TextConstantsS7.VarNameInUsedNoTooltipNumbered && err != (int)TextConstantsS7.SymbolConsistencySymbolNameInvalidNumbered))
					symbol.Errors[EVPVariableErrorType.NameError].TryRemove(key);
			}
			// The result comes from the error code rather than from isValid, so an error code of 0
			// counts as valid.
			return error == 0;
		}

		private void ReportSymbolConsistencyMessages(IVPS7ProjectVariable symbolVariable)
		{
			VPApplicationDispatcherContainer.BackgroundAction((symbol) =>
			{
				symbol.RaisePropertyChanged(nameof(IVPS7ProjectVariable.IsNameError));
				symbol.RaisePropertyChanged(nameof(IVPS7ProjectVariable.InValidNameError));
				symbol.RaisePropertyChanged(nameof(IVPS7ProjectVariable.HasError));
				symbol.RaisePropertyChanged(nameof(IVPS7ProjectVariable.HasWarning));
				symbol.RaisePropertyChanged(nameof(IVPS7ProjectVariable.Error));

				// The owner's error event fires for either a name error or an address error, so
				// one event covers both validators' results.
				if (symbol.IsAddressError || symbol.IsNameError)
					VPDynamicEventManager.Instance.InvokeHandler(symbol.Owner, "{02948E1A-ED10-4446-9556-3E45540CA667}", symbol, EVPVariableChangeContext.Error);
			}, symbolVariable);
		}

		private VPSymbolConsistencyActionData CreateActionData(IVPS7ProjectVariable symbolVariable, IVPS7SymbolConsistencyProvider provider)
		{
			return new VPSymbolConsistencyActionData(symbolVariable, provider.SymbolUsages);
		}

	}
}
