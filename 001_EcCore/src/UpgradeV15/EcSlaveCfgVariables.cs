/*
 * Builds a config-side list of a slave's process variables from its ENI variable data, linking
 * each one to the matching PDO and PDO entry in the slave's own PDO configuration and to its
 * aliases. Read must run before Variables holds anything, and each run replaces the list as a
 * whole. Renames and comments are written straight onto the linked PDO entry, then saved by
 * writing the whole PDO back through PdosData. Structural changes to variables and aliases are
 * queued as tasks on the device's task list, followed by UpdateDependencies unless the caller
 * skips it.
 */
using EcCore.UpgradeV15;
using EcEniEngine;
using EcResources;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Logger = EcResources.Logger;

namespace EcCore.UpgradeV15
{
    public class EcSlaveCfgVariables
    {
        readonly EcSlave _slave;

        public EcSlave Slave
        {
            get { return _slave; }
        }

        /// <summary>
        /// It starts as an empty list and is swapped for a new one by Read; the protected setter
        /// means outside code only ever sees whole lists.
        /// </summary>
        public ReadOnlyCollection<EcSlaveCfgVariables.Variable> Variables { get; protected set; }

        #region static methods ---------------------------
        private EcSlaveCfgVariables(EcSlave slave)
        {
            _slave = slave;
            Variables = new List<EcSlaveCfgVariables.Variable>().AsReadOnly();
        }

        public static EcSlaveCfgVariables Create(EcSlave slave)
        {
            if (Logger.InternalError.AssertArgument(slave != null, "EcSlaveCfgVariables: slave is null!"))
                return null;

            return new EcSlaveCfgVariables(slave);
        }
        #endregion

        /// <summary>
        /// Each ENI variable becomes a Variable whose Pdo is the first PDO in the slave's own PDO
        /// data with the same index; direction is not part of this match.
        /// </summary>
        public bool Read()
        {
            var variables = new List<Variable>();
            // Without ENI data the method still reports success, but it returns before the final
            // assignment, so Variables keeps its previous contents.
            if (_slave.EniSlave == null)
                return true;

            foreach (var cfgVariable in _slave.EniSlave.VariablesData.Variables)
            {
                var variable = new Variable(this)
                    {
                    Path        = cfgVariable.Path,
                    Name        = cfgVariable.Name,
                    CustomName  = cfgVariable.CustomName,
                    Comment     = cfgVariable.Comment,
                    Offset      = cfgVariable.Offset,
                    Size        = cfgVariable.Size,
                    DataType    = cfgVariable.DataType,
                    IsInput     = cfgVariable.IsInput,
                    IsAlignmentEntry = cfgVariable.IsAlignmentEntry,
                    PdoIndex    = cfgVariable.PdoIndex,
                    PdoEntryIndex = cfgVariable.PdoEntryIndex,
                    PdoEntrySubIndex = cfgVariable.PdoEntrySubIndex,
                    Pdo         = _slave.PdosData.Pdos.FirstOrDefault(p => p.Index == cfgVariable.PdoIndex),
                    SortingOrder = cfgVariable.SortingOrder,
                    };

                if (variable.Pdo != null)
                {
                    // A null Subindex counts as subindex 0. For example, an ENI variable with
                    // PdoEntryIndex 0x6000 and subindex 0 matches both an entry with index 0x6000
                    // and no subindex and one whose Subindex is 0. The first match is taken by
                    // default.
                    var res = variable.Pdo.PdoEntries.Where(p => p.Index == cfgVariable.PdoEntryIndex && ((p.Subindex == null && cfgVariable.PdoEntrySubIndex == 0) || p.Subindex == cfgVariable.PdoEntrySubIndex)).ToList();
                    if (res.Count >= 1)
                    {
                        variable.PdoEntry = res[0];
                    }

                    // When several entries match, the position of the ENI variable's entry in its
                    // own PDO is reused. If it is third there (index 2) and the slave's PDO has at
                    // least three entries, PdoEntries[2] is taken; otherwise the first match
                    // stays.
                    if (res.Count > 1 && cfgVariable.PdoEntry != null)
                    {
						// Try to pick the same PDO entry as in the EniVariable (in case more than one EBus cycle is used)
						var index	= cfgVariable.Pdo.PdoEntries.IndexOf(cfgVariable.PdoEntry);
						if (index != -1 && variable.Pdo.PdoEntries.Count > index)
						{
							variable.PdoEntry	= variable.Pdo.PdoEntries[index];
						}
                    }
                }

                // Aliases are matched against the ENI variable's own PDO and entry, not the
                // resolved slave ones: same PDO index, entry index and subindex, with IsOutput
                // opposite to IsInput. An ENI variable without a PdoEntry gets no aliases.
                foreach (var cfgAlias in _slave.EniSlave.VariablesData.AliasList.Where(a => cfgVariable.PdoEntry != null && a.PdoIndex == cfgVariable.Pdo.Index && a.PdoEntryIndex == cfgVariable.PdoEntry.Index && a.PdoEntrySubIndex == cfgVariable.PdoEntry.Subindex && a.IsOutput == !cfgVariable.IsInput))
                {
                    var alias      = new EcSlaveCfgVariables.AliasVariable();
                    alias.FullName = cfgAlias.FullName;
                    alias.AbsoluteOffset = cfgAlias.AbsoluteOffset;
                    alias.Name     = cfgAlias.Name;
                    alias.Size     = cfgAlias.Size;

                    variable.AliasList.Add(alias);
                }

                variables.Add(variable);
            }

            Variables = variables.AsReadOnly();
            return true;
        }

