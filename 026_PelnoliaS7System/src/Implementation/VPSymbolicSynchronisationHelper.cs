/*
 * Keeps symbol tables built from hardware variables in step with a project's symbol tables. It
 * finds the project's symbol table container and its typed tables, then creates, unlinks or
 * reconciles symbol variables that point at hardware variables when a hardware table is appended,
 * removed or changed. SynchronizeHardwareSymbols picks the branch by sync type. Each branch turns
 * the target table's notifications off while it edits, turns them back on in a finally block, and
 * raises events on the project. Paste and migrate helpers merge variables into a union table and
 * collect conflicts, which GenerateAndShowErrorMessage logs and shows as a shortened warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Pelnolia.S7System.Contracts.Enumeration;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.EventArguments;
using Pelnolia.S7System.Extension.VariableTable;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Variable;
using Pelnolia.S7System.S7VariableTable;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Constants;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.Implementation
{
    /// <summary>
    /// Helper for Mapping Hardware variables with corresponding Symbols
    /// </summary>
    public static class VPSymbolicSynchronisationHelper
    {
        /// <summary>
        /// Character limit for the message detail shown in the warning dialog; the log still
        /// receives the full, untruncated detail.
        /// </summary>
        private const int MaxMessageDeteilLength = 300;

        /// <summary>
        /// Gets the symbol table container of the project the variable table belongs to
        /// </summary>
        /// <param name="sourceTable">Variabletable</param>
        /// <returns>Symbolic table</returns>
        public static IVPSymbolTableContainer GetSymbolTableContainer(IVPS7VariableOwner sourceTable)
        {
            // An owner without a project yields null, so every caller that resolves tables through
            // this method must accept a null container.
            var project = sourceTable.ProjectOwner;
            if (project == null)
            {
                return null;
            }
            // Takes the first folder that implements IVPSymbolTableContainer and ignores any later
            // ones; returns null when none does.
            return project.GlobalSymbolTableFolders.OfType<IVPSymbolTableContainer>().FirstOrDefault();
        }

        /// <summary>
        /// If the Symboltaballe changed the name, refresh all corresponding symbols
        /// </summary>
        /// <param name="symbolVariable">Symbol Variable</param>
        /// <param name="symbolVariableInterface">Owner of the symbol variable</param>
        public static void CheckAndValidateUsagesOfSymbol(IVPS7ProjectVariable symbolVariable, IVPVariableTableInterfaceOwner symbolVariableInterface)
        {
            // Both arguments are required; with either missing, no code unit or project is
            // notified.
            if (symbolVariableInterface == null || symbolVariable == null)
            {
                return;
            }

            var symbolContainer = GetSymbolTableContainer(symbolVariableInterface);
            // With no container, blockUsages stays null, and InvokeThatSymbolNameHasChanged then
            // skips all code units and only notifies the project.
            var blockUsages = symbolContainer?.SymbolUsages.Usages.ToList();
            
            // handle monitoring functions
            InvokeThatSymbolNameHasChanged(symbolVariableInterface.ProjectOwner, symbolVariable, blockUsages);
        }

        /// <summary>
        /// When its determined, that a s7 project variable changed name or address, sychronize manually all
        /// Symbol Caches and Codeunits, which are using the Symbol
        /// </summary>
        /// <param name="s7Project">S7 Project</param>
        /// <param name="symbolVariable">Symbol Variable</param>
        /// <param name="blockSymbolUsages">All Usages of BlockSymbols of the project</param>
        public static void InvokeThatSymbolNameHasChanged(IVPS7Project s7Project, IVPS7ProjectVariable symbolVariable, List<IVPBlockUsage> blockSymbolUsages)
        {
            // Keeps only usages whose code unit implements the monitoring extension and whose
            // header has IsKnowHowProtect equal to 0; the result is null when no usage list was
            // passed.
            var monitoringIds = blockSymbolUsages?.Where(usage=> usage.CodeUnit is IVPCodeUnitMonitoringExtension && (usage.CodeUnit as IVPCodeUnitMonitoringExtension).Header.IsKnowHowProtect == 0).ToList();
            //Codeuntis are using Symbol Funktionality
            if (monitoringIds != null)
            {
                foreach (var usage in monitoringIds)
                {
                    if (usage.CodeUnit is IVPCodeUnitMonitoringExtension codeUnit)
                    {
                        // The symbol's name mapping is pushed into every network's source code
                        // provider before any event is raised, so handlers already see the new
                        // name.
                        ChangeCodeSymbolAssignment(codeUnit, symbolVariable);

                    // This path is taken when the usage no longer reports the symbol after the
                    // mapping update.
                    if (!usage.HasSymbolUsage(symbolVariable))
                    {
                            // HasFlag with the two flags combined is true only for a network that
                            // has both IsNetworkRevoked and IsCompileRequired set.
                            if (codeUnit.GetNetworks.GetCodeNetworks.Any(cb => cb.ErrorFlags.HasFlag(EVPErrorFlags.IsNetworkRevoked | EVPErrorFlags.IsCompileRequired)))
                            {
                                // Such a code unit gets this handler instead, and the continue
                                // skips the SYMBOL_NAME_CHANGED event for this usage.
                                VPDynamicEventManager.Instance.InvokeHandler(codeUnit, "{5153A31E-7FAB-4FDF-87C8-03DC676C97DC}");
                                continue;
                            }
                    }

                        // Raised with an empty ushort list and the symbol variable as the event
                        // arguments.
                        VPDynamicEventManager.Instance.InvokeHandler(codeUnit, SVPSystemEventKeys.SYMBOL_NAME_CHANGED, new List<ushort>(), symbolVariable);
                }
            }
            }
        
            // Inform VPS7Project
            if (s7Project != null)
            {
                // The project is notified last, and also when no code unit was notified.
                VPDynamicEventManager.Instance.InvokeHandler(s7Project, "{2001F9C5-07E9-4F9F-927E-0F04CF1D837D}", symbolVariable);
            }
        }

        /// <summary>
        /// Every code network of the unit is visited; the foreach casts each SourceCodeProvider
        /// explicitly, so a provider that does not implement IVPCodeSymbolProvider throws
        /// InvalidCastException.
        /// </summary>
        private static void ChangeCodeSymbolAssignment(IVPCodeUnitMonitoringExtension codeUnit, IVPS7ProjectVariable symbolVariable)
        {
            foreach (IVPCodeSymbolProvider sourceCodeProvider in codeUnit.GetNetworks.GetCodeNetworks.Select(nw => nw.Code.SourceCodeProvider))
            {
                sourceCodeProvider.ChangeSymbolNameMappingBySymbolVariable(symbolVariable);
            }
        }

        /// <summary>
        /// Gets a Variable Table from type <see cref="EVDViewModelInterfaceType"/> from Container
        /// </summary>
        /// <param name="symbolTables">Symboltable Ccontainer</param>
        /// <param name="type">Type of the Table</param>
        /// <returns>VariableTable from type <see cref="EVDViewModelInterfaceType"/></returns>
        public static IVPS7AliasVariableTable GetVariableTable(IVPSymbolTableContainer symbolTables, EVDViewModelInterfaceType type)
        {
            if (symbolTables == null)
            {
                return null;
            }

            // A container whose union of tables is null yields null instead of throwing.
            var allSymbolTables = symbolTables.UnionOfSymbolTables;
            if (allSymbolTables == null) return null;
            // Returns the first table with the requested interface type, so a second table of the
            // same type is never returned.
            return allSymbolTables.FirstOrDefault(stbl => stbl.InterfaceType == type);
        }

        /// <summary>
        /// Gets a Variable Table from type <see cref="EVDViewModelInterfaceType"/>
        /// </summary>
        /// <param name="sourceTable">Variabletable from item which is the requestor</param>
        /// <param name="type">Type of the Table</param>
        /// <returns></returns>
        public static IVPS7AliasVariableTable GetVariableTable(IVPS7VariableOwner sourceTable, EVDViewModelInterfaceType type)
        {
            // Resolves the container through the owner's project; a missing project or container
            // gives null.
            var symbolTables = GetSymbolTableContainer(sourceTable);
            if (symbolTables == null)
            {
                return null;
            }
           return symbolTables.UnionOfSymbolTables.FirstOrDefault(stbl => stbl.InterfaceType == type);
        }

        /// <summary>
        /// Gets or Create a first Projects Variable Table
        /// </summary>
        /// <param name="sourceTable">Variabletable from item which is the requestor</param>
        /// <returns></returns>
        public static IVPS7AliasVariableTable GetOrCreateFirstProjectVariableTable(IVPS7VariableOwner sourceTable)
        {
            // Looks for the project symbolic interface table first.
            IVPS7AliasVariableTable symTable = GetVariableTable(sourceTable, EVDViewModelInterfaceType.ProjectSymbolicInterface);
            if (symTable == null && GetVariableTable(sourceTable, EVDViewModelInterfaceType.ProjectSymbolicInterface) == null)
            {
                // Only when that table is missing is the container asked for a default project
                // table; with no project or container the result stays null.
                symTable = GetSymbolTableContainer(sourceTable)?.CreateDefaultProjectVariableTable();
            }
            return symTable;
        }

        /// <summary>
        /// Handels related variables and writes variableGroups/variables to dataObject <see cref="IVPItemDataObject"/>
        /// </summary>
        /// <param name="overviewVariableTable"></param>
        /// <param name="targetVariableTable"></param>
        /// <param name="dataObject"></param>
        public static void WriteRelatedVariablesToDataContainer(IVPS7AliasVariableTable overviewVariableTable, IVPS7AliasVariableTable targetVariableTable, IVPItemDataObject dataObject)
        {
            // Collects the overview table's symbol variables whose TargetTableId equals the target
            // table's TableId; the query is deferred and is run once by the GroupBy below.
            IEnumerable<VPS7SymbolVariable> relatedVariables = overviewVariableTable.UnionOfVariables().OfType<VPS7SymbolVariable>().Where(symbol => targetVariableTable.TableId.Equals(symbol.TargetTableId));
            // Create group structure in xml
         var variablesXmlRoot = VPS7VariableOwnerExtension.GetVariablesContainerXmlRoot();
            // Builds one group per distinct GroupName. For example, symbols in groups "A", "A" and
            // "B" give two groups, and both write into the same XML root.
            foreach (var groupVariables in relatedVariables.GroupBy(symbol => symbol.GroupName))
            {
                var symbolVariableGroup = new S7VariableGroup<VPS7SymbolVariable>(targetVariableTable, groupVariables.Key);
                symbolVariableGroup.Variables.AddRange(groupVariables);
                symbolVariableGroup.GenerateStreamByGroup(variablesXmlRoot);
            }
            // The whole XML root is stored under the "variables" section as "x_value" of the data
            // object's configuration.
            dataObject.Configurations.SetValue("variables", "x_value", variablesXmlRoot);
        }

        /// <summary>
        /// Syncs partner symbol tables
        /// </summary>
        /// <param name="arg"></param>
        public static void SynchronizeHardwareSymbols(VPSymbolSyncArgument arg)
        {
            // Nothing happens unless the argument and both tables are present.
            if (arg?.TargetTable == null || arg.SourceTable == null)
            {
                return;
            }

            // Sync types other than these three are ignored without error.
            switch (arg.SyncType)
            {
                case EVPSynchronisationType.Append:
                    {
                        // SyncByAppend is async void, so this call returns to the caller at its
                        // first await, before the cache update and the project events run.
                        SyncByAppend(arg);
                        break;
                    }
                case EVPSynchronisationType.Remove:
                    {
                        SyncByRemove(arg);
                        break;
                    }
                case EVPSynchronisationType.Changed:
                    {
                        SyncByChanged(arg);
                        break;
                    }
            }
        }

        /// <summary>
        /// Gives each hardware variable of the source table a symbol variable in the target table,
        /// unless a symbol already matches it by reference id or by address.
        /// </summary>
        private static async void SyncByAppend(VPSymbolSyncArgument arg)
        {
            if (arg.TargetTable == null)
            {
                return;
            }

            try
            {

                // Notifications stay off through the whole bulk edit and the awaited cache update;
                // the finally block turns them back on, even after an exception.
                arg.TargetTable.NotificationActive = false;
                // The hardware variables are copied to a list first, so the source is not
                // enumerated while the target table is being changed.
                foreach (var hardwarevariable in arg.SourceTable.UnionOfVariables<VPS7HardwareVariable>().Cast<IVPS7ProjectVariable>().ToList())
                {
                    // A matching symbol is relinked inside the check itself, so here it only needs
                    // to be skipped.
                    if (CheckIfExistsAsSymbolAssignment(arg, hardwarevariable))
                    {
                        continue;
                    }
                    // update if name is already existing
                    MakeVariableNameUnique(arg.S7ProjectContext?.SymbolicCache, hardwarevariable);
                    // A cast result that is not a VPS7SymbolVariable is dropped without being
                    // appended.
                    if (((IVPS7Variable)hardwarevariable).CastTo(arg.TargetTable) is VPS7SymbolVariable synSymbol)
                    {
                        synSymbol.HwVariableReference = hardwarevariable;
                        synSymbol.TargetTableId = arg.SymbolTableContextId;
                        arg.TargetTable.AppendVariable(synSymbol);
                    }
                }
                // The cache is updated only after all symbols are appended; ConfigureAwait(true)
                // resumes on the captured context, so the events below are raised there.
                await SynchronizeSymbolCacheAsync(arg, false).ConfigureAwait(true);

                if (arg.S7ProjectContext != null)
                {
                    VPDynamicEventManager.Instance.InvokeHandler(arg.S7ProjectContext, "{E2AE038F-BDAE-44F5-9296-A09A642854E8}");
                    // The second event carries the Updated status together with the target table.
                    VPDynamicEventManager.Instance.InvokeHandler<VPVariableCacheUpdateArgument>(arg.S7ProjectContext, "{A38C45AB-C56B-40A6-8684-630698360D14}", new VPVariableCacheUpdateArgument(EVPItemStatus.Updated, arg.TargetTable));
                }
            }
            finally
            {
                arg.TargetTable.NotificationActive = true;
            }
        }

        /// <summary>
        /// Unlinks instead of deleting: the symbols stay in the target table but lose their
        /// hardware reference and are retargeted to the context id.
        /// </summary>
        private static void SyncByRemove(VPSymbolSyncArgument arg)
        {
            if (arg.TargetTable == null)
            {
                return;
            }

            try
            {
                arg.TargetTable.NotificationActive = false;
                // The list membership test below uses Equals between the hardware variables and
                // each symbol's current reference.
                List<VPS7HardwareVariable> hardwareVariables = arg.SourceTable.UnionOfVariables<VPS7HardwareVariable>().ToList();
                foreach (var symbolVariable in arg.TargetTable.UnionOfVariables<VPS7SymbolVariable>().Where(symbol => hardwareVariables.Contains(symbol.HwVariableReference)))
                {
                    symbolVariable.HwVariableReference = null;
                    symbolVariable.TargetTableId = arg.SymbolTableContextId;
                }

                if (arg.S7ProjectContext != null)
                {
                    VPDynamicEventManager.Instance.InvokeHandler(arg.S7ProjectContext, "{E2AE038F-BDAE-44F5-9296-A09A642854E8}");
                    // Raised with the Deleted status for the target table.
                    VPDynamicEventManager.Instance.InvokeHandler<VPVariableCacheUpdateArgument>(arg.S7ProjectContext, "{A38C45AB-C56B-40A6-8684-630698360D14}", new VPVariableCacheUpdateArgument(EVPItemStatus.Deleted, arg.TargetTable));
                }
            }
            finally
            {
                arg.TargetTable.NotificationActive = true;
            }
        }

        /// <summary>
        /// Reconciles symbols that match a hardware address but have no reference with symbols
        /// already linked to that hardware, deciding by whether each has code usages.
        /// </summary>
        private static void SyncByChanged(VPSymbolSyncArgument arg)
        {
            if (arg.TargetTable == null)
            {
                return;
            }

            try
            {
                arg.TargetTable.NotificationActive = false;
                List<VPS7HardwareVariable> hardwareVariables = arg.SourceTable.UnionOfVariables<VPS7HardwareVariable>().ToList();
                // Symbols already linked to one of the source table's hardware variables.
                List<VPS7SymbolVariable> existingSynSymbolsWithHw = arg.TargetTable.UnionOfVariables<VPS7SymbolVariable>().Where(symbol => hardwareVariables.Contains(symbol.HwVariableReference)).ToList();
                // Unlinked symbols whose address equals some hardware address once spaces are
                // removed, so "I 0.0" matches "I0.0".
                List<VPS7SymbolVariable> syncSymbolsWithoutHwReference = arg.TargetTable.UnionOfVariables<VPS7SymbolVariable>().Where(symbol => symbol.HwVariableReference == null && hardwareVariables.Any(hwv => hwv.Address.Replace(" ", "").Equals(symbol.Address.Replace(" ", "")))).ToList();

                // Handle changes having hardware references inside of symbol variable
                /* Consistency Check both Variables
                 * Check if symbols usage -> only use hw_variables
                 * Check if symbols usage -> Remove symbol with usage and append hw_variable
                 * Check if symbol usage -> Remove variable if not used
                 */
                var symbolContainer = GetSymbolTableContainer(arg.TargetTable);
                // Returning inside the try still runs the finally block, so notifications come
                // back on, but no consistency checks are queued and no events are raised.
                if (symbolContainer == null)
                {
                    return;
                }

                foreach (var symbolWithoutHwReference in syncSymbolsWithoutHwReference)
                {
                    // Pairs the unlinked symbol with the hardware variable of exactly equal
                    // address; with no such variable the symbol is left alone.
                    var hwVariable = hardwareVariables.FirstOrDefault(hw => hw.Address.Equals(symbolWithoutHwReference.Address));
                    if (hwVariable == null)
                    {
                        continue;
                    }
                    // If an existing Symbol with a reference to the hardware exists, only the symbol that is used is kept
                    //  If both symbols are used, nothing is changed
                    var existingSynSymbol = existingSynSymbolsWithHw.FirstOrDefault(mp => mp.HwVariableReferenceId.Equals(hwVariable.Id));
                    if (existingSynSymbol != null)
                    {
                        // A symbol counts as used when the container's SymbolUsages reports at
                        // least one usage for it.
                        bool existingSynSymbolHashUsage = symbolContainer.SymbolUsages.GetUsagesByVariable(existingSynSymbol).Any();
                        bool symbolWithoutHwHasUsage = symbolContainer.SymbolUsages.GetUsagesByVariable(symbolWithoutHwReference).Any();
                        // With both symbols used, neither is changed and this pair is not queued
                        // here, though both are queued again after the loop.
                        if (symbolWithoutHwHasUsage && existingSynSymbolHashUsage)
                        {
                            continue;
                        }

                        // Only the linked symbol is used: the unlinked duplicate is removed, and
                        // the linked one keeps its hardware and is retargeted.
                        if (!symbolWithoutHwHasUsage && existingSynSymbolHashUsage)
                        {
                            // Remove symbol and only move with renaming the hardware
                            arg.TargetTable.RemoveVariable(symbolWithoutHwReference);
                            existingSynSymbol.TargetTableId = arg.SymbolTableContextId;
                        }
                        else if (symbolWithoutHwHasUsage && !existingSynSymbolHashUsage)
                        {
                            // Remove current hardware and set all references from hardware symbols to new symbol without hw-reference.
                            arg.TargetTable.RemoveVariable(existingSynSymbol);
                            // The hardware variable takes the used symbol's name and comment, so
                            // the surviving symbol's identity carries over to the hardware.
                            hwVariable.Name = symbolWithoutHwReference.Name;
                            hwVariable.Comment = symbolWithoutHwReference.Comment;
                            symbolWithoutHwReference.TargetTableId = arg.SymbolTableContextId;
                            symbolWithoutHwReference.HwVariableReference = hwVariable;
                        }
                        else if (!symbolWithoutHwHasUsage && !existingSynSymbolHashUsage)
                        {
                            // Remove the symbol without hw-reference and link the existing symbol to the hardware.
                            arg.TargetTable.RemoveVariable(symbolWithoutHwReference);
                            // The linked symbol's name is replaced only when it matches the
                            // default hardware naming pattern, so a name set by the user is kept.
                            if (VPHardwareVariablesManager.DefaultVariablesNameCheck.IsMatch(existingSynSymbol.Name))
                            {
                                existingSynSymbol.Name = symbolWithoutHwReference.Name;
                            }

                            // The linked symbol keeps its place in the table and is relinked to
                            // the hardware and retargeted.
                            existingSynSymbol.HwVariableReference = hwVariable;
                            existingSynSymbol.TargetTableId = arg.SymbolTableContextId;
                        }

                        // Reached from each branch that did not continue, including the one that
                        // removed this symbol from the table.
                        existingSynSymbol.ConsistencyProvider.QueueConsistencyCheck();
                    }
                }

                // Every collected symbol is queued, including those removed from the table above,
                // so each one is queued again even after the per-pair check.
                syncSymbolsWithoutHwReference.ForEach(v => v.ConsistencyProvider.QueueConsistencyCheck());
                existingSynSymbolsWithHw.ForEach(v => v.ConsistencyProvider.QueueConsistencyCheck());

                if (arg.S7ProjectContext != null)
                {
                    VPDynamicEventManager.Instance.InvokeHandler(arg.S7ProjectContext, "{E2AE038F-BDAE-44F5-9296-A09A642854E8}");
                    // This branch also reports the Deleted status for the target table.
                    VPDynamicEventManager.Instance.InvokeHandler<VPVariableCacheUpdateArgument>(arg.S7ProjectContext, "{A38C45AB-C56B-40A6-8684-630698360D14}", new VPVariableCacheUpdateArgument(EVPItemStatus.Deleted, arg.TargetTable));
                }
            }
            finally
            {
                arg.TargetTable.NotificationActive = true;
            }
        }

        /// <summary>
        /// Checks the the <paramref name="sourceVariable"/> corresponds with an existing symbol <see cref="VPS7SymbolVariable.HwVariableReference"/>
        /// </summary>
        /// <param name="arg">Symbolic synchronisation argument</param>
        /// <param name="sourceVariable">Hardware variable</param>
        /// <returns>TRUE if onde found</returns>
        private static bool CheckIfExistsAsSymbolAssignment(VPSymbolSyncArgument arg, IVPS7ProjectVariable sourceVariable)
        {
            // The target's symbols are copied to a list, and the first symbol in that order that
            // matches either rule wins.
            var targetSymbolVariables = arg.TargetTable.UnionOfVariables<VPS7SymbolVariable>().ToList();
            foreach (var symbolVariable in targetSymbolVariables)
            {
                // First rule: the symbol's stored reference id equals the hardware variable's Id.
                if (symbolVariable.HwVariableReferenceId.Equals(sourceVariable.Id))
                {
                    // The id match is accepted only when the reference is unset or is this same
                    // variable; it is then set again. A reference to another object falls through
                    // to the address rule.
                    if (symbolVariable.HwVariableReference == null || symbolVariable.HwVariableReference.Equals(sourceVariable))
                    {
                        symbolVariable.HwVariableReference = sourceVariable;
                        return true;
                    }
                }

                // Second rule: addresses that are equal once spaces are removed. The symbol's name
                // is copied onto the hardware variable, and its comment too, but only when that
                // comment is not blank.
                if (symbolVariable.Address.Replace(" ", "").Equals(sourceVariable.Address.Replace(" ", "")))
                {
                    symbolVariable.HwVariableReference = sourceVariable;
                    sourceVariable.Name = symbolVariable.Name;
                    if (!string.IsNullOrWhiteSpace(symbolVariable.Comment))
                    {
                        sourceVariable.Comment = symbolVariable.Comment;
                    }

                    symbolVariable.TargetTableId = arg.SymbolTableContextId;
                    return true;
                }
            }

            // No symbol matched, so the caller creates a new one.
            return false;
        }

        /// <summary>
        /// Makes sure that the variables symbolic name is unique among the symbolic cache
        /// </summary>
        /// <param name="symbolicCache">Symbolic cache</param>
        /// <param name="variable">Variable</param>
        public static void MakeVariableNameUnique(IVPSymbolicCache symbolicCache, IVPS7ProjectVariable variable)
        {
            if (symbolicCache == null)
            {
                return;
            }

            // Tries the base name, then base_1, base_2 and so on. For example, if "Motor" and
            // "Motor_1" exist, the loop ends at "Motor_2".
            int appendedConter = 1;
            var name = variable.Name;
            while (symbolicCache.ExistsSymbolInAnyScope(name))
            {
                // Each candidate is rebuilt from the original name, so suffixes never pile up into
                // forms like "Motor_1_2".
                name = variable.Name;
                name += $"_{appendedConter++}";
            }

            // Assigned even when the original name was already free.
            variable.Name = name;
        }

        /// <summary>
        /// Migrates/merges project symboltable <paramref name="variableTable"/> into the project of the project requestor <paramref name="unionSymbolTable"/>
        /// </summary>
        /// <param name="variableTable">Variable table<see cref="IVPS7AliasVariableTable"/> to project migrate</param>
        /// <param name="unionSymbolTable">Project variable table<see cref="IVPS7AliasVariableTable"/> into they should merged</param>
        /// <param name="wrongVariableList">Found wrong migrated <see cref="IVPS7Variable"/> (exceptions, name/address of variable exists but in different scope/symboltable)</param>
        public static void MigrateProjectSymbolVariableTable(IVPS7AliasVariableTable variableTable, IVPS7AliasVariableTable unionSymbolTable, IList<IVPS7Variable> wrongVariableList)
        {
            if (wrongVariableList == null)
            {
                // The replacement list is local, so variables reported into it are not visible to
                // the caller.
                wrongVariableList = new List<IVPS7Variable>();
            }

            if(variableTable == null || unionSymbolTable == null)
            {
                return;
            }

            // Copied to a list because the loop appends the same variables to the union table.
            foreach (var variable in variableTable.UnionOfVariables().OfType<IVPS7ProjectVariable>().ToList())
            {
                if (variable is IVPS7SymbolVariable symbolVariable)
                {
                    // Only symbol variables are stamped with the source table's id; other project
                    // variables keep their target.
                    symbolVariable.TargetTableId = variableTable.TableId;
                }
                // A name that already exists in the union table means the variable is only
                // reported and is not appended.
                if (!unionSymbolTable.ExistsVariableByName(variable.Name))
                {
                    // An equal Id without an equal name still clashes: the variable gets a fresh
                    // Guid, is appended and is still reported.
                    if (!unionSymbolTable.UnionOfVariables().Any(v => ((IVPVariable)v).Id.Equals(variable.Id)))
                    {
                        unionSymbolTable.AppendVariable(variable);
                    }
                    else
                    {
                        variable.SetNewId(Guid.NewGuid());
                        unionSymbolTable.AppendVariable(variable);
                        wrongVariableList.Add(variable);
                    }
                }
                else
                {
                    wrongVariableList.Add(variable);
                }
            }

            //delete all ((because of copy + paste process special)) original symbols in the symbol-group
            foreach (var symbolVariableGroup in variableTable.VariableGroups<VPS7SymbolVariable>())
            {
                // Empties the source table's symbol groups, so the merged variables remain only in
                // the union table; this covers conflicting variables that were not appended.
                symbolVariableGroup.Variables.Clear();
            }
        }

        public static void PasteAndMergeSymbolVariableTable(IVPS7AliasVariableTable variableTable, IVPS7AliasVariableTable unionSymbolTable, IList<IVPS7Variable> wrongVariableList)
        {
            // Passing null makes the overload build the variable list from the table itself.
            PasteAndMergeSymbolVariableTable(null, variableTable, unionSymbolTable, wrongVariableList);
        }


        /// <summary>
        /// Copies and merges symbol variable table
        /// </summary>
        /// <param name="variables"><see cref="IVPS7SymbolVariable"/> which should be added to Variablename, this is not needed but performs a faster algorithm</param>
        /// <param name="variableTable">Variable table of alias <see cref="IVPS7AliasVariableTable"/> to project migrate</param>
        /// <param name="unionSymbolTable">Union of symbol <see cref="IVPS7AliasVariableTable"/> into they should merged</param>
        /// <param name="wrongVariableList">Found wrong migrated <see cref="IVPS7Variable"/> (exceptions, name/address of variable exists but in different scope/symboltable)</param>
        public static void PasteAndMergeSymbolVariableTable(IList<IVPS7SymbolVariable> variables, IVPS7AliasVariableTable variableTable, IVPS7AliasVariableTable unionSymbolTable, IList<IVPS7Variable> wrongVariableList)
        {
            if (wrongVariableList == null)
            {
                wrongVariableList = new List<IVPS7Variable>();
            }

            if (variableTable == null || unionSymbolTable == null)
            {
                return;
            }

            if (variables == null)
            {
                // The list is built from the table only when the caller supplies none; a supplied
                // list is used as is.
                variables = variableTable.UnionOfVariables().OfType<IVPS7SymbolVariable>().ToList();
            }
            foreach (var variable in variables)
            {
                // Stamped before any check, so reported variables also carry the source table's
                // id.
                variable.TargetTableId = variableTable.TableId;
                if (!unionSymbolTable.ExistsVariableByName(variable.Name))
                {
                    var existingVariable = unionSymbolTable.GetVariablesByAddress(variable.Address).ToList();
                    // An address clash counts only when an existing symbol with that address has
                    // the same ScopeId; the same address in another scope is allowed.
                    if (existingVariable.Any() && existingVariable.Any(existingSymbol => existingSymbol.ScopeId.Equals(variable.ScopeId)))
                    {
                        // only variable name and address can be the same. Check needed even though name check passed due to async operations.
                        wrongVariableList.Add(variable);
                    }
                    else if (!unionSymbolTable.UnionOfVariables().Any(v => ((IVPVariable)v).Id.Equals(variable.Id)))
                    {
                        unionSymbolTable.AppendVariable(variable);
                    }
                    else
                    {
                        // As in the migration, an Id clash gets a fresh Guid, is appended and is
                        // still reported.
                        variable.SetNewId(Guid.NewGuid());
                        unionSymbolTable.AppendVariable(variable);
                        wrongVariableList.Add(variable);
                    }
                }
                else
                {
                    wrongVariableList.Add(variable);
                }
            }

            //delete all ((because of copy + paste process special)) original symbols in the symbol-group
            foreach (var symbolVariableGroup in variableTable.VariableGroups<VPS7SymbolVariable>())
            {
                // Clears every symbol group of the source table, whether or not its variables came
                // from the supplied list.
                symbolVariableGroup.Variables.Clear();
            }
        }

        /// <summary>
        /// Generates the Error message while copy paste or migrate process of symbol variables
        /// </summary>
        /// <param name="owner">Triggert error</param>
        /// <param name="wrongVariables">All wrong variables</param>
        /// <param name="msgId">Language key</param>
        public static void GenerateAndShowErrorMessage(IVPObject owner, IDictionary<IVPCpuDevice, IList<IVPS7Variable>> wrongVariables, int msgId)
        {
            // An empty dictionary means nothing is logged or shown.
            if (wrongVariables.Any())
            {
                // Builds the detail per device as the device name, a colon and a newline, then
                // "address - name" entries; for example, two variables give "CPU1: \nI0.0 - A;
                // I0.1 - B". Devices with no entries are left out.
                string errorVariables = string.Empty;
                foreach (var device in wrongVariables)
                {
                    if (device.Value.Any())
                    {
                        // The "; " separator goes only between entries, never before the first.
                        bool entryWritten = false;
                        errorVariables += device.Key.DeviceName + ": \n";
                        foreach (var wrongVariable in device.Value)
                        {
                            if (entryWritten)
                            {
                                errorVariables += "; ";
                            }

                            entryWritten = true;
                            errorVariables += wrongVariable.Address + " - " + wrongVariable.Name;
                        }
                    }
                }

                // The message text is looked up from the language manager by msgId.
                VPSystemException ex = new VPSystemException(owner, "GenerateAndShowErrorMessage", VPGlobalLanguageManager.Instance.GetText(msgId));
                ex.MessageDetail = errorVariables;
                // The full detail is flushed and logged before it is shortened for the dialog.
                ex.Flush();
                VPLoggingFunctions.Write(owner, ex.ToNormalizedString(true), VPLogCategory.Error);
                if (errorVariables.Length > MaxMessageDeteilLength)
                {
                    // Looks for the next ";" after the limit so that the cut falls at the end of
                    // an entry. For example, a ";" 20 characters past the limit gives an end of
                    // 320, and the detail becomes the first 320 characters plus "\n...".
                    int end = errorVariables.Substring(MaxMessageDeteilLength).IndexOf(";", StringComparison.InvariantCulture) + MaxMessageDeteilLength;
                    // If that end is not inside the string, the cut falls back to exactly the
                    // limit.
                    if (errorVariables.Length <= end)
                    {
                        end = MaxMessageDeteilLength;
                    }

                    ex.MessageDetail = errorVariables.Substring(0, end) + "\n...";
                }

                VPDialogProviderFactory.ShowSystemWarningDialog(ex);
            }
        }

        private static async Task SynchronizeSymbolCacheAsync(VPSymbolSyncArgument arg, bool remove)
        {
            // Without a project context, neither the cache update nor the event below happens.
            if (arg.S7ProjectContext == null)
            {
                return;
            }

            // The remove flag selects which lambda runs; both capture arg and act on its target
            // table.
            await SynchronizeSymbolCacheAsync(
                arg.S7ProjectContext,
                remove,
                sc => sc.Add(arg.TargetTable),
                sc => sc.Remove(arg.TargetTable)).ConfigureAwait(true);
            // The extra Updated event is raised only after an add, and only for tables of the
            // hardware symbolic interface type.
            if (!remove && arg.TargetTable.InterfaceType == EVDViewModelInterfaceType.HardwareSymbolicInterface)
            {
                VPDynamicEventManager.Instance.InvokeHandler<VPVariableCacheUpdateArgument>(arg.S7ProjectContext, "{A38C45AB-C56B-40A6-8684-630698360D14}", new VPVariableCacheUpdateArgument(EVPItemStatus.Updated, arg.TargetTable));
            }
        }

        private static Task SynchronizeSymbolCacheAsync(IVPS7Project s7Project, bool remove, Action<IVPSymbolicCache> addMethod, Action<IVPSymbolicCache> removeMethod)
        {
            // The work runs on a task from VPThreadProvider, and any exception inside the delegate
            // is caught and logged.
            return VPThreadProvider.Instance.StartTask(() =>
            {
                try
                {
                    // A project without a SymbolicCache means nothing is done.
                    if (s7Project?.SymbolicCache == null)
                    {
                        return;
                    }
                    // Polls every 250 ms with no timeout until the cache instance reports that it
                    // is initialized, so the add or remove never reaches a half-built cache.
                    while (!s7Project.SymbolicCacheInstance.IsCacheInitialized)
                    {
                        Thread.Sleep(250);
                    }

                    if (remove)
                    {
                        removeMethod(s7Project.SymbolicCache);
                    }
                    else
                    {
                        addMethod(s7Project.SymbolicCache);
                    }
                }
                catch (System.Exception ex)
                {
                    VPLoggingFunctions.Error(s7Project, ex);
                }
            });
        }
    }
}
