/*
 * Gives a slave's SoE configuration a config-side view: init commands and object dictionary
 * entries are copied lazily from the slave's ENI SoE data into local InitCmd and OdEntry objects
 * and cached. Changes to init commands do not touch that data directly. Add, Edit, Move and Remove
 * queue a task on the device's task list under the slave's unique id, then call
 * UpdateDependencies. Static helpers convert init commands between the config and ENI types and
 * find the ENI command with the same Idn and Chn, which MoveInitCmd uses to validate a move before
 * queueing it.
 */
using EcCore.UpgradeV15;
using EcEniEngine;
using EcResources;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System;
using Logger = EcResources.Logger;

namespace EcCore.UpgradeV15
{
    public class EcSlaveCfgSoe
    {
        readonly EcSlave                _slave;
        /// <summary>
        /// Both caches stay null until their property is first read; nothing in this class clears
        /// them, so a built list is reused for the rest of the instance's lifetime.
        /// </summary>
        List<EcSlaveCfgSoe.InitCmd>     _initCmds;
        List<EcSlaveCfgSoe.OdEntry>     _odEntries;

        public ReadOnlyCollection<EcSlaveCfgSoe.InitCmd> InitCmds
        {
            get
            {
                if (_initCmds == null)
                {
                    _initCmds = new List<EcSlaveCfgSoe.InitCmd>();

                    // Each ENI SoE init command is copied field by field; transitions are cast by
                    // numeric value to EcSlaveCfgInitCmd.ETransition, so the two enums must share
                    // values.
                    foreach (var cfgInitCmd in _slave.EniSlave.SoeData.InitCmds)
                    {
                        var initCmd = new EcSlaveCfgSoe.InitCmd
                            {
                            Data        = cfgInitCmd.Data,
                            Comment     = cfgInitCmd.Comment,
                            Idn         = cfgInitCmd.Idn,
                            Chn         = cfgInitCmd.Chn,
                            Fixed       = cfgInitCmd.Fixed,
                            };

                        foreach (var t in cfgInitCmd.Transition)
                        {
                            initCmd.Transition.Add((EcSlaveCfgInitCmd.ETransition)t);
                        }

                        _initCmds.Add(initCmd);
                    }
                }

                return _initCmds.AsReadOnly();
            }
        }

        public ReadOnlyCollection<EcSlaveCfgSoe.OdEntry> OdEntries
        {
            get
            {
                if (_odEntries == null)
                {
                    _odEntries = new List<EcSlaveCfgSoe.OdEntry>();

                    // Only the listed fields are copied at build time; the ENI entry itself is
                    // kept inside OdEntry for the value conversion methods.
                    foreach (var cfgOdObject in _slave.EniSlave.SoeData.OdEntries)
                    {
                        var odObject       = new EcSlaveCfgSoe.OdEntry(cfgOdObject);
                        odObject.Name      = cfgOdObject.Name;
                        odObject.Index     = cfgOdObject.Index;
                        // IndexToWrite is computed by the ENI entry rather than copied.
                        odObject.IndexToWrite = cfgOdObject.GenerateIndexToWrite();
                        odObject.ValueAsString = cfgOdObject.ValueAsString;
                        odObject.Value     = cfgOdObject.Value;
                        odObject.EnumValues = cfgOdObject.EnumValues;

                        _odEntries.Add(odObject);
                    }
                }

                return _odEntries.AsReadOnly();
            }
        }

        #region static methods ---------------------------
        private EcSlaveCfgSoe(EcSlave slave)
        {
            _slave = slave;
        }


        /// <summary>
        /// When AssertArgument flags a null slave, Create returns null instead of an instance.
        /// </summary>
        public static EcSlaveCfgSoe Create(EcSlave slave)
        {
            if (Logger.InternalError.AssertArgument(slave != null, "EcSlaveSoe: slave is null!"))
                return null;

            return new EcSlaveCfgSoe(slave);
        }
        #endregion

        public void Read()
        {
        }

        public static EcEniSlaveSoe.InitCmd FindEniInitCmd(EcEniSlave eniSlave, EcSlaveCfgSoe.InitCmd initCmd)
        {
            if (Logger.InternalError.AssertArgument(eniSlave != null, "EcEniSlaveSoe.FindEniInitCmd(): eniSlave is null!"))
                return null;

            if (Logger.InternalError.AssertArgument(initCmd != null, "EcEniSlaveSoe.FindEniInitCmd(): initCmd is null!"))
                return null;

            // Identity is the Idn and Chn pair only; Data, Comment and transitions are ignored,
            // and if several ENI commands share the pair the first one wins.
            return eniSlave.SoeData.InitCmds.FirstOrDefault(c => c.Idn == initCmd.Idn && c.Chn == initCmd.Chn);
        }


