/*
 * Presents a slave's CoE init commands and object dictionary, built lazily from the slave's ENI
 * CoE data on first access and then cached. Because Read does nothing, each instance fills its
 * cached lists once, and this class never refreshes them. Changes go through queued device tasks
 * carrying the slave's unique ID, each followed by UpdateDependencies, rather than through the
 * cached lists. Static helpers convert init commands in both directions between this model and the
 * ENI model. Another helper finds an ENI command by its index and subindex.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EcResources;

using EcEniEngine;
using Logger = EcResources.Logger;

namespace EcCore.UpgradeV15
{
    public class EcSlaveCfgCoe
    {
        public class InitCmd : EcSlaveCfgInitCmd
        {
            public bool Fixed { get; set; }
            public bool CompleteAccess { get; set; }
            public uint Ccs { get; set; }
            public uint Index { get; set; }
            public uint SubIndex { get; set; }

            /// <summary>
            /// Ccs defaults to 1 for new commands; it is overwritten when a command is copied from
            /// ENI data.
            /// </summary>
            public InitCmd() : base()
            {
                Ccs = 1;
            }

            /// <summary>
            /// Builds a display name from the index in at least four upper-case hex digits and the
            /// subindex in at least three decimal digits. For example, Index 0x1C12 and SubIndex 1
            /// give "0x1C12:001".
            /// </summary>
            public override string GenerateName()
            {
                return string.Format("0x{0:X4}:{1:D3}", Index, SubIndex);
            }
        }

        /// <summary>
        /// One object dictionary index with its subentries; SubEntries starts as an empty list so
        /// it can be appended to directly.
        /// </summary>
        public class OdEntry
        {
            public string Name { get; set; }
            public uint Index { get; set; }
            public List<OdSubEntry> SubEntries { get; set; }

            public OdEntry()
            {
                SubEntries = new List<OdSubEntry>();
            }
        }

        public class OdSubEntry
        {
            /// <summary>
            /// ENI sub-entry kept so that the value conversion methods below can delegate to it.
            /// </summary>
            private readonly EcEniEngine.EcEniSlaveCoe.CoeOdSubEntry _coeOdObject;

            /// <summary>
            /// Back reference to the owning entry, set when OdEntries builds the tree.
            /// </summary>
            public OdEntry Parent { get; set; }
            public string Name { get; set; }
            public uint SubIndex { get; set; }
            public Object Value { get; set; }
            public string Unit { get; set; }
            public string ValueAsString { get; set; }
            public EcEniEngine.EcEniCoeOdDataType Type { get; set; }
            public string TypeAsString { get; set; }
            public List<EcEniEngine.EcEniSlaveCoe.ECoeOdFlags> Flags { get; set; }
            public string FlagsAsString { get; set; }
            public System.Collections.IEnumerable EnumValues { get; set; }

            public OdSubEntry(EcEniEngine.EcEniSlaveCoe.CoeOdSubEntry coeOdObject)
            {
                _coeOdObject = coeOdObject;
            }

            /// <summary>
            /// Each conversion forwards to the ENI sub-entry passed to the constructor, so all
            /// formatting and parsing rules live there.
            /// </summary>
            public string ValueToByteArrayString(Object newValue)
            {
                return _coeOdObject.ValueToByteArrayString(newValue);
            }

            public Object ByteArrayStringToValue(string newValue)
            {
                return _coeOdObject.ByteArrayStringToValue(newValue);
            }

            public string ValueToString(Object newValue)
            {
                return _coeOdObject.ValueToString(newValue);
            }

            public string ValueToFormattedString(Object newValue)
            {
                return _coeOdObject.ValueToFormattedString(newValue);
            }
        }

        private readonly EcSlave _slave;
        /// <summary>
        /// Null until InitCmds is first read; after that the same list is reused.
        /// </summary>
        private List<InitCmd> _initCmds;
        /// <summary>
        /// Null until OdEntries is first read; built once and then reused.
        /// </summary>
        private List<OdEntry> _odEntries;

        public ReadOnlyCollection<InitCmd> InitCmds
        {
            get
            {
                // Built on the first access only, so _slave.EniSlave must already be set when this
                // getter first runs.
                if (_initCmds == null)
                {
                    _initCmds = new List<InitCmd>();
                    foreach (EcEniSlaveCoe.InitCmd ecInitCmd in _slave.EniSlave.CoeData.InitCmds)
                    {
                        InitCmd initCmd = new InitCmd
                        {
                            Fixed = ecInitCmd.Fixed,
                            CompleteAccess = ecInitCmd.CompleteAccess,
                            Ccs = ecInitCmd.Ccs,
                            Index = ecInitCmd.Index,
                            SubIndex = ecInitCmd.SubIndex,
                            Data = ecInitCmd.Data,
                            Comment = ecInitCmd.Comment,
                        };
                        foreach (EcEniSlaveCoe.InitCmd.ETransition trans in ecInitCmd.Transition)
                        {
                            initCmd.Transition.Add((EcSlaveCfgInitCmd.ETransition)trans);
                        }
                        _initCmds.Add(initCmd);
                    }
                }
                // Each call wraps the same cached list in a new read-only view.
                return _initCmds.AsReadOnly(); 
            }
        }

        public ReadOnlyCollection<OdEntry> OdEntries
        {
            get
            {
                if (_odEntries == null)
                {
                    _odEntries = new List<OdEntry>();
                    foreach (EcEniEngine.EcEniSlaveCoe.CoeOdEntry ecOd in _slave.EniSlave.CoeData.OdEntries)
                    {
                        OdEntry entryOd = new OdEntry
                        {
                            Name = ecOd.Name,
                            Index = ecOd.Index,
                        };
                        foreach (EcEniEngine.EcEniSlaveCoe.CoeOdSubEntry ecSub in ecOd.SubEntries)
                        {
                            // Values, flags and enum values are assigned straight from the ENI
                            // sub-entry. Reference-type members such as the Flags list are
                            // therefore shared with it rather than copied.
                            OdSubEntry entrySub = new OdSubEntry(ecSub)
                            {
                                Parent = entryOd,
                                Name = ecSub.Name,
                                SubIndex = ecSub.SubIndex,
                                Value = ecSub.Value,
                                Unit = ecSub.Unit,
                                EnumValues = ecSub.EnumValues,
                                ValueAsString = ecSub.ValueAsString,
                                Type = ecSub.Type,
                                TypeAsString = ecSub.TypeAsString,
                                Flags = ecSub.Flags,
                                FlagsAsString = ecSub.FlagsAsString,
                            };
                            entryOd.SubEntries.Add(entrySub);
                        }
                        _odEntries.Add(entryOd);
                    }
                }
                return _odEntries.AsReadOnly();
            }
        }

        /// <summary>
        /// The caches stay empty until first access, so creating an instance does no ENI work.
        /// </summary>
        private EcSlaveCfgCoe(EcSlave slave)
        {
            _slave = slave;
        } /* EcSlaveCoe(EcSlave) */

        public static EcSlaveCfgCoe Create(EcSlave slave)
        {
            if (Logger.InternalError.AssertArgument(slave != null, "EcSlaveCoe: slave is null!")) { return null; }

            return new EcSlaveCfgCoe(slave);
        } /* EcSlaveCoe::Create(EcSlave) */

        /// <summary>
        /// Does nothing; the cached lists are filled by the property getters instead.
        /// </summary>
        public void Read()
        {
        } /* EcSlaveCoe::Read() */

        public static EcEniEngine.EcEniSlaveCoe.InitCmd FindEniInitCmd(EcEniEngine.EcEniSlave eniSlave, EcSlaveCfgCoe.InitCmd initCmd)
        {
            if (Logger.InternalError.AssertArgument(eniSlave != null, "EcEniSlaveCoe.FindEniInitCmd(): eniSlave is null!")) { return null; }
            if (Logger.InternalError.AssertArgument(initCmd != null, "EcEniSlaveCoe.FindEniInitCmd(): initCmd is null!")) { return null; }

            // The first command with the same index and subindex wins. Transitions and data are
            // not compared, so two commands for 0x8000:01 in different transitions both map to the
            // first one.
            return eniSlave.CoeData.InitCmds.FirstOrDefault(
                c => ((c.Index == initCmd.Index) && (c.SubIndex == initCmd.SubIndex))
                );
        } /* EcSlaveCoe::FindEniInitCmd(EcEniSlave,InitCmd) */

        /// <summary>
        /// Converts a local command to a new ENI command, copying every field and casting each
        /// transition by its numeric value.
        /// </summary>
        public static EcEniEngine.EcEniSlaveCoe.InitCmd CreateEniInitCmd(InitCmd initCmd)
        {
            if (Logger.InternalError.AssertArgument(initCmd != null, "EcEniSlaveCoe.CreateEniInitCmd(): initCmd is null!")) { return null; }
            EcEniEngine.EcEniSlaveCoe.InitCmd eniInitCmd = new EcEniEngine.EcEniSlaveCoe.InitCmd
            {
                Fixed = initCmd.Fixed,
                CompleteAccess = initCmd.CompleteAccess,
                Ccs = initCmd.Ccs,
                Index = initCmd.Index,
                SubIndex = initCmd.SubIndex,
                Data = initCmd.Data,
                Comment = initCmd.Comment,
            };
            foreach (EcSlaveCfgInitCmd.ETransition trans in initCmd.Transition)
            {
                eniInitCmd.Transition.Add((EcEniSlaveInitCmd.ETransition)trans);
            }
            return eniInitCmd;
        } /* EcSlaveCoe::CreateEniInitCmd(InitCmd) */

        /// <summary>
        /// Despite the name, converts the other way, from an ENI command to a new local command.
        /// </summary>
        public static InitCmd CreateEniInitCmd(EcEniEngine.EcEniSlaveCoe.InitCmd initCmd)
        {
            if (Logger.InternalError.AssertArgument((initCmd != null), "EcEniSlaveCoe.CreateEniInitCmd(): initCmd is null!")) { return null; }
            InitCmd coreInitCmd = new InitCmd
            {
                Fixed = initCmd.Fixed,
                CompleteAccess = initCmd.CompleteAccess,
                Ccs = initCmd.Ccs,
                Index = initCmd.Index,
                SubIndex = initCmd.SubIndex,
                Data = initCmd.Data,
                Comment = initCmd.Comment,
            };
            foreach (EcEniSlaveCoe.InitCmd.ETransition trans in initCmd.Transition)
            {
                coreInitCmd.Transition.Add((EcSlaveCfgInitCmd.ETransition)trans);
            }
            return coreInitCmd;
        } /* EcSlaveCoe::CreateEniInitCmd(EcEniEngine.EcEniSlaveCoe.InitCmd) */

        public bool AddInitCmd(InitCmd initCmd)
        {
            // Always returns true. The cached InitCmds list is not changed here, so this
            // instance's cached InitCmds list does not show the added command.
            _slave.Device.TaskList.Add(EcTaskList.EType.EAddCoeInitCmd, new object[] { _slave.UniqueSlaveId, initCmd });
            _slave.Device.UpdateDependencies();
            return true;
        } /* EcSlaveCoe::AddInitCmd(InitCmd) */

        public bool EditInitCmd(InitCmd initCmd)
        {
            _slave.Device.TaskList.Add(EcTaskList.EType.EEditCoeInitCmd, new object[] { _slave.UniqueSlaveId, initCmd });
            _slave.Device.UpdateDependencies();
            return true;
        } /* EcSlaveCoe::EditInitCmd(InitCmd) */

        /// <summary>
        /// With tryOnly set, only tests whether the ENI data allows the move by step, and nothing
        /// is queued. A null command yields false through the assertion in FindEniInitCmd.
        /// </summary>
        public bool MoveInitCmd(InitCmd initCmd, int step, bool tryOnly = false)
        {
            EcEniEngine.EcEniSlaveCoe.InitCmd eniInitCmd = FindEniInitCmd(_slave.EniSlave, initCmd);
            if (eniInitCmd == null) { return false; }

            if (!_slave.EniSlave.CoeData.CanMoveInitCmd(eniInitCmd, step)) { return false; }
            if (tryOnly) { return true; }

            _slave.Device.TaskList.Add(EcTaskList.EType.EMoveCoeInitCmd, new object[] { _slave.UniqueSlaveId, initCmd, step });
            _slave.Device.UpdateDependencies();
            return true;
        } /* EcSlaveCoe::MoveInitCmd(InitCmd,int) */

        public bool RemoveInitCmd(InitCmd initCmd)
        {
            // Returns true whether or not the command exists in the ENI data.
            _slave.Device.TaskList.Add(EcTaskList.EType.ERemoveCoeInitCmd, new object[] { _slave.UniqueSlaveId, initCmd });
            _slave.Device.UpdateDependencies();
            return true;
        } /* EcSlaveCoe::RemoveInitCmd(InitCmd) */

        public bool IsGeneratedOnlyInitCmd(InitCmd initCmd)
        {
            // Returns false when no ENI command has the same index and subindex, otherwise defers
            // to the ENI CoE data.
            EcEniEngine.EcEniSlaveCoe.InitCmd eniInitCmd = FindEniInitCmd(_slave.EniSlave, initCmd);
            if (eniInitCmd == null) { return false; }

            return _slave.EniSlave.CoeData.IsGeneratedOnlyInitCmd(eniInitCmd);
        } /* EcSlaveCoe::IsGeneratedOnlyInitCmd(InitCmd) */

    }
} /* namespace EcCore.UpgradeV15 */