        /// <summary>
        /// This edits the linked PdoEntry in place instead of queueing a task; a Variable with no
        /// linked entry is ignored.
        /// </summary>
        public void WriteName(Variable variable, string variableName, bool changeCompleteVariableName, bool skipUpdateDependencies = false)
        {
            if (variable.PdoEntry == null)
                return;

            // True writes the full custom process variable name; false writes only the entry's
            // Name and then renames its root variable group.
            if (changeCompleteVariableName)
            {
                variable.PdoEntry.CustomProcessVariableName = variableName;
            }
            else
            {
                variable.PdoEntry.Name = variableName;
            }

            if (!changeCompleteVariableName)
            {
                // The old root name is captured before the loop, so every entry in the same PDO
                // that shared it, this one included, switches to the new name; an entry with no
                // root name affects nothing else.
                var sRootVarName = variable.PdoEntry.RootVarName;

                if (sRootVarName != null)
                {
                    foreach (var entry in variable.Pdo.PdoEntries.Where(entry => entry.RootVarName == sRootVarName))
                    {
                        entry.RootVarName = variableName;
                    }
                }

            }

            // The whole PDO is written back through PdosData with its complete entry list,
            // carrying every renamed entry with it.
            _slave.PdosData.Write(variable.Pdo, null, variable.Pdo.PdoEntries.ToList());
        }
        public void WriteComment(Variable variable, string comment)
        {
            if (variable.PdoEntry == null)
                return;

            variable.PdoEntry.Comment = comment;
            _slave.PdosData.Write(variable.Pdo, null, variable.Pdo.PdoEntries.ToList());
        }

        public class AliasVariable
        {
            public string Name { get; set; }
            public string FullName { get; set; }
            public uint AbsoluteOffset { get; set; }
            public uint Size { get; set; }
        }

        public class Variable
        {
            /// <summary>
            /// This is stored as object; Slave resolves it only when it is an EcSlaveCfgVariables
            /// and returns null otherwise.
            /// </summary>
            private object Parent { get; set; }

            public string Path         { get; set; }
            public string Name         { get; set; }
            public string CustomName   { get; set; }
            public uint Offset         { get; set; }
            public uint Size           { get; set; }
            public string DataType     { get; set; }
            public bool IsInput        { get; set; }
            public bool IsAlignmentEntry     { get; set; }
            public string Comment      { get; set; }

            public uint PdoIndex       { get; set; }
            public uint PdoEntryIndex  { get; set; }
            public uint PdoEntrySubIndex  { get; set; }

            public EcSlaveCfgPdo.Pdo Pdo        { get; set; }
            public EcSlaveCfgPdo.PdoEntry PdoEntry { get; set; }

            public uint SortingOrder { get; set; }

            public bool IsForced { get; set; }
            public bool IsInWatchlist { get; set; }

            public List<AliasVariable> AliasList { get; set; }

            /// <summary>
            /// A non-empty CustomName wins; if Path and Name are both empty the result is empty.
            /// Otherwise Path and Name are joined, or "---" follows Path when Name is empty, so
            /// Path "A." with no Name gives "A.---".
            /// </summary>
            public string FullName
            {
                get 
                {
                    if(!string.IsNullOrEmpty(CustomName)) return CustomName;

                    if (string.IsNullOrEmpty(Path) && string.IsNullOrEmpty(Name))
                        return string.Empty;
                    else if (!string.IsNullOrEmpty(Name))
                        return Path + Name;
                    else 
                        return Path + "---";
                }
            }

            public EcSlave Slave
            {
                get
                {
                    var slaveCfgVariables = Parent as EcSlaveCfgVariables;
                    if (slaveCfgVariables != null)
                    {
                        return slaveCfgVariables.Slave;
                    }

                    return null;
                }
            }

            public Variable(object parent)
            {
                Parent = parent;

                // The list is created here so Read can append aliases straight away.
                AliasList = new List<AliasVariable>();
            }
        }