        /// <summary>
        /// Builds a new ENI command from a config one with transitions cast by numeric value; the
        /// overload below does the same copy in the other direction.
        /// </summary>
        public static EcEniSlaveSoe.InitCmd CreateEniInitCmd(EcSlaveCfgSoe.InitCmd initCmd)
        {
            if (Logger.InternalError.AssertArgument(initCmd != null, "EcEniSlaveSoe.CreateEniInitCmd(): initCmd is null!"))
                return null;

            var initCmdNew = new EcEniSlaveSoe.InitCmd
                {
                Chn     = initCmd.Chn,
                Idn     = initCmd.Idn,
                Data    = initCmd.Data,
                Comment = initCmd.Comment,
                Fixed   = initCmd.Fixed
                };

            foreach (var t in initCmd.Transition)
            {
                initCmdNew.Transition.Add((EcEniSlaveInitCmd.ETransition)t);
            }

            return initCmdNew;
        }
        public static EcSlaveCfgSoe.InitCmd CreateEniInitCmd(EcEniSlaveSoe.InitCmd initCmd)
        {
            if (Logger.InternalError.AssertArgument(initCmd != null, "EcEniSlaveSoe.CreateEniInitCmd(): initCmd is null!"))
                return null;

            var initCmdNew = new EcSlaveCfgSoe.InitCmd
                {
                Chn     = initCmd.Chn,
                Idn     = initCmd.Idn,
                Data    = initCmd.Data,
                Comment = initCmd.Comment,
                Fixed   = initCmd.Fixed
                };

            foreach (var t in initCmd.Transition)
            {
                initCmdNew.Transition.Add((EcSlaveCfgInitCmd.ETransition)t);
            }

            return initCmdNew;
        }

        public bool AddInitCmd(EcSlaveCfgSoe.InitCmd initCmd)
        {
            // The ENI data is not changed here; the queued task carries the slave id and the
            // command, UpdateDependencies runs right after, and true is returned once queued.
            _slave.Device.TaskList.Add(EcTaskList.EType.EAddSoeInitCmd, _slave.UniqueSlaveId, initCmd);
            _slave.Device.UpdateDependencies();

            return true;
        }

        public bool EditInitCmd(EcSlaveCfgSoe.InitCmd initCmd)
        {
            _slave.Device.TaskList.Add(EcTaskList.EType.EEditSoeInitCmd, _slave.UniqueSlaveId, initCmd);
            _slave.Device.UpdateDependencies();

            return true;
        }
        
        /// <summary>
        /// With tryOnly set, the method only answers whether the move is possible and queues
        /// nothing; step goes unchanged to CanMoveInitCmd and to the task.
        /// </summary>
        public bool MoveInitCmd(EcSlaveCfgSoe.InitCmd initCmd, int step, bool tryOnly = false)
        {
            // A command with no ENI counterpart, matched by Idn and Chn, cannot be moved and
            // yields false.
            var eniInitCmd = FindEniInitCmd(_slave.EniSlave, initCmd);
            if (eniInitCmd == null)
                return false;

            if (!_slave.EniSlave.SoeData.CanMoveInitCmd(eniInitCmd, step))
                return false;

            if (tryOnly)
                return true;

            _slave.Device.TaskList.Add(EcTaskList.EType.EMoveSoeInitCmd, _slave.UniqueSlaveId, initCmd, step);
            _slave.Device.UpdateDependencies();

            return true;
        }

        public bool RemoveInitCmd(EcSlaveCfgSoe.InitCmd initCmd)
        {
            _slave.Device.TaskList.Add(EcTaskList.EType.ERemoveSoeInitCmd, _slave.UniqueSlaveId, initCmd);
            _slave.Device.UpdateDependencies();

            return true;
        }

        public class InitCmd : EcSlaveCfgInitCmd
        {
            /// <summary>
            /// Splits Idn into bit fields: bit 15 picks S or P, bits 12 to 14 give the drive
            /// number, bits 0 to 11 give the parameter number, and Chn becomes a letter counted
            /// from 'A'. Example: Idn 0x8123 with Chn 0 gives opCode 8 (nonzero, so P), driveNo 0
            /// and idn 291, hence "P-0-0291 (A)"; Idn 0x1020 with Chn 2 gives "S-1-0032 (C)".
            /// </summary>
            public override string GenerateName()
            {
                var opCode = (Idn & 0x8000) >> 12;
                var driveNo = (Idn & 0x7000) >> 12;
                var idn = (Idn & 0x0fff);
                return $"{(opCode == 0 ? "S" : "P")}-{driveNo}-{idn:D4} ({(char)(65+Chn)})";
            }

            public uint         Idn    { get; set; }
            public uint         Chn    { get; set; }
            public bool         Fixed  { get; set; }
        }

        public class OdEntry
        {
            /// <summary>
            /// This is the ENI object dictionary entry the wrapper was built from; the four
            /// conversion methods delegate to it and do not use the copied properties.
            /// </summary>
            readonly EcEniSlaveSoe.SoeOdEntry _soeOdObject;
            #region Properties -----------------------------------
            public string         Name      { get; set; }
            public uint           Index     { get; set; }
            public string         IndexToWrite { get; set; }
            public object         Value     { get; set; }
            public string         ValueAsString     { get; set; }
            public System.Collections.IEnumerable EnumValues { get; set; }
            #endregion

            public OdEntry(EcEniSlaveSoe.SoeOdEntry soeOdObject)
            {
                _soeOdObject = soeOdObject;
            }

            public string ValueToByteArrayString(object newValue)
            {
                return _soeOdObject.ValueToByteArrayString(newValue);
            }

            public object ByteArrayStringToValue(string newValue)
            {
                return _soeOdObject.ByteArrayStringToValue(newValue);
            }

            public string ValueToString(object newValue)
            {
                return _soeOdObject.ValueToString(newValue);
            }

            public string ValueToFormattedString(object newValue)
            {
                return _soeOdObject.ValueToFormattedString(newValue);
            }
        }
    }
}
