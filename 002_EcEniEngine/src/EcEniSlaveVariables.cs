/*
 * Turns one slave's configured PDO list into a flat list of process variables and copies its alias
 * definitions into AliasList; Read rebuilds both lists. Entries are sorted by bit offset, and
 * consecutive entries that share a root variable name are merged into one Variable whose Size is
 * the sum of their bit lengths. The editing methods work on a copied entry list of one PDO. They
 * strip padding entries, apply the change, re-insert byte-alignment padding (plus optional 16-bit
 * padding) and pass the list to Slave.PdosData.Write. The alias methods edit
 * Slave.SlaveConfig.Settings.AliasList and then call Slave.Device.UpdateDependencies unless the
 * caller passes skipUpdateDependencies. AddVariable and DeleteVariable never add to or remove from
 * Variables themselves; that list changes only when Read runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EcResources;
using Logger = EcResources.Logger;

namespace EcEniEngine
{
    /// <summary>
    /// Holds the variable and alias view of one slave; instances come only from Create, because the
    /// constructor is private.
    /// </summary>
    public class EcEniSlaveVariables
    {
        /// <summary>
        /// Fallback text that GetMsuInfo returns when no sync unit pair matches. GetMsuInfo also
        /// compares against it to tell whether a pair's default text has already been set.
        /// </summary>
        public const string DefaultGroupInfo = "Id 0: Default 0";

        public EcEniSlave Slave { get; protected set; }
        /// <summary>
        /// Filled by Read in PDO order, and by ascending bit offset within each PDO; one element
        /// per variable, not per PDO entry.
        /// </summary>
        public List<Variable> Variables { get; protected set; }
        /// <summary>
        /// Snapshot of Slave.SlaveConfig.Dependency.AliasList taken by Read; the alias edit methods
        /// change the settings list, not this one.
        /// </summary>
        public List<AliasVariable> AliasList { get; protected set; }

        /// <summary>
        /// Only reachable through Create, which rejects a null slave first.
        /// </summary>
        private EcEniSlaveVariables(EcEniSlave slave)
        {
            Slave = slave;
            Variables = new List<Variable>();
            AliasList = new List<AliasVariable>();
        }

        public static EcEniSlaveVariables Create(EcEniSlave slave)
        {
            // Returns null when the assertion on slave reports a failure, so callers of Create
            // must check the result before use.
            if (Logger.InternalError.AssertArgument(slave != null, "EcEniSlaveVariables: slave is null!")) return null;
            return new EcEniSlaveVariables(slave);
        }

        /// <summary>
        /// Read all variables.
        /// </summary>
        /// <returns>True successfull, otherwise false</returns>
        public bool Read()
        {
            // Cleared first, so repeated Read calls replace the list rather than append
            // duplicates.
            Variables.Clear();

            var pdoList = Slave.SlaveConfig.Dependency.ProcessData.PdoList;
            // A missing PDO list counts as success with no variables; this early return also skips
            // the alias copy below, so AliasList keeps its previous contents.
            if (pdoList == null) return true;

            foreach (var pdo in pdoList)
            {
                if (pdo == null) continue;

                // PDOs without a sync manager assignment produce no variables.
                if (pdo.Information.Sm == null) continue;

                // Sorting by bit offset puts the fragments of one long variable next to each
                // other, which the merge logic below depends on.
                var entries = pdo.PdoEntries.OrderBy(o => o.BitOffs).ToList();

                Variable variable = null;
                foreach (var entry in entries)
                {
                    if (entry == null) continue;

                    // The first usable entry of a PDO always opens a new variable; continue skips
                    // the merge test for it.
                    if (variable == null)
                    {
                        // Path is empty when the slave has no custom name; otherwise it is "<slave
                        // custom name>.<PDO name>.", e.g. "Drive1.Inputs.". Entries without a data
                        // type are flagged as alignment entries.
                        variable = new Variable(this)
                        {
                            Path = String.IsNullOrEmpty(Slave.SlaveConfig.Settings.CustomName) ? "" : Slave.SlaveConfig.Settings.CustomName + "." + pdo.Information.Name + ".",
                            Name = entry.Information.Name,
                            CustomName = entry.Information.CustomProcessVariableName,
                            Comment = entry.Information.Comment,
                            Offset = entry.BitOffs,
                            Size = entry.Information.BitLen,
                            DataType = entry.Information.Datatype,
                            IsInput = pdo.Information.Type == EcPdoType.EInput,
                            IsAlignmentEntry = entry.Information.Datatype == null,
                            PdoIndex = pdo.Information.Index,
                            PdoEntryIndex = entry.Information.Index,
                            PdoEntrySubIndex = entry.Information.Subindex ?? 0,
                            Pdo = Slave.PdosData.FindPdo(pdo.Information, pdo.Information.Type == EcPdoType.EOutput),
                            PdoEntry = Slave.PdosData.FindPdoEntry(pdo.Information, entry.Information, pdo.Information.Type == EcPdoType.EOutput),
                            SortingOrder = entry.Information.SortingOrder
                        };
                        continue;
                    }

                    // Opens a new variable unless this entry belongs to the current one. That
                    // needs the current name to be set, the entry to have a root name, and the
                    // current name to equal either the entry's name or its root name. The "---"
                    // fragments that AddVariable creates carry RootVarName equal to the first
                    // fragment's name, so they fall into the else branch.
                    if (variable.Name == null || String.IsNullOrEmpty(entry.Information.RootVarName) || (variable.Name != entry.Information.Name && variable.Name != entry.Information.RootVarName))
                    {
                        // The finished variable is stored before the new one replaces it.
                        Variables.Add(variable);

                        variable = new Variable(this)
                        {
                            Path = String.IsNullOrEmpty(Slave.SlaveConfig.Settings.CustomName) ? "" : Slave.SlaveConfig.Settings.CustomName + "." + pdo.Information.Name + ".",
                            Name = entry.Information.Name,
                            CustomName = entry.Information.CustomProcessVariableName,
                            Comment = entry.Information.Comment,
                            Offset = entry.BitOffs,
                            Size = entry.Information.BitLen,
                            DataType = entry.Information.Datatype,
                            IsInput = pdo.Information.Type == EcPdoType.EInput,
                            IsAlignmentEntry = entry.Information.Datatype == null,
                            PdoIndex = pdo.Information.Index,
                            PdoEntryIndex = entry.Information.Index,
                            PdoEntrySubIndex = entry.Information.Subindex ?? 0,
                            Pdo = Slave.PdosData.FindPdo(pdo.Information, pdo.Information.Type == EcPdoType.EOutput),
                            PdoEntry = Slave.PdosData.FindPdoEntry(pdo.Information, entry.Information, pdo.Information.Type == EcPdoType.EOutput),
                            SortingOrder = entry.Information.SortingOrder
                        };
                    }
                    else
                    {
                        // Only fragments whose root name matches the PdoEntry found for the
                        // current variable add to its size. For example, fragments of 240, 240 and
                        // 120 bits give Size 600.
                        if (variable.PdoEntry != null && (entry.Information.RootVarName == variable.PdoEntry.RootVarName))
                        {
                            variable.Size += entry.Information.BitLen;
                        }
                    }
                }

                // Flushes the last open variable of the PDO, which the loop never stores itself.
                if (variable != null) Variables.Add(variable);
            }

            // copy predefined variables
            AliasList.Clear();
            // For relative aliases, AbsoluteOffset receives the relative BitOffset unchanged; for
            // the rest, it receives alias.Offset.
            foreach (var alias in Slave.SlaveConfig.Dependency.AliasList)
            {
                AliasVariable variable = new AliasVariable()
                {
                    PdoIndex = alias.Information.PdoIndex,
                    PdoEntryIndex = alias.Information.PdoEntryIndex,
                    PdoEntrySubIndex = alias.Information.PdoEntrySubIndex,
                    FullName = alias.Name,
                    Name = alias.Information.Name,
                    AbsoluteOffset = alias.Information.IsRelativeOffset ? alias.Information.BitOffset : alias.Offset,
                    Size = alias.Information.BitSize,
                    DataTypeName = alias.Information.DataType,
                    IsOutput = alias.Information.IsOutput,
                    IsRelativeOffset = alias.Information.IsRelativeOffset
                };
                AliasList.Add(variable);
            }

            // Every path through Read returns true.
            return true;
        }
        
        #region "MSU helper functions"

        /// <summary>
        /// Resolves the master sync unit label for a variable's slave and PDO sync unit, as "Id
        /// &lt;n&gt;: &lt;name&gt;".
        /// </summary>
        public static string GetMsuInfo(Variable variable)
        {
            // Each of these three checks returns null when its assertion reports a failure.
            if (Logger.InternalError.Assert(variable != null, "EcEniSlaveVariables.GetMsuInfo: variable is null!")) return null;
            if (Logger.InternalError.Assert(variable.Parent != null, "EcEniSlaveVariables.GetMsuInfo: variable.Parent is null!")) return null;
            if (Logger.InternalError.Assert(variable.Parent.Slave != null, "EcEniSlaveVariables.GetMsuInfo: variable.Parent.Slave is null!")) return null;

            var slave = variable.Parent.Slave;
            var msu = DefaultGroupInfo;

            var cyclicTasks = slave.Device.CyclicTasksData;
            var cyclicTasksList = cyclicTasks.ReadGeneratedMasterSyncUnits(false);
            var cyclicTasksPairList = cyclicTasks.ReadGeneratedSyncUnitPairs(false);
            foreach (EcEniDeviceCyclicTasks.SyncUnitPair pair in cyclicTasksPairList)
            {
                // A pair matches when it belongs to this slave's address and the variable's PDO
                // either has no sync unit or has the pair's slave sync unit.
                if (slave.Address == pair.SlaveAddress &&
                    (variable.Pdo.Su == null || variable.Pdo.Su == pair.SlaveSu))
                {
                    // Only the first matching pair sets the "Id n: Default n" fallback; later
                    // matching pairs leave it unchanged.
                    if (msu.Equals(DefaultGroupInfo))
                        msu = "Id " + pair.SyncUnit + ": Default " + pair.SyncUnit;
                    
                    // A named master sync unit wins at once. For example, pair.SyncUnit 2 with a
                    // unit named "Fast" returns "Id 2: Fast". Without a name, the loop keeps
                    // scanning pairs and finally returns the fallback.
                    foreach (EcEniDeviceCyclicTasks.MasterSyncUnit msUnit in cyclicTasksList)
                    {
                        if (msUnit.SyncUnitId == pair.SyncUnit)
                            return "Id " + msUnit.SyncUnitId + ": " + msUnit.Name;
                    }
                }
            }

            return msu;
        }

        #endregion

        /// <summary>
        /// Write variable (fast).
        /// </summary>
        public void WriteName(Variable variable, string variableName, bool changeCompleteVariableName, bool skipUpdateDependencies = false)
        {
            // Variables without a backing PDO entry are silently ignored.
            if (variable.PdoEntry == null) return;
            // CustomProcessVariableName feeds Variable.CustomName on the next Read, and FullName
            // prefers it, so it replaces the whole dotted name. Setting Name keeps the slave and
            // PDO path prefix.
            if (changeCompleteVariableName)
                variable.PdoEntry.CustomProcessVariableName = variableName;
            else
                variable.PdoEntry.Name = variableName;
            // The entry is changed in place, and the PDO's current entry list is then written back
            // as a whole; skipUpdateDependencies is passed through.
            Slave.PdosData.Write(variable.Pdo, null, variable.Pdo.PdoEntries.ToList(), skipUpdateDependencies);
        }

        /// <summary>
        /// Write variable (fast).
        /// </summary>
        public void WriteComment(Variable variable, string comment)
        {
            if (variable.PdoEntry == null) return;
            variable.PdoEntry.Comment = comment;
            // Unlike WriteName, this always passes false for skipping dependency updates.
            Slave.PdosData.Write(variable.Pdo, null, variable.Pdo.PdoEntries.ToList(), false);
        }

        /// <summary>
        /// Remove PDO dummy variables
        /// </summary>
        /// <param name="entries">PDO entry list</param>
        private void RemoveAlignmentPDOs(List<EcEniSlavePdo.PdoEntry> entries)
        {
            // Padding entries are recognized by a null data type, index 0 and no root name.
            // Continuation fragments from AddVariable also lack a data type, but they are kept
            // because they carry a root name and a real index.
            int i = 0;
            if (entries == null) return;
            while (i < entries.Count)
            {
                if (entries[i].Datatype == null && entries[i].Index == 0u && String.IsNullOrEmpty(entries[i].RootVarName)) 
                {
                    entries.RemoveAt(i);
                    // The index is not advanced after a removal, because the next element has
                    // shifted into position i.
                    continue;
                }
                i++;
            }
        }

        /// <summary>
        /// Insert dummy variables to the PDO
        /// </summary>
        /// <param name="entries">PDO entry list</param>
        private void InsertAlignmentPDOs(List<EcEniSlavePdo.PdoEntry> entries)
        {
            // Inserts padding so that every entry of 8 or more bits starts on a byte boundary
            // after a run of sub-byte entries. Entries of 8 bits or more are not checked for
            // whole-byte length themselves.
            int i = 0;
            uint bitSum = 0;
            if (entries == null) return;

            while (i < entries.Count)
            { 
                // Entries shorter than a byte only accumulate into the current run.
                if (entries[i].BitLen < 8)
                {
                    bitSum += entries[i].BitLen;
                }
                else
                {
                    if (bitSum != 0)
                    {
                        // Example: three 1-bit entries followed by a 16-bit entry give bitSum 3
                        // and bitAlign 3, so a 5-bit pad is inserted in front of the 16-bit entry.
                        uint bitAlign = bitSum % 8;
                        if (bitAlign != 0)
                        {
                            // insert align entry
                            EcEniSlavePdo.PdoEntry newEntry = new EcEniSlavePdo.PdoEntry()
                            {
                                Index = 0x00000,
                                Subindex = 0x00,
                                BitLen = 8 - bitAlign,
                                Name = null,
                                Datatype = null
                            };
                            entries.Insert(i, newEntry);
                            // Skips over the inserted pad, so the loop's own increment moves past
                            // the wide entry that triggered it.
                            i++;
                        }
                        // The run resets even when it already filled whole bytes, e.g. exactly 8
                        // single bits need no pad.
                        bitSum = 0;
                    }
                }
                i++;
            }

            // A sub-byte run at the end of the list is padded out too; e.g. a trailing 4-bit run
            // gets a 4-bit pad appended.
            if (bitSum != 0)
            {
                uint bitAlign = bitSum % 8;
                if (bitAlign != 0)
                {
                    // insert align entry
                    EcEniSlavePdo.PdoEntry newEntry = new EcEniSlavePdo.PdoEntry()
                    {
                        Index = 0x00000,
                        Subindex = 0x00,
                        BitLen = 8 - bitAlign,
                        Name = null,
                        Datatype = null
                    };
                    entries.Add(newEntry);
                }
            }
        }

        /// <summary>
        /// Reports whether a given variable index (pdoEntryIndex) is in this PDO list.
        /// </summary>
        /// <param name="pdoList">PDO list</param>
        /// <param name="pdoEntryIndex">PDO entry index.</param>
        /// <returns>True, if the index is in the PDO list, false otherwise.</returns>
        private static bool LookupPdoEntry(IEnumerable<EcEniSlavePdo.Pdo> pdoList, uint pdoEntryIndex)
        {
            // Searches entry indexes across all given PDOs, not the PDO indexes themselves.
            return pdoList.SelectMany(pdo => pdo.PdoEntries).Any(entry => entry.Index == pdoEntryIndex);
        }

        /// <summary>
        /// Create PDO index, which is unique for the given lists.
        /// </summary>
        /// <param name="pdoList">PDO list.</param>
        /// <param name="baseAddress">Base address (valid range: 0x0000-0x0FFF)</param>
        /// <returns>Returns unique PDO index if exists, otherwise null.</returns>
        private static uint? CreatePdoIndex(ReadOnlyCollection<EcEniSlavePdo.Pdo> pdoList, uint baseAddress)
        {
            // Returns the first entry index from baseAddress upward that no PDO in the list uses,
            // trying 4095 values. For example, with base 0x6000 and 0x6000 and 0x6001 taken, the
            // result is 0x6002. Null means every candidate is taken.
            for (uint i = baseAddress; i < baseAddress + 0xFFF; i++)
            {
                if (!LookupPdoEntry(pdoList, i)) return i;
            }
            return null;
        }

        /// <summary>
        /// Add new variable (fast).
        /// </summary>
        public bool AddVariable(EcEniSlavePdo.Pdo pdo, string pdoEntryName, string dataTypeName,
            uint dataTypeBitLen, uint arrayCount, bool changeCompleteVariableName = false)
        {
            // The sorting order stays 0 unless the XML slave module sort feature is active; then
            // it is one more than the largest order among the slave's variables.
            uint maxSortingOrder = 0;
            if (EcEniEngineDefaults.EnableXmlSlaveSupport &&
                Slave.XmlSlaveData.IsSupported &&
                Slave.XmlSlaveData.IsFeatureSupported(
                    EcEniSlaveXml.EFeature.EModuleSortOrder))
            {
                // The Where filter reads maxSortingOrder lazily, so it compares against the
                // running maximum. Orders 3, 1, 5 yield 3 then 5, so the new variable gets 6.
                foreach (var variable in Slave.VariablesData.Variables.Where(x => maxSortingOrder < x.SortingOrder))
                {
                    maxSortingOrder = variable.SortingOrder;
                }
                maxSortingOrder++;
            }
            return AddVariable(pdo, pdoEntryName, dataTypeName, dataTypeBitLen, arrayCount, maxSortingOrder, changeCompleteVariableName);
        }

        /// <summary>
        /// Add new alias address (fast).
        /// </summary>
        /// <param name="pdoIndex">PDO index.</param>
        /// <param name="pdoEntryIndex">PDO entry index.</param>
        /// <param name="pdoEntrySubIndex">PDO entry sub index.</param>
        /// <param name="name"></param>
        /// <param name="dataTypeName"></param>
        /// <param name="dataTypeBitLen"></param>
        /// <param name="offset"></param>
        /// <param name="isOutput"></param>
        /// <param name="skipUpdateDependencies"></param>
        /// <returns></returns>
        public bool AddAlias(uint pdoIndex, uint pdoEntryIndex, uint pdoEntrySubIndex, string name, string dataTypeName, uint dataTypeBitLen, uint offset, bool isOutput, bool skipUpdateDependencies = false)
        {
            // Creates an alias whose offset is not flagged relative; no duplicate check is made,
            // so the same alias can be added more than once.
            var predefinedAlias = new EcConfigVariableAlias
            {
                PdoIndex = pdoIndex,
                PdoEntryIndex = pdoEntryIndex,
                PdoEntrySubIndex = pdoEntrySubIndex,
                Name = name,
                BitOffset = offset,
                BitSize = dataTypeBitLen,
                DataType = dataTypeName,
                IsOutput = isOutput
            };

            // Add predefined variable
            Slave.SlaveConfig.Settings.AliasList.Add(predefinedAlias);

            if (!skipUpdateDependencies) Slave.Device.UpdateDependencies();
            // Returns true in every case.
            return true;
        }

        /// <summary>
        /// Add new alias (fast).
        /// </summary>
        /// <param name="pdoIndex">PDO index.</param>
        /// <param name="pdoEntryIndex">PDO entry index.</param>
        /// <param name="pdoEntrySubIndex">PDO entry sub index.</param>
        /// <param name="name"></param>
        /// <param name="dataTypeName"></param>
        /// <param name="dataTypeBitLen"></param>
        /// <param name="offset"></param>
        /// <param name="isOutput"></param>
        /// <param name="skipUpdateDependencies"></param>
        /// <returns></returns>
        public bool AddAlias2(uint pdoIndex, uint pdoEntryIndex, uint pdoEntrySubIndex, bool isOutput, uint offset, string name, string dataTypeName, uint dataTypeBitLen, bool skipUpdateDependencies = false)
        {
            // Same as AddAlias but with a different parameter order, and the offset is marked
            // relative. Read then copies it unchanged into AliasVariable.AbsoluteOffset.
            var predefinedAlias = new EcConfigVariableAlias
            {
                PdoIndex = pdoIndex,
                PdoEntryIndex = pdoEntryIndex,
                PdoEntrySubIndex = pdoEntrySubIndex,
                Name = name,
                BitOffset = offset,
                BitSize = dataTypeBitLen,
                DataType = dataTypeName,
                IsOutput = isOutput,
                IsRelativeOffset = true
            };

            // Add predefined variable
            Slave.SlaveConfig.Settings.AliasList.Add(predefinedAlias);

            if (!skipUpdateDependencies) Slave.Device.UpdateDependencies();
            return true;
        }

        /// <summary>
        /// Edit alias (fast). 
        /// </summary>
        /// <param name="oldname"></param>
        /// <param name="offset"></param>
        /// <param name="newname"></param>
        /// <param name="skipUpdateDependencies"></param>
        /// <returns></returns>
        public bool EditAlias(string oldname, uint offset, string newname, bool skipUpdateDependencies = false)
        {
            // Only the first alias matching both name and bit offset is renamed.
            foreach (var predefinedAlias in Slave.SlaveConfig.Settings.AliasList)
            {
                if (predefinedAlias.Name == oldname && predefinedAlias.BitOffset == offset)
                {
                    predefinedAlias.Name = newname;
                    break;
                }
            }

            // Dependencies are updated, and true is returned, even when no alias matched.
            if (!skipUpdateDependencies) Slave.Device.UpdateDependencies();

            return true;
        }

        /// <summary>
        /// Edit alias (fast).
        /// </summary>
        /// <param name="pdoIndex"></param>
        /// <param name="pdoEntryIndex"></param>
        /// <param name="pdoEntrySubIndex"></param>
        /// <param name="isOutput"></param>
        /// <param name="offset"></param>
        /// <param name="newname"></param>
        /// <param name="skipUpdateDependencies"></param>
        /// <returns></returns>
        public bool EditAlias2(uint pdoIndex, uint pdoEntryIndex, uint pdoEntrySubIndex, bool isOutput, uint offset, string newname, bool skipUpdateDependencies = false)
        {
            // The alias is matched on PDO index, entry index, subindex, direction and bit offset;
            // the first match is used.
            var predefinedAlias = Slave.SlaveConfig.Settings.AliasList.FirstOrDefault(a => a.PdoIndex == pdoIndex && a.PdoEntryIndex == pdoEntryIndex && a.PdoEntrySubIndex == pdoEntrySubIndex && a.IsOutput == isOutput && a.BitOffset == offset);
            // Unlike EditAlias, a miss returns false and skips the dependency update.
            if (predefinedAlias == null) return false;

            predefinedAlias.Name = newname;

            if (!skipUpdateDependencies) Slave.Device.UpdateDependencies();

            return true;
        }

        /// <summary>
        /// Delete alias (fast).
        /// </summary>
        /// <param name="name"></param>
        /// <param name="offset"></param>
        /// <param name="skipUpdateDependencies"></param>
        /// <returns></returns>
        public bool DeleteAlias(string name, uint offset, bool skipUpdateDependencies = false)
        {
            // Matches on name and bit offset only; the first match is removed.
            foreach (var predefinedAlias in Slave.SlaveConfig.Settings.AliasList)
            {
                if (predefinedAlias.Name == name && 
                   (predefinedAlias.BitOffset == offset))
                {
                    Slave.SlaveConfig.Settings.AliasList.Remove(predefinedAlias);
                    // Leaving the loop right after Remove keeps the foreach from continuing over a
                    // list that has just been modified, which would throw.
                    break;
                }
            }

            // Runs, and true is returned, whether or not an alias was removed.
            if (!skipUpdateDependencies) Slave.Device.UpdateDependencies();

            return true;
        }

        /// <summary>
        /// Delete alias (fast).
        /// </summary>
        /// <param name="pdoIndex"></param>
        /// <param name="pdoEntryIndex"></param>
        /// <param name="pdoEntrySubIndex"></param>
        /// <param name="isOutput"></param>
        /// <param name="offset"></param>
        /// <param name="skipUpdateDependencies"></param>
        /// <returns></returns>
        public bool DeleteAlias2(uint pdoIndex, uint pdoEntryIndex, uint pdoEntrySubIndex, bool isOutput, uint offset, bool skipUpdateDependencies = false)
        {
            var predefinedAlias = Slave.SlaveConfig.Settings.AliasList.FirstOrDefault(a => a.PdoIndex == pdoIndex && a.PdoEntryIndex == pdoEntryIndex && a.PdoEntrySubIndex == pdoEntrySubIndex && a.IsOutput == isOutput && a.BitOffset == offset);
            // A miss returns false without touching dependencies.
            if (predefinedAlias == null) return false;
            
            Slave.SlaveConfig.Settings.AliasList.Remove(predefinedAlias);

            if (!skipUpdateDependencies) Slave.Device.UpdateDependencies();

            return true;
        }

        /// <summary>
        /// Add new variable (fast).
        /// </summary>
        public bool AddVariable(EcEniSlavePdo.Pdo pdo, string pdoEntryName, string dataTypeName,
            uint dataTypeBitLen, uint arrayCount, uint sortingOrder, bool changeCompleteVariableName = false)
        {
            // Appends one variable to the end of pdo as a new entry index with subindex 1. Values
            // over 240 bits are split into several entries that share a root name. The PDO is then
            // re-padded and written.
            var slave = Slave;
            var datatype = dataTypeName;
            var bitLen = dataTypeBitLen;

            // Input PDOs draw a free index from 0x6000 upward and output PDOs from 0x7000 upward.
            // Uniqueness is checked only against PDOs of the same direction.
            var pdoIndex = !pdo.IsOutput
                ? CreatePdoIndex(slave.PdosData.InputPdos, 0x6000)   // slave inputs, device outputs
                : CreatePdoIndex(slave.PdosData.OutputPdos, 0x7000); // slave outputs, device inputs
            // Without a free index, nothing is changed and false is returned.
            if (pdoIndex == null) return false;

            // generate array information ([<min>..<max>] of <datatype>)
            // valid data types: SINT, INT, DINT, BYTE, UINT, UDINT
            if (arrayCount > 0)
            {
                // Only 8, 16 and 32-bit element sizes get an array type string; other sizes keep
                // the given type name, but the bit length is still multiplied.
                switch (bitLen)
                {
                    case 8:
                        // Any name other than the signed one maps to the unsigned type of that
                        // width, e.g. "USINT" becomes "ARRAY [0..n] OF BYTE".
                        datatype = "ARRAY [0.." + (arrayCount - 1) + "] OF " + (dataTypeName.Equals("SINT") ? "SINT" : "BYTE");
                        break;
                    case 16:
                        datatype = "ARRAY [0.." + (arrayCount - 1) + "] OF " + (dataTypeName.Equals("INT") ? "INT" : "UINT");
                        break;
                    case 32:
                        datatype = "ARRAY [0.." + (arrayCount - 1) + "] OF " + (dataTypeName.Equals("DINT") ? "DINT" : "UDINT");
                        break;
                }
                // Example: 4 elements of "INT" at 16 bits give "ARRAY [0..3] OF INT" and a bit
                // length of 64.
                bitLen *= arrayCount;
            }

            // copy the PDO entries
            var pdoEntries = pdo.PdoEntries.ToList();

            // Existing padding is removed so the new entry is appended directly after the real
            // entries, and all padding is recomputed afterwards.
            RemoveAlignmentPDOs(pdoEntries);

            var pdoEntriesCopy = new List<EcEniSlavePdo.PdoEntry>();
            // The first fragment carries the name, type and optional full custom name, and it is
            // capped at 240 bits.
            pdoEntriesCopy.Add(new EcEniSlavePdo.PdoEntry
            {
                Index = pdoIndex.Value,
                Subindex = 1,
                BitLen = bitLen > 0xF0 ? 0xF0 : bitLen,
                Name = pdoEntryName,
                Datatype = datatype,
                SortingOrder = sortingOrder,
                RootVarName = pdoEntryName,
                CustomProcessVariableName = changeCompleteVariableName ? slave.Name + "." + pdo.Name + "." + pdoEntryName : null
            });

            // Refers to the same list as pdoEntriesCopy, so the fragments added below follow the
            // first entry.
            List<EcEniSlavePdo.PdoEntry> pdoEntriesCopyTail = pdoEntriesCopy;
            // For 600 bits, bitLen / 240 is 2, so this adds one more 240-bit fragment; the
            // remainder step then adds 120 bits, for 600 in total. For 480 bits, there are two
            // 240-bit entries and no remainder.
            for (uint i = 1; i < bitLen / 0xF0; i++)
            {
                pdoEntriesCopyTail.Add(new EcEniSlavePdo.PdoEntry
                    {
                        Index = pdoIndex.Value,
                        Subindex = 1,
                        BitLen = 0xF0,
                        Name = "---",
                        SortingOrder = sortingOrder,
                        RootVarName = pdoEntryName
                    }
                );
            }

            // The remainder fragment only applies when the value was split; a value of 240 bits or
            // less is already complete in the first entry.
            if (bitLen > 0xF0 && bitLen % 0xF0 != 0)
            {
                pdoEntriesCopyTail.Add(new EcEniSlavePdo.PdoEntry
                    {
                        Index = pdoIndex.Value,
                        Subindex = 1,
                        BitLen = bitLen % 0xF0,
                        Name = "---",
                        SortingOrder = sortingOrder,
                        RootVarName = pdoEntryName
                    }
                );
            }

            // append new entries to the end of the PDO
            pdoEntries.AddRange(pdoEntriesCopy);

            // update PDO attributes
            pdo.Fixed = false;
            // Clearing Virtual is the counterpart of DeleteVariable, which sets it when a PDO ends
            // up with no entries.
            pdo.Virtual = false;

            // move the 'align' entries
            InsertAlignmentPDOs(pdoEntries);

            // add padding to make 16 bit length on changed entries
            if (EcEniEngineDefaults.EnableXmlSlaveSupport &&
                slave.XmlSlaveData.IsSupported &&
                slave.XmlSlaveData.IsFeatureSupported(
                    EcEniSlaveXml.EFeature.EVariablesAligment16Bit)) {
                // After byte alignment, a padding entry is appended whose length equals the total
                // bit count modulo 16, when that is nonzero. For example, 40 bits total gives an
                // 8-bit pad and 48 bits overall.
                var bitsSum = pdoEntries.Aggregate(0u, (current, pdoEntry) => current + pdoEntry.BitLen);
                var aligBits = bitsSum % 16;

                if (aligBits > 0)
                {
                    var newEntry = new EcEniSlavePdo.PdoEntry();
                    newEntry.Index = 0;
                    newEntry.Subindex = 0;
                    newEntry.BitLen = aligBits;
                    newEntry.Name = null;
                    newEntry.Datatype = null;
                    newEntry.SortingOrder = 0;
                    pdoEntries.Add(newEntry);
                }
            }

            // update PDO entries
            return slave.PdosData.Write(pdo, null, pdoEntries, false);
        }

        /// <summary>
        /// Delete variable to PDO.
        /// </summary>
        /// <param name="pdo">PDO</param>
        /// <param name="pdoEntry">PDO entry (variable)</param>
        public void DeleteVariable(EcEniSlavePdo.Pdo pdo, EcEniSlavePdo.PdoEntry pdoEntry)
        {
            // The entry is removed together with every entry that shares its non-null root name,
            // so all fragments of a split variable go at once.
            var pdoEntries = pdo.PdoEntries.ToList();
            pdoEntries.Remove(pdoEntry);

            // The loop runs over a fresh copy of the PDO's entries, so removing from pdoEntries
            // inside it is allowed.
            foreach (var entry in pdo.PdoEntries.ToList())
            {
                // An entry without a root name removes only itself.
                if (entry.RootVarName != null && (entry.RootVarName == pdoEntry.RootVarName))
                {
                    pdoEntries.Remove(entry);
                }
            }

            RemoveAlignmentPDOs(pdoEntries);
            // Emptiness is checked after padding is stripped, so a PDO left with nothing but
            // padding is marked Virtual.
            if (pdoEntries.Count == 0) pdo.Virtual = true;
            pdo.Mandatory = false;
            // Padding is rebuilt for the remaining entries; unlike AddVariable, no 16-bit padding
            // step runs here.
            InsertAlignmentPDOs(pdoEntries);
            Slave.PdosData.Write(pdo, null, pdoEntries, false);
        }

        /// <summary>
        /// Check whether a variable can be moved one position up/down.
        /// </summary>
        /// <param name="pdo">PDO container.</param>
        /// <param name="pdoEntry">PDO entry to be moved.</param>
        /// <param name="step">-1 (up), +1 (down)</param>
        public bool CanMoveVariable(EcEniSlavePdo.Pdo pdo, EcEniSlavePdo.PdoEntry pdoEntry, int step)
        {
            // Candidates include alignment variables, whereas MoveVariable's non-sort-order branch
            // excludes them.
            var items = Variables.Where(v => (v.Pdo == pdo)).ToList();
            if (items.Count == 0) return false;

            var item = Variables.FirstOrDefault(v => v.Pdo == pdo && v.PdoEntry == pdoEntry);
            if (item == null) return false;

            // Makes the same MoveItem call with true that MoveVariable makes before reordering.
            return EcEniSlavePdo.MoveItem(items, item, step, true);
        }

        /// <summary>
        /// Move a variable one position up/down.
        /// </summary>
        /// <param name="pdo">PDO container.</param>
        /// <param name="pdoEntry">PDO entry to be moved.</param>
        /// <param name="step">-1 (up), +1 (down)</param>
        public void MoveVariable(EcEniSlavePdo.Pdo pdo, EcEniSlavePdo.PdoEntry pdoEntry, int step)
        {
            // With the module sort feature, a move swaps SortingOrder values with the variable at
            // the neighbouring order, which can lie in another PDO. Without it, the entries of
            // this one PDO are physically reordered.
            if (EcEniEngineDefaults.EnableXmlSlaveSupport &&
                Slave.XmlSlaveData.IsSupported &&
                Slave.XmlSlaveData.IsFeatureSupported(
                    EcEniSlaveXml.EFeature.EModuleSortOrder))
            {
                uint maxSortingOrder = 0;
                foreach (var variable in Slave.VariablesData.Variables)
                {
                    // Finds the highest sorting order over all of the slave's variables; it bounds
                    // the move target.
                    if (variable.SortingOrder <= maxSortingOrder) continue;
                    maxSortingOrder = variable.SortingOrder;
                }

                // Computed as long so that order 0 with step -1 gives -1 and is rejected instead
                // of wrapping as uint. For example, order 3 with step +1 and maximum 5 moves to 4;
                // order 5 with step +1 is refused.
                var newSortingOrder = (long) pdoEntry.SortingOrder + step;
                if (newSortingOrder > 0 && newSortingOrder <= maxSortingOrder)
                {
                    var srcSortingOrder = pdoEntry.SortingOrder;
                    var dstSortingOrder = (uint) newSortingOrder;
                    Variable vSrc = null;
                    Variable vDst = null;

                    // If several variables share an order, the last one found is used as source or
                    // target.
                    foreach (var variable in Slave.VariablesData.Variables)
                    {
                        if (variable.SortingOrder == srcSortingOrder) vSrc = variable;
                        if (variable.SortingOrder == dstSortingOrder) vDst = variable;
                    }

                    if (vSrc != null && vDst != null)
                    {
                        // The swap is applied to the Variable objects first, then to every entry
                        // fragment of each root name in the two PDOs.
                        vDst.SortingOrder = srcSortingOrder;
                        vSrc.SortingOrder = dstSortingOrder;

                        // Update PDO src
                        var pdoEntries = vSrc.Pdo.PdoEntries.ToList();

                        RemoveAlignmentPDOs(pdoEntries);

                        // ToList copies references, so setting SortingOrder here changes the PDO's
                        // own entry objects, including every fragment of the moved variable.
                        foreach (var pdoe in pdoEntries.Where(x => x.RootVarName == vSrc.PdoEntry.RootVarName))
                        {
                            pdoe.SortingOrder = dstSortingOrder;
                        }

                        InsertAlignmentPDOs(pdoEntries);

                        // add padding to make 16 bit length on changed entries
                        if (EcEniEngineDefaults.EnableXmlSlaveSupport &&
                            Slave.XmlSlaveData.IsSupported &&
                            Slave.XmlSlaveData.IsFeatureSupported(
                                EcEniSlaveXml.EFeature.EVariablesAligment16Bit)) {
                            // Same 16-bit padding rule as in AddVariable: a pad of (total modulo
                            // 16) bits is appended when that value is nonzero.
                            var bitsSum = pdoEntries.Aggregate(0u, (current, pdoEntry1) => current + pdoEntry1.BitLen);
                            var aligBits = bitsSum % 16;

                            if (aligBits > 0)
                            {
                                var newEntry = new EcEniSlavePdo.PdoEntry();
                                newEntry.Index = 0;
                                newEntry.Subindex = 0;
                                newEntry.BitLen = aligBits;
                                newEntry.Name = null;
                                newEntry.Datatype = null;
                                newEntry.SortingOrder = 0;
                                pdoEntries.Add(newEntry);
                            }
                        }

                        // update PDO entries
                        Slave.PdosData.Write(vSrc.Pdo, null, pdoEntries, false);

                        // Update PDO dst
                        pdoEntries = vDst.Pdo.PdoEntries.ToList();

                        // The target PDO is read again here, after the source PDO has been
                        // written.
                        RemoveAlignmentPDOs(pdoEntries);

                        foreach (var pdoe in pdoEntries.Where(x => x.RootVarName == vDst.PdoEntry.RootVarName))
                        {
                            pdoe.SortingOrder = srcSortingOrder;
                        }

                        InsertAlignmentPDOs(pdoEntries);

                        // add padding to make 16 bit length on changed entries
                        if (EcEniEngineDefaults.EnableXmlSlaveSupport &&
                            Slave.XmlSlaveData.IsSupported &&
                            Slave.XmlSlaveData.IsFeatureSupported(
                                EcEniSlaveXml.EFeature.EVariablesAligment16Bit))
                        {
                            var bitsSum = pdoEntries.Aggregate(0u, (current, pdoEntry1) => current + pdoEntry1.BitLen);
                            var aligBits = bitsSum % 16;

                            if (aligBits > 0)
                            {
                                var newEntry = new EcEniSlavePdo.PdoEntry();
                                newEntry.Index = 0;
                                newEntry.Subindex = 0;
                                newEntry.BitLen = aligBits;
                                newEntry.Name = null;
                                newEntry.Datatype = null;
                                newEntry.SortingOrder = 0;
                                pdoEntries.Add(newEntry);
                            }
                        }

                        // update PDO entries
                        Slave.PdosData.Write(vDst.Pdo, null, pdoEntries, false);
                    }
                }
            }
            else
            {
                // fullname
                var items = Variables.Where(v => (v.Pdo == pdo) && (!v.IsAlignmentEntry)).ToArray();

                // Only a variable of this PDO whose entry is exactly pdoEntry can be moved;
                // otherwise nothing happens.
                var item = items.FirstOrDefault(v => (v.Pdo == pdo) && (v.PdoEntry == pdoEntry));
                if (item == null) return;
                // MoveItem is called with true first and, only if that succeeds, with false. The
                // entry list below is rebuilt from items in the order these calls leave it.
                if (!EcEniSlavePdo.MoveItem(items, item, step, true)) return;

                // update slave
                if (!EcEniSlavePdo.MoveItem(items, item, step, false)) return;

                // Padding-free entries of the PDO, used only to collect all fragments belonging to
                // each root name.
                var pdoEntries = pdo.PdoEntries.ToList();
                RemoveAlignmentPDOs(pdoEntries);

                var pdoEntriesCopy = new List<EcEniSlavePdo.PdoEntry>();
                foreach (var entry in items)
                {
                    // An entry without a root name is taken alone; otherwise, every fragment with
                    // that root name is copied in its current relative order.
                    if (entry.PdoEntry.RootVarName == null)
                    {
                        pdoEntriesCopy.Add(entry.PdoEntry);
                    }
                    else
                    {
                        var entriesCopy = pdoEntries.Where(e => e.RootVarName == entry.PdoEntry.RootVarName).ToList();
                        pdoEntriesCopy.AddRange(entriesCopy);
                    }
                }
                // Alignment variables were excluded from items, so all padding is dropped and
                // regenerated here before writing.
                InsertAlignmentPDOs(pdoEntriesCopy);

                // update PDO entries
                Slave.PdosData.Write(pdo, null, pdoEntriesCopy, false);
            }
        }

        /// <summary>
        /// Calculate starting bit offset for given PDO based on its variables (needed for P-MAU).
        /// </summary>
        /// <param name="pdoIndex">Searched PDO index.</param>
        /// <param name="isOutput">Is it output PDO?</param>
        public uint CalculatePdoOffset(uint pdoIndex, bool isOutput)
        {
            // Returns the smallest bit Offset among variables of the PDO with this index and
            // direction, or 0 when none match. Offsets 48, 16 and 32 give 16. The result depends
            // on Variables from the last Read.
            uint? offset = null;

            foreach (var variable in Variables)
            {
                if ((variable.Pdo.Index == pdoIndex) &&
                    (variable.Pdo.IsOutput == isOutput))
                {
                    if ((!offset.HasValue) || (variable.Offset <= offset))
                    {
                        offset = variable.Offset;
                    }
                }
            }

            return offset ?? 0;
        }

        #region Properties

        /// <summary>
        /// Exposes an AliasVariable list through the list helper interface; Get indexes the list
        /// directly, so an out-of-range index throws.
        /// </summary>
        public class ItemListAliasVariable : EcListHelper.IItemList
        {
            private readonly List<AliasVariable> _list;

            public ItemListAliasVariable(List<AliasVariable> list)
            {
                // Throws ArgumentNullException when the list assertion reports a failure, so an
                // instance never holds an unaccepted list.
                if (Logger.InternalError.AssertListArgument(list, "EcEniSlaveVariables.ItemListAliasVariable: list is null!"))
                {
                    throw new ArgumentNullException("list");
                }
                _list = list;
            }

            public EcListHelper.IItem Get(int idx)
            {
                return _list[idx];
            }

            public int Size()
            {
                return _list.Count;
            }
        }

        /// <summary>
        /// Read-side copy of one alias definition.
        /// </summary>
        public class AliasVariable : EcListHelper.IItem
        {
            public uint PdoIndex { get; set; }
            public uint PdoEntryIndex { get; set; }
            public uint PdoEntrySubIndex { get; set; }
            public string Name { get; set; }
            public string FullName { get; set; }
            public uint AbsoluteOffset { get; set; }
            public uint Size { get; set; }
            public string DataTypeName { get; set; }
            public bool IsOutput { get; set; }
            public bool IsRelativeOffset { get; set; }
            /// <summary>
            /// Keys on PDO index, entry index, subindex, direction and offset only, so a rename
            /// does not change this text.
            /// </summary>
            public string ToListItem()
            {
                return "Pdo=[" + PdoIndex + "]" +
                       "-PdoEntryIndex[" + PdoEntryIndex + "]" +
                       "-PdoEntrySubIndex[" + PdoEntrySubIndex + "]" +
                       "-IsOutput[" + IsOutput + "]" +
                       "-OffSet[" + AbsoluteOffset + "]";
            }
            /// <summary>
            /// Also covers name, data type, size and the relative flag, so any field edit changes
            /// the hash even when ToListItem stays the same.
            /// </summary>
            public int ToHashItem()
            {
                return ("" +
                    PdoIndex + PdoEntryIndex + PdoEntrySubIndex +
                    (String.IsNullOrEmpty(Name) ? "" : Name) +
                    (String.IsNullOrEmpty(DataTypeName) ? "" : DataTypeName) +
                    Size + AbsoluteOffset + IsOutput + IsRelativeOffset).GetHashCode();
            }

            public override string ToString()
            {
                return (!String.IsNullOrEmpty(Name) ? Name : "---");
            }
        }

        /// <summary>
        /// Same list wrapper as ItemListAliasVariable, but for Variable.
        /// </summary>
        public class ItemListVariable : EcListHelper.IItemList
        {
            private readonly List<Variable> _list;

            public ItemListVariable(List<Variable> list)
            {
                // Throws ArgumentNullException when the list assertion reports a failure.
                if (Logger.InternalError.AssertListArgument(list, "EcEniSlaveVariables.ItemListVariable: list is null!"))
                {
                    throw new ArgumentNullException("list");
                }
                _list = list;
            }

            public EcListHelper.IItem Get(int idx)
            {
                return _list[idx];
            }

            public int Size()
            {
                return _list.Count;
            }
        }

        /// <summary>
        /// One merged process variable as built by Read, linked to its PDO and to the entry found
        /// for its first fragment.
        /// </summary>
        public class Variable : EcListHelper.IItem
        {
            public EcEniSlaveVariables Parent { get; set; }

            public string Path { get; set; }

            public string Name { get; set; }

            public string CustomName { get; set; }

            /// <summary>
            /// Bit offset of the first fragment, taken from the entry's BitOffs.
            /// </summary>
            public uint Offset { get; set; }

            /// <summary>
            /// Sum of all merged fragment lengths, in bits.
            /// </summary>
            public uint Size { get; set; }

            public string DataType { get; set; }

            public bool IsInput { get; set; }

            /// <summary>
            /// True when the first fragment has no data type.
            /// </summary>
            public bool IsAlignmentEntry { get; set; }

            public string Comment { get; set; }

            public uint PdoIndex { get; set; }

            public uint PdoEntryIndex { get; set; }

            public uint PdoEntrySubIndex { get; set; }

            /// <summary>
            /// A custom name replaces everything. Otherwise, Path + Name is used, e.g.
            /// "Drive1.Inputs." + "Status" gives "Drive1.Inputs.Status"; an unnamed entry shows
            /// Path + "---", and empty text results when both are empty.
            /// </summary>
            public string FullName
            {
                get
                {
                    if (!String.IsNullOrEmpty(CustomName)) return CustomName;
                    if (String.IsNullOrEmpty(Path) && String.IsNullOrEmpty(Name)) return String.Empty;
                    if (!String.IsNullOrEmpty(Name)) return Path + Name;
                    return Path + "---";
                }
            }

            // PDO reference
            public EcEniSlavePdo.Pdo Pdo { get; set; }

            // PDO entry reference
            public EcEniSlavePdo.PdoEntry PdoEntry { get; set; }

            // sorting information
            public uint SortingOrder { get; set; }

            public Variable(EcEniSlaveVariables parent)
            {
                Parent = parent;
            }

            public string ToListItem()
            {
                // Empty when either reference is missing, so such variables cannot be told apart
                // by this key.
                if (Pdo == null || PdoEntry == null) return "";
                return "Pdo=[" + Pdo.ToListItem() + "]" +
                      "-PdoEnry[" + PdoEntry.ToListItem() + "]";
            }

            /// <summary>
            /// Folds PDO and entry keys plus name, comment, type, size and sorting order into one
            /// hash, so edits to any of these change it.
            /// </summary>
            public int ToHashItem()
            {
                return ("" +
                    (Pdo == null ? "" : Pdo.ToListItem()) +
                    (PdoEntry == null ? "" : PdoEntry.ToListItem()) +
                    (String.IsNullOrEmpty(Name) ? "" : Name) +
                    (String.IsNullOrEmpty(Comment) ? "" : Comment) +
                    (String.IsNullOrEmpty(DataType) ? "" : DataType) +
                    Size + SortingOrder).GetHashCode();
            }

            public override string ToString()
            {
                // Example: PdoIndex 0x1A00, entry 0x6000, subindex 1 and Name "Status" give
                // "0x1A00 0x6000:01 Status"; unnamed variables show "---".
                return !String.IsNullOrEmpty(Name) ? String.Format("0x{0:X4} 0x{1:X4}:{2:D2} {3}", PdoIndex, PdoEntryIndex, PdoEntrySubIndex, Name) : "---";
            }
        }

        #endregion
    }
}