        #region modeling ---------------------------------
        /// <summary>
        /// The add, delete, edit and move methods below queue a task under the slave's unique id
        /// and return true once it is queued. skipUpdateDependencies lets a caller queue several
        /// tasks and call UpdateDependencies once at the end. Here only the data type's name and
        /// bit size go into the task.
        /// </summary>
        public bool AddVariable(EcSlaveCfgPdo.Pdo pdo, string pdoName, EcEniSlaveCoe.OdDataType dataType, uint arrayCount, bool skipUpdateDependencies = false)
        {
            _slave.Device.TaskList.Add(EcTaskList.EType.EAddVariable, _slave.UniqueSlaveId,
                pdo, pdoName, dataType.Name, dataType.BitSize, arrayCount);

            if (!skipUpdateDependencies)
                _slave.Device.UpdateDependencies();

            return true;
        }
        public bool AddAlias(EcSlaveCfgPdo.Pdo pdo, EcSlaveCfgPdo.PdoEntry pdoEntry, uint offset, string name, EcEniSlaveCoe.OdDataType dataType, bool skipUpdateDependencies = false)
        {
            // Aliases are identified by value rather than by object: PDO index and direction,
            // entry index and subindex, plus offset. WriteAliasName and DeleteAlias use the same
            // key.
            _slave.Device.TaskList.Add(EcTaskList.EType.EAddAlias2, _slave.UniqueSlaveId,
                pdo.Index, pdoEntry.Index, pdoEntry.Subindex, pdo.IsOutput, offset, name, dataType.Name, dataType.BitSize);

            if (!skipUpdateDependencies)
                _slave.Device.UpdateDependencies();

            return true;
        }
        public bool DeleteVariable(EcSlaveCfgPdo.Pdo pdo, EcSlaveCfgPdo.PdoEntry pdoEntry, bool skipUpdateDependencies = false)
        {
            _slave.Device.TaskList.Add(EcTaskList.EType.EDeleteVariable, _slave.UniqueSlaveId,
                pdo, pdoEntry);

            if (!skipUpdateDependencies)
                _slave.Device.UpdateDependencies();

            return true;
        }
        public bool WriteAliasName(EcSlaveCfgPdo.Pdo pdo, EcSlaveCfgPdo.PdoEntry pdoEntry, uint offset, string newname, bool skipUpdateDependencies = false)
        {
            _slave.Device.TaskList.Add(EcTaskList.EType.EEditAlias2, _slave.UniqueSlaveId,
                pdo.Index, pdoEntry.Index, pdoEntry.Subindex, pdo.IsOutput, offset, newname);

            if (!skipUpdateDependencies)
                _slave.Device.UpdateDependencies();

            return true;
        }
        public bool DeleteAlias(EcSlaveCfgPdo.Pdo pdo, EcSlaveCfgPdo.PdoEntry pdoEntry, uint offset, bool skipUpdateDependencies = false)
        {
            _slave.Device.TaskList.Add(EcTaskList.EType.EDeleteAlias2, _slave.UniqueSlaveId,
                pdo.Index, pdoEntry.Index, pdoEntry.Subindex, pdo.IsOutput, offset);

            if (!skipUpdateDependencies)
                _slave.Device.UpdateDependencies();

            return true;
        }

        /// <summary>
        /// The ENI PDO is looked up by direction and index and the entry by index and subindex,
        /// then the ENI variable data decides; a missing PDO or entry gives false.
        /// </summary>
        public bool CanMoveVariable(EcSlaveCfgPdo.Pdo pdo, EcSlaveCfgPdo.PdoEntry pdoEntry, int step)
        {
            var eniPdo = _slave.EniSlave.PdosData.Pdos.FirstOrDefault(p => p.IsOutput == pdo.IsOutput && p.Index == pdo.Index);
            if (eniPdo == null)
                return false;
            var eniPdoEntry = eniPdo.PdoEntries.FirstOrDefault(e => e.Index == pdoEntry.Index && e.Subindex == pdoEntry.Subindex);
            if (eniPdoEntry == null)
                return false;

            return _slave.EniSlave.VariablesData.CanMoveVariable(eniPdo, eniPdoEntry, step);
        }
        /// <summary>
        /// This queues the move without checking it; CanMoveVariable is the separate check to call
        /// first.
        /// </summary>
        public bool MoveVariable(EcSlaveCfgPdo.Pdo pdo, EcSlaveCfgPdo.PdoEntry pdoEntry, int step, bool skipUpdateDependencies = false)
        {
            _slave.Device.TaskList.Add(EcTaskList.EType.EMoveVariable, _slave.UniqueSlaveId,
                pdo, pdoEntry, step);

            if (!skipUpdateDependencies)
                _slave.Device.UpdateDependencies();

            return true;
        }

        /// <summary>
        /// The offset comes from the ENI variable data, keyed by the PDO's index and direction.
        /// </summary>
        public uint CalculatePdoOffset(EcSlaveCfgPdo.Pdo pdo)
        {
            return _slave.EniSlave.VariablesData.CalculatePdoOffset(pdo.Index, pdo.IsOutput);
        }
        #endregion
    }
}
