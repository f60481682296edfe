/*
 * Holds a slave's AoE configuration as local copies of the init commands and NetId settings found
 * in the slave's ENI data. Read fills these copies. Write and the init command methods leave the
 * copies untouched: they queue a task on the device's task list, tagged with the slave's unique
 * ID, then call UpdateDependencies. The lookup helper finds the ENI counterpart of a local
 * command, so that the move and generated-only checks can be answered by the ENI AoE data itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using EcMasterDotNet;
using EcResources;

using EcEniEngine;
using Logger = EcResources.Logger;
namespace EcCore.UpgradeV15
{
    public class EcSlaveCfgAoe
    {
        /// <summary>
        /// Init command with a Fixed flag; Fixed together with Comment is what FindEniInitCmd uses
        /// to locate the matching ENI command.
        /// </summary>
        public class InitCmd : EcSlaveCfgInitCmd
        {
            public bool Fixed { get; set; }
        }

        public class AoeSettings
        {
            public byte[] NetId { get; set; }
            public bool UserdefinedNetId { get; set; }
        }

        public AoeSettings Settings { get; private set; }
        public ReadOnlyCollection<InitCmd> InitCmds { get; set; }

        private readonly EcSlave _slave;

        /// <summary>
        /// Starts with an empty command list and an empty settings object, so both properties are
        /// non-null before Read runs.
        /// </summary>
        private EcSlaveCfgAoe(EcSlave slave)
        {
            _slave = slave;
            List<EcSlaveCfgAoe.InitCmd> tmp = new List<InitCmd>();
            InitCmds = tmp.AsReadOnly();
            Settings = new AoeSettings();
        } /* EcSlaveAoe(EcSlave) */

        /// <summary>
        /// The only way to build an instance, since the constructor is private; returns null when
        /// the slave argument fails the assertion.
        /// </summary>
        public static EcSlaveCfgAoe Create(EcSlave slave)
        {
            if (Logger.InternalError.AssertArgument(slave != null, "EcSlaveAoe: slave is null!")) { return null; }

            return new EcSlaveCfgAoe(slave);
        } /* EcSlaveAoe::Create(EcSlave) */

        public void Read()
        {
            // Without ENI data, the previous commands and settings are kept unchanged.
            if (_slave.EniSlave == null) { return; }

            List<EcSlaveCfgAoe.InitCmd> tmp = new List<InitCmd>();
            foreach (EcEniSlaveAoe.InitCmd ecInitCmd in _slave.EniSlave.AoeData.InitCmds)
            {
                EcSlaveCfgAoe.InitCmd entryInitCmd = new EcSlaveCfgAoe.InitCmd
                {
                    Data = ecInitCmd.Data,
                    Comment = ecInitCmd.Comment,
                    Fixed = ecInitCmd.Fixed,
                };
                // Transitions are cast between the two enum types by numeric value, so both enums
                // must keep matching underlying values.
                foreach (EcEniSlaveInitCmd.ETransition trans in ecInitCmd.Transition)
                {
                    entryInitCmd.Transition.Add((EcSlaveCfgInitCmd.ETransition)trans);
                }
                tmp.Add(entryInitCmd);
            }
            // The list is replaced as a whole, so a collection obtained before Read keeps showing
            // the old commands.
            InitCmds = tmp.AsReadOnly();

            // The NetId array reference is taken over, not copied, so changing its bytes also
            // changes the array held by the ENI settings.
            Settings.NetId = _slave.EniSlave.AoeData.Settings.NetId;
            Settings.UserdefinedNetId = _slave.EniSlave.AoeData.Settings.UserdefinedNetId;
        } /* EcSlaveAoe::Read() */

        public bool Write(AoeSettings settings)
        {
            // Write itself does not change Settings; it always returns true after queueing the
            // task.
            _slave.Device.TaskList.Add(EcTaskList.EType.EEditAoe, new object[] { _slave.UniqueSlaveId, settings });
            _slave.Device.UpdateDependencies();
            return true;
        } /* EcSlaveAoe::Write() */

        public static EcEniEngine.EcEniSlaveAoe.InitCmd CreateEniInitCmd(InitCmd initCmd)
        {
            if (Logger.InternalError.AssertArgument(initCmd != null, "EcEniSlaveAoe.CreateEniInitCmd(): initCmd is null!")) { return null; }
            EcEniEngine.EcEniSlaveAoe.InitCmd eniInitCmd = new EcEniSlaveAoe.InitCmd
            {
                Data = initCmd.Data,
                Comment = initCmd.Comment,
                Fixed = initCmd.Fixed,
            };
            foreach (EcSlaveCfgInitCmd.ETransition trans in initCmd.Transition)
            {
                eniInitCmd.Transition.Add((EcEniSlaveInitCmd.ETransition)trans);
            }
            return eniInitCmd;
        } /* EcSlaveAoe::CreateEniInitCmd(InitCmd) */

        public bool AddInitCmd(InitCmd initCmd)
        {
            _slave.Device.TaskList.Add(EcTaskList.EType.EAddAoeInitCmd, new object[] { _slave.UniqueSlaveId, initCmd });
            _slave.Device.UpdateDependencies();
            return true;
        } /* EcSlaveAoe::AddInitCmd(InitCmd) */

        public bool EditInitCmd(InitCmd initCmd)
        {
            _slave.Device.TaskList.Add(EcTaskList.EType.EEditAoeInitCmd, new object[] { _slave.UniqueSlaveId, initCmd });
            _slave.Device.UpdateDependencies();
            return true;
        } /* EcSlaveAoe::EditInitCmd(InitCmd) */

        public static EcEniEngine.EcEniSlaveAoe.InitCmd FindEniInitCmd(EcEniEngine.EcEniSlave eniSlave, EcSlaveCfgAoe.InitCmd initCmd)
        {
            if (Logger.InternalError.AssertArgument(eniSlave != null, "EcEniSlaveAoe.FindEniInitCmd(): eniSlave is null!")) { return null; }
            if (Logger.InternalError.AssertArgument(initCmd != null, "EcEniSlaveAoe.FindEniInitCmd(): initCmd is null!")) { return null; }

            // Returns the first match by Comment and Fixed; Data and transitions are ignored, so
            // two commands sharing both values resolve to the same ENI command.
            return eniSlave.AoeData.InitCmds.FirstOrDefault(
                c => c.Comment.Equals(initCmd.Comment) && c.Fixed == initCmd.Fixed
                );
        } /* EcSlaveAoe::FindEniInitCmd(EcEniSlave,InitCmd) */

        /// <summary>
        /// With tryOnly set, only reports whether the ENI data allows moving the command by step,
        /// without queueing anything.
        /// </summary>
        public bool MoveInitCmd(InitCmd initCmd, int step, bool tryOnly = false)
        {
            if (Logger.InternalError.AssertArgument(initCmd != null, "EcEniSlaveAoe.MoveInitCmd(): initCmd is null!")) { return false; }
            EcEniEngine.EcEniSlaveAoe.InitCmd eniInitCmd = FindEniInitCmd(_slave.EniSlave, initCmd);
            // Returns false when no ENI command matches, just as when the ENI data refuses the
            // move.
            if (eniInitCmd == null) { return false; }

            if (!_slave.EniSlave.AoeData.CanMoveInitCmd(eniInitCmd, step)) { return false; }
            if (tryOnly) { return true; }

            _slave.Device.TaskList.Add(EcTaskList.EType.EMoveAoeInitCmd, new object[] { _slave.UniqueSlaveId, initCmd, step });
            _slave.Device.UpdateDependencies();
            return true;
        } /* EcSlaveAoe::MoveInitCmd(InitCmd,int) */

        public bool RemoveInitCmd(InitCmd initCmd)
        {
            _slave.Device.TaskList.Add(EcTaskList.EType.ERemoveAoeInitCmd, new object[] { _slave.UniqueSlaveId, initCmd });
            _slave.Device.UpdateDependencies();
            return true;
        } /* EcSlaveAoe::RemoveInitCmd(InitCmd) */

        public bool IsGeneratedOnlyInitCmd(InitCmd initCmd)
        {
            EcEniEngine.EcEniSlaveAoe.InitCmd eniInitCmd = FindEniInitCmd(_slave.EniSlave, initCmd);
            if (eniInitCmd == null) { return false; }

            return _slave.EniSlave.AoeData.IsGeneratedOnlyInitCmd(eniInitCmd);
        } /* EcSlaveAoe::IsGeneratedOnlyInitCmd(InitCmd) */

    }
} /* namespace EcCore.UpgradeV15 */
