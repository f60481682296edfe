/*
 * Tracks consistency for one S7 project variable: the constructor registers four validators, and
 * CheckConsistency clears the messages it recorded earlier, runs the base check, stamps the check
 * time and then refreshes error and warning markers on the variable tables of the owner's
 * container. CreateConsistencyMessage builds messages that can carry a main "go to" action whose
 * callback is CallbackConsistencyAction. That callback opens properties, jumps into code through
 * the symbol usage collector, applies a proposed name or address, or notifies blocks with broken
 * usages. ValidateName and ValidateAddress edit the variable's error lists directly, adding or
 * removing specific error codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;

using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPLogging;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPFolders;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.S7System.Consistency.Validators;
using Pelnolia.S7System.Contracts.Variables;
using Pelnolia.S7System.Extension.Compiler;
using Pelnolia.S7System.Extension.Environment;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Implementation;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.Languages;
using Pelnolia.S7System.S7Variable;

namespace Pelnolia.S7System.Consistency
{
    /// <summary>
    /// Object to provide consistency and data management to the global VP language manager instance.
    /// </summary>
    public class VPS7SymbolConsistencyProvider : VPConsistencyProviderBase, IVPS7SymbolConsistencyProvider
    {
        /// <summary>
        /// Holds the context's engine cast to the symbol engine type; it stays null when the
        /// context is null or its engine is of another type.
        /// </summary>
        private readonly IVPSymbolConsistencyEngineBase _symbolEngineContext;

        /// <summary>
        /// Null when the owner is not a VPS7ProjectVariableBase; in that case AddConsistencyMessage
        /// ignores messages and the CreateConsistencyMessage overload returns null.
        /// </summary>
        private VPS7ProjectVariableBase OwnerAsSymbol => Owner as VPS7ProjectVariableBase;

        /// <summary>
        /// Set in the constructor and again in the finally block of every CheckConsistency call, so
        /// it advances even when the check throws.
        /// </summary>
        public DateTime LastConsistencyCheckTime { get; private set; }

        public override bool IsNewCodeTimestampNeeded { get; set; }

        /// <summary>
        /// Used as the message source and as the source of the table status entries, so it appears
        /// in both the output list and the table markers.
        /// </summary>
        public override string ConsistencySourceName => Owner.MemberName;

        /// <summary>
        /// Yields null rather than throwing when no symbol engine is available.
        /// </summary>
        IVPS7SymbolUsageCollector IVPS7SymbolConsistencyProvider.SymbolUsages => _symbolEngineContext?.SymbolUsages;

        IVPConsistencyEngineContext IVPS7SymbolConsistencyProvider.Context => ConsistencyEngineContext;

        /// <summary>
        /// Registers the four validators with the base class in the listed order; the base
        /// CheckConsistency called later works with whatever was registered here.
        /// </summary>
        public VPS7SymbolConsistencyProvider(IVPConsistencyMember owner, IVPConsistencyEngineContext consistencyEngineContext) : base(owner, consistencyEngineContext)
        {
            LastConsistencyCheckTime = DateTime.Now;
            // A plain "as" cast, so a non-symbol engine leaves the field null instead of failing
            // construction.
            _symbolEngineContext = consistencyEngineContext?.ConsistencyEngine as IVPSymbolConsistencyEngineBase;

            RegisterConsistencyValidator<VPSymbolNameErrorConsistencyValidator>();
            RegisterConsistencyValidator<VPSymbolAddressErrorConsistencyValidator>();
            RegisterConsistencyValidator<VPSymbolNameConsistencyValidator>();
            RegisterConsistencyValidator<VPSymbolCompileRequiredConsistencyValidator>();
        }

        /// <summary>
        /// Collects every symbol variable of the owner's container, groups the ones with errors and
        /// the ones with warnings by TargetTableId, then marks the project-wide table and each
        /// affected table. Tables without problems are reset. Exceptions are swallowed; this runs
        /// from the finally block of CheckConsistency, so an exception here would otherwise escape
        /// it.
        /// </summary>
        private void UpdateVariableTablesConsistencyStatus()
        {
            try
            {
                // Any null link in this chain leaves the list null, and then no table state
                // changes at all.
                var relatedSymbolMembers = OwnerAsSymbol?.Owner?.UnionOfVariables()?.OfType<IVPS7SymbolVariable>()?.ToList();

                if (relatedSymbolMembers != null)
                {
                    // The container supplies the individual tables through UnionOfSymbolTables;
                    // the next line fetches the table that shows all variables.
                    var symbolTableContainer = VPSymbolicSynchronisationHelper.GetSymbolTableContainer(OwnerAsSymbol.Owner);
                    var projectSymbolTable = VPSymbolicSynchronisationHelper.GetVariableTable(OwnerAsSymbol.Owner, EVDViewModelInterfaceType.AllVariablesSymbolicInterface);

                    // Example: A has an error in T1, B a warning in T1, C a warning in T2; this
                    // yields error groups {T1} and warning groups {T1, T2}, and the filter below
                    // trims the warnings to {T2}.
                    var errorInSymbolTableGroups = relatedSymbolMembers.Where(ConsistencySymbolInfo => ConsistencySymbolInfo.HasError).GroupBy(grp => grp.TargetTableId).ToList();
                    var warningInSymbolTableGroups = relatedSymbolMembers.Where(ConsistencySymbolInfo => ConsistencySymbolInfo.HasWarning).GroupBy(grp => grp.TargetTableId).ToList();

                    // Remove tables, which have errors (may the same symbol has an warning, but error has higher prio)
                    warningInSymbolTableGroups = warningInSymbolTableGroups.Where(grp => !errorInSymbolTableGroups.Any(errGrp => Equals(errGrp.Key, grp.Key))).ToList();

                    // Set or remove table state symbols for tables, which has errors (or not).
                    // Projectvariablestable
                    if (errorInSymbolTableGroups.Any())
                    {
                       (projectSymbolTable as IVPItemUIOwner)?.SetObjectConsistencyErrorAsync(new VPItemInfoStatusInfoConsistencyError(ConsistencySourceName, VPGlobalLanguageManager.Instance.GetText(20001054, "The variable table has consistency error(s).")));

                        // Tables are looked up by TableId; a key without a matching table, or one
                        // that is not an IVPItemUIOwner, is skipped through the null-conditional
                        // call.
                        foreach (var tableInErrorGroup in errorInSymbolTableGroups)
                        {
                            (symbolTableContainer.UnionOfSymbolTables.FirstOrDefault(tbl => tbl.TableId.Equals(tableInErrorGroup.Key)) as IVPItemUIOwner)?.SetObjectConsistencyErrorAsync(new VPItemInfoStatusInfoConsistencyError(ConsistencySourceName, VPGlobalLanguageManager.Instance.GetText(20001054, "The variable table has consistency error(s).")));
                        }
                    }

                    // Each remaining warning table gets its error marker reset before the warning
                    // is set, so it never shows both.
                    if (warningInSymbolTableGroups.Any())
                    {
                        // Non errors in table (but warnings - because they can only exist exclusively)
                        if (!errorInSymbolTableGroups.Any())
                        {
                            (projectSymbolTable as IVPItemUIOwner)?.ResetConsistencyErrorAsync();
                            (projectSymbolTable as IVPItemUIOwner)?.SetObjectConsistencyWarningAsync(new VPItemInfoStatusInfoConsistencyWarning(ConsistencySourceName, VPGlobalLanguageManager.Instance.GetText(20001055, "The variable table has consistency warning(s).")));
                        }

                        // Warnings in table
                        foreach (var tableInWarningGroup in warningInSymbolTableGroups)
                        {
                            (symbolTableContainer.UnionOfSymbolTables.FirstOrDefault(tbl => tbl.TableId.Equals(tableInWarningGroup.Key)) as IVPItemUIOwner)?.ResetConsistencyErrorAsync();
                            (symbolTableContainer.UnionOfSymbolTables.FirstOrDefault(tbl => tbl.TableId.Equals(tableInWarningGroup.Key)) as IVPItemUIOwner)?.SetObjectConsistencyWarningAsync(new VPItemInfoStatusInfoConsistencyWarning(ConsistencySourceName, VPGlobalLanguageManager.Instance.GetText(20001055, "The variable table has consistency warning(s).")));
                        }
                    }

                    // With no problem symbols at all, both markers are cleared on the project
                    // table, and then on every table of the container.
                    if (!errorInSymbolTableGroups.Any() && !warningInSymbolTableGroups.Any())
                    {
                        (projectSymbolTable as IVPItemUIOwner)?.ResetConsistencyErrorAsync();
                        (projectSymbolTable as IVPItemUIOwner)?.ResetConsistencyWarningAsync();

                        // The individual tables are only reset when the project table itself is an
                        // IVPItemUIOwner.
                        if (projectSymbolTable is IVPItemUIOwner)
                        {
                            // OfType skips tables that cannot show UI state.
                            foreach (var tableGroup in symbolTableContainer.UnionOfSymbolTables.OfType<IVPItemUIOwner>())
                            {
                                tableGroup.ResetConsistencyErrorAsync();
                                tableGroup.ResetConsistencyWarningAsync();
                            }
                        }
                    }
                    else
                    {
                        // Candidate tables for a reset exclude the all-variables table, whose
                        // state was already set in the branches above.
                        var symbolTableGuids = symbolTableContainer.UnionOfSymbolTables.Where(tbl => tbl.InterfaceType != EVDViewModelInterfaceType.AllVariablesSymbolicInterface).Select(tbl => tbl.TableId).ToList();

                        var tableGuidsInError = errorInSymbolTableGroups.Select(grp => grp.Key).ToList();
                        var tableGuidsInWarning = warningInSymbolTableGroups.Select(grp => grp.Key).ToList();
                        // Merges warning keys into the error key list so one Except removes both
                        // kinds; example: tables T1, T2, T3 with errors in T1 and warnings in T2
                        // leaves only T3 to reset.
                        tableGuidsInError.AddRange(tableGuidsInWarning.ToList());

                        // Reset other errors of tables, which have no error or warning
                        var problemFreeTableGuids = symbolTableGuids.Except(tableGuidsInError).ToList();
                        // Clears both markers on each table that no error or warning symbol points
                        // to.
                        foreach (var tableGuid in problemFreeTableGuids)
                        {
                            (symbolTableContainer.UnionOfSymbolTables.FirstOrDefault(tbl => tableGuid.Equals(tbl.TableId)) as IVPItemUIOwner)?.ResetConsistencyErrorAsync();
                            (symbolTableContainer.UnionOfSymbolTables.FirstOrDefault(tbl => tableGuid.Equals(tbl.TableId)) as IVPItemUIOwner)?.ResetConsistencyWarningAsync();
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // Ignored
            }
        }

        /// <summary>
        /// Uses the owning symbol as the message owner, so messages created through the base
        /// signature always concern this provider's variable.
        /// </summary>
        public override IVPConsistencyOutputEntry CreateConsistencyMessage(EVPErrorTypes type, string message, EVPConsistencyMessageType msgType, bool createDefaultAction, VPConsistencyJumpToDataItem consistencyJumpToDataItem = null)
        {
            return CreateConsistencyMessage(type, message, msgType, createDefaultAction, OwnerAsSymbol, consistencyJumpToDataItem);
        }

        /// <summary>
        /// The first message becomes the root entry and later ones are attached as its
        /// sub-messages; null messages, or a non-symbol owner, are ignored.
        /// </summary>
        public override void AddConsistencyMessage(IVPConsistencyOutputEntry subMessage)
        {
            if (subMessage == null || OwnerAsSymbol == null)
                return;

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
        /// Drops this owner's earlier output and the root entry before the base check, so
        /// AddConsistencyMessage starts a new root for this run. Returns the base result, or false
        /// when an exception was swallowed.
        /// </summary>
        public override bool CheckConsistency()
        {
            try
            {
                // Remove all output entries of this instance
                MessageOutputEntryInternal?.RemoveOutput(err => err.Identifier == OwnerAsSymbol);
                // Clearing the root here is what makes the next added message become a new root
                // instead of a sub-message of stale output.
                MessageOutputEntryInternal = null;

                // Call base implementation
                return base.CheckConsistency();
            }
            catch (System.Exception)
            {
                // Ignored
            }
            finally
            {
                // Runs after both success and failure, so the timestamp and the table markers
                // reflect every attempt.
                LastConsistencyCheckTime = DateTime.Now;
                UpdateVariableTablesConsistencyStatus();
            }

            return false;
        }

        /// <summary>
        /// Handles the actions created by CreateConsistencyMessage and the resolve actions. Returns
        /// true when a known action type is handled. Returns false for a null context, an unknown
        /// type, a read-only alias table or an exception, which is wrapped and flushed.
        /// </summary>
        public override bool CallbackConsistencyAction(EVPActionTypes type, IVPConsistencyOutputEntry context)
        {
            try
            {
                if (context != null)
                {
                    switch (type)
                    {
                        case EVPActionTypes.ShowProperties:
                            {
                                // Defaults to this provider's variable; a
                                // VPConsistencyMessageOutput can name another variable as its
                                // action member, which then takes precedence.
                                var elem = OwnerAsSymbol;
                                
                                if (context is VPConsistencyMessageOutput consOut)
                                    elem = consOut.ConsistencyActionMember as VPS7ProjectVariableBase ?? OwnerAsSymbol;

                                // The UI owner context's executer is preferred; its MainCommand
                                // runs directly, otherwise ExecuteCommand is called with this
                                // provider as argument.
                                if ((elem as IVPItemUIOwnerChildren)?.ItemUIOwnerContext is IVPCommandExecuter ownerContextExecuter)
                                {
                                    // Run command (use fast way!)
                                    if (ownerContextExecuter.MainCommand != null)
                                    {
                                        ownerContextExecuter.MainCommand.Execute();
                                    }
                                    else
                                    {
                                        ownerContextExecuter.ExecuteCommand(null, this);
                                    }
                                }
                                else if (elem?.Owner is IVPCommandExecuter executer)
                                {
                                    // A read-only alias table blocks the command and makes the
                                    // callback return false.
                                    if (executer is IVPS7AliasVariableTable alias)
                                    {
                                        if (alias.ItemData?.Status == EVPItemStatus.ReadOnly)
                                            return false;
                                    }

                                    // Run command (use fast way!)
                                    if (executer.MainCommand != null)
                                    {
                                        executer.MainCommand.Execute();
                                    }
                                    else
                                    {
                                        executer.ExecuteCommand(null, this);
                                    }
                                }

                                // Reports handled even when neither executer was found and nothing
                                // ran.
                                return true;
                            }
                        case EVPActionTypes.OpenConsistencySource:
                            {
                                // Picks the action whose Sequence equals the message's current
                                // sequence; the default action built below uses sequence -1.
                                IVPConsistencyMessageAction action = context.Actions.FirstOrDefault(ac => ac.Sequence == context.CurrentActionSequence) as IVPConsistencyMessageAction;

                                var consistencyJumpToData = action?.Data as VPConsistencyJumpToDataItem;

                                // Jumps only when jump data exists, a usage's code unit has the
                                // block's name, that unit is a command executer, and it offers a
                                // command named "jumpToCode"; if any step fails nothing runs, yet
                                // true is still returned.
                                if (consistencyJumpToData != null && _symbolEngineContext.SymbolUsages.Usages.FirstOrDefault(us => us.CodeUnit.Name.Equals(consistencyJumpToData.BlockName))?.CodeUnit is IVPCommandExecuter cmdJumpOwner && cmdJumpOwner.Commands.FirstOrDefault(cmd => cmd.Identifier.Name == "jumpToCode") is IVPCommand cmdJumpTo)
                                {
                                    // The target position is built from the block name, network
                                    // and line number carried in the jump data.
                                    var jumpToDataItem = new VPDisplayErrorCodePosition(consistencyJumpToData.BlockName, consistencyJumpToData.Network, consistencyJumpToData.LineNumber);
                                    cmdJumpTo.Execute(jumpToDataItem);
                                }
                                return true;
                            }
                        case EVPActionTypes.ConsistencyResolveNameErrorCode:
                            {
                                // Reads the data of the first action of this type; any other data
                                // type leaves the variable untouched.
                                if (((context.Actions.FirstOrDefault(ac => ac.ActionType == EVPActionTypes.ConsistencyResolveNameErrorCode) as IVPConsistencyMessageAction)?.Data as VPSymbolConsistencyActionData) is VPSymbolConsistencyActionData consistency)
                                {
                                    // The name is only replaced when the proposal differs; it is
                                    // then validated before listeners are notified, so they see
                                    // the updated error state.
                                    if (!consistency.ResultOfName.Equals(consistency.Variable.Name))
                                    {
                                        consistency.Variable.Name = consistency.ResultOfName;
                                        consistency.Variable.ValidateVariableName();
                                        consistency.Variable.RaisePropertyChanged(nameof(consistency.Variable.Name));
                                    }

                                    // Same pattern for the address; address validation only runs
                                    // when the variable implements
                                    // IVPProjectVariableAddressOrNameOwner.
                                    if (!consistency.ResultOfAddress.Equals(consistency.Variable.Address))
                                    {
                                        consistency.Variable.Address = consistency.ResultOfAddress;

                                        if (consistency.Variable is IVPProjectVariableAddressOrNameOwner ownerOfNameAndAddress)
                                        {
                                            VPProjectVariableHelper.ValidateAddress(ownerOfNameAndAddress);
                                        }
                                        consistency.Variable.RaisePropertyChanged(nameof(consistency.Variable.Address));
                                    }
                                }

                                return true;
                            }
                        case EVPActionTypes.ConsistencyUsageResolveError:
                            {
                                if (((context.Actions.FirstOrDefault(ac => ac.ActionType == EVPActionTypes.ConsistencyUsageResolveError) as IVPConsistencyMessageAction)?.Data as VPSymbolConsistencyActionData) is VPSymbolConsistencyActionData consistency)
                                {
                                    // Passes the variable to the handler registered under the
                                    // given key for each block listed with a broken usage.
                                    foreach (IVPGlobalEventCacheOwner blockWithBrokenUsage in consistency.BlocksOfUsage)
                                    {
                                        VPDynamicEventManager.Instance.InvokeHandler(blockWithBrokenUsage, "{2001F9C5-07E9-4F9F-927E-0F04CF1D837D}", consistency.Variable);
                                    }

                                    // Syncs OrignalName to the current name and marks the owning
                                    // table changed.
                                    consistency.Variable.OrignalName = consistency.Variable.Name;
                                    consistency.Variable.Owner.IsChanged = true;
                                }

                                return true;
                            }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any exception is wrapped in a VPSystemException with this provider as source and
                // flushed; the method then falls through to return false.
                new VPSystemException(this, "::CallbackConsistencyAction", e).Flush();
            }

            return false;
        }

        /// <summary>
        /// Builds one message about ownerOfMassage, or returns null when it is null. Example:
        /// display text "Table1" and source "Motor" give caption and source "Table1.Motor", and the
        /// path joins the project name, the message's device name and that caption with dots.
        /// </summary>
        public IVPConsistencyOutputEntry CreateConsistencyMessage(EVPErrorTypes type, string message, EVPConsistencyMessageType msgType, bool createDefaultAction, VPS7ProjectVariableBase ownerOfMassage, VPConsistencyJumpToDataItem consistencyJumpToDataItem = null)
        {
            if (ownerOfMassage == null)
                return null;

            var consistencySrc = ConsistencySourceName;
            // Falls back from the UI child owner name to the variable's OwnerName and then to the
            // name of a folder owner.
            var displayItemText = (ownerOfMassage as IVPItemUIOwnerChildren)?.OwnerName ?? ownerOfMassage.OwnerName ?? (ownerOfMassage.Owner as IVPFolderOwner)?.Name;
            // The CPU device comes from the owner first and from the UI child's context device
            // second; it may stay null, which leaves the project name empty.
            var cpuDevice = ownerOfMassage.Owner.GetCpuDevice() ?? (ownerOfMassage as IVPItemUIOwnerChildren)?.ContextCpuDevice;
            var projectInfo = cpuDevice?.OwnerProject?.Name;

            // A missing or blank project name is shown as "???" in the path.
            if (string.IsNullOrWhiteSpace(projectInfo))
                projectInfo = "???";

            // ConsistencyActionMember is the variable the ShowProperties callback reads back,
            // while the identifier is always this provider's own symbol.
            var mdle = new VPConsistencyMessageOutput(this, consistencySrc, EVPConsistencyMessageCodes.None)
            {
                ConsistencyMemberAsIdentifier = OwnerAsSymbol,
                ConsistencyEngineAsMessageContext = ConsistencyEngineContext,
                ConsistencyActionMember = ownerOfMassage,
                Type = type,
                OutputSourceCaption = displayItemText + "." + consistencySrc,
                Source = displayItemText + "." + consistencySrc,
                Device = cpuDevice,
                Message = message,
                ConsistencyMessageType = msgType
            };

            // Set after the initializer because it reads DeviceName from the message that was just
            // built.
            mdle.Path = projectInfo + "." + mdle.DeviceName + "." + mdle.OutputSourceCaption;
            mdle.Project = cpuDevice?.OwnerProject;

            if (createDefaultAction)
            {
                // Chooses OpenConsistencySource when jump data is given and ShowProperties
                // otherwise; both route back to CallbackConsistencyAction.
                IVPConsistencyMessageAction jumpToSourceAction = mdle.CreateAction(consistencyJumpToDataItem != null ? EVPActionTypes.OpenConsistencySource : EVPActionTypes.ShowProperties, CallbackConsistencyAction);

                if (jumpToSourceAction != null)
                {
                    // Sequence -1 and the jump data are what the OpenConsistencySource branch
                    // later matches and reads.
                    jumpToSourceAction.Sequence = -1;
                    jumpToSourceAction.Data = consistencyJumpToDataItem;
                    jumpToSourceAction.AutomationType = EVPActionAutomationType.MainAction;
                    jumpToSourceAction.ImageSource = "/Pelnolia.Icons;component/Environment/GoTo_16.png";
                    // The caption inserts the display text into the localized "Go To" pattern.
                    jumpToSourceAction.UICaption = string.Format(VPS7SystemLanguageManager.Instance.GetText(20001038, "@Go To {0}"), displayItemText);
                    jumpToSourceAction.IsMainActionCommand = true;
                    jumpToSourceAction.SetTooltipInfo(ownerOfMassage.Name, VPS7SystemLanguageManager.Instance.GetText(20001026, "@Go to source of consistency message."), string.Empty);
                }
            }
            return mdle;
        }

        /// <summary>
        /// A positive code is set as a name error and the method returns. For zero or a negative
        /// code, only codes 20001041 and 20010000 are removed from the name errors, and every other
        /// name error stays.
        /// </summary>
        public void ValidateName(IVPS7ProjectVariable symbol, int error)
        {
            if (error > 0)
            {
                symbol.SetError(EVPVariableErrorType.NameError, false, error);
                return;
            }

            // ToList takes a snapshot so entries can be removed while iterating.
            foreach (var errCode in symbol.Errors[EVPVariableErrorType.NameError].ToList().Where(err => err == 20001041 || err == 20010000))
            {
                symbol.Errors[EVPVariableErrorType.NameError].TryRemove(errCode);
            }
        }

        /// <summary>
        /// Returns true only when no error code was produced. It first removes 20001051, the code
        /// this method may add again, so an address that is now valid loses it.
        /// </summary>
        public bool ValidateAddress(IVPS7ProjectVariable symbol)
        {
            symbol.Errors[EVPVariableErrorType.AddressError].TryRemove(20001051);

            int error;

            // On a failed syntax test, the helper's code is set and the symbol-specific checks are
            // skipped.
            if (!VPProjectVariableHelper.TestVariableAddress(symbol.AddressInfo, out error))
            {
                symbol.SetError(EVPVariableErrorType.AddressError, false, error);
            }
            else
            {
                // The extra checks only apply to IVPS7SymbolVariable; other variables go straight
                // to the cleanup below.
                if (symbol is IVPS7SymbolVariable s7SymbolVariable)
                {
                    // symbols has no UDT -> fine
                    if (Regex.IsMatch(symbol.AddressInfo.ToString().ToUpper(), @"\s*(D[BI])\s*([0-9])*"))
                    {
                        // The previous pattern is unanchored and its quantifiers allow zero
                        // matches, so any address containing "DB" or "DI" reaches here. It passes
                        // only with a ".DBX", ".DBB", ".DBW" or ".DBD" part: "DB10.DBW4" passes,
                        // while "DB10" gets 20001051.
                        if (!Regex.IsMatch(symbol.AddressInfo.ToString().ToUpper(), @"\s*(D[BI])\s*([0-9])*\s*\.DB[XxBbWwDd]\s*([0-9])*"))
                        {
                            error = 20001051;
                            symbol.SetError(EVPVariableErrorType.AddressError, false, error);
                        }
                    }
                    // symbols has no UDT -> fine
                    else if (Regex.IsMatch(symbol.AddressInfo.ToString().ToUpper(), @"\s*(OB|FB|FC|UDT)\s*([0-9])*"))
                    {
                        // An address containing OB, FB, FC or UDT, such as "FC5", is rejected with
                        // 20001051.
                        error = 20001051;
                        symbol.SetError(EVPVariableErrorType.AddressError, false, error);
                    }
                    // DB var - local data not allowed
                    else if (symbol.AddressInfo.RawAddress.IsLocalData())
                    {
                        // Local data addresses get their own code, 20001057.
                        error = 20001057;
                        symbol.SetError(EVPVariableErrorType.AddressError, false, error);
                    }
                }

                // After a clean result, every address error is cleared except 20010010 and
                // 20001042, which persist.
                if (error == 0)
                {
                    foreach (var errCode in symbol.Errors[EVPVariableErrorType.AddressError].ToList().Where(err => err != 20010010 && err != 20001042))
                    {
                        symbol.Errors[EVPVariableErrorType.AddressError].TryRemove(errCode);
                    }
                }
            }

            // Only the checks in this method decide the result; codes left in the list by earlier
            // calls do not.
            return error == 0;
        }
    }
}
