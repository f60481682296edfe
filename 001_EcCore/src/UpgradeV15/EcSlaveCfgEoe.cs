/*
 * Maps a slave's EoE settings and init commands from its ENI EoE data into local types, converting
 * IP-related values to strings. Read writes its results into the settings and command list held by
 * the slave's EoeData, not through this instance's properties. Write only queues an edit task for
 * the slave and calls UpdateDependencies.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using EcResources;

using EcEniEngine;
using Logger = EcResources.Logger;

namespace EcCore.UpgradeV15
{
    public class EcSlaveCfgEoe
    {
        public class InitCmd : EcSlaveCfgInitCmd
        {
            public bool Fixed { get; set; }
        }

        public class EoeSettings
        {
            public bool IpAddressAssigned { get; set; }
            public bool VirtualMacAddressAssigned { get; set; }
            public bool TimeStampSupported { get; set; }
            public bool VirtualSwitchPortEnabled { get; set; }
            public bool EoESetIpRequest { get; set; }
            public bool UserdefinedMacAddress { get; set; }
            public byte[] MacAddress { get; set; }
            public string IpAddress { get; set; }
            public string SubnetMask { get; set; }
            public string DefaultGateway { get; set; }
            public string DnsServerIpAddress { get; set; }
            public string DnsName { get; set; }
        }

        /// <summary>
        /// Starts as an empty settings object; Read does not reach it through this property but
        /// through the slave's EoeData.
        /// </summary>
        public EoeSettings Settings { get; private set; }
        public ReadOnlyCollection<InitCmd> InitCmds { get; set; }

        private readonly EcSlave _slave;

        private EcSlaveCfgEoe(EcSlave slave)
        {
            _slave = slave;
            List<EcSlaveCfgEoe.InitCmd> tmp = new List<InitCmd>();
            InitCmds = tmp.AsReadOnly();
            Settings = new EoeSettings();
        } /* EcSlaveEoe(EcSlave) */

        public static EcSlaveCfgEoe Create(EcSlave slave)
        {
            if (Logger.InternalError.AssertArgument(slave != null, "EcSlaveEoe: slave is null!")) { return null; }

            return new EcSlaveCfgEoe(slave);
        } /* EcSlaveEoe::Create(EcSlave) */

        public void Read()
        {
            // Taken before the ENI check but only written to when ENI data exists. The fields are
            // overwritten in place, so holders of this settings object see the new values.
            EoeSettings settings = _slave.EoeData.Settings;

            if (_slave.EniSlave == null) { return; }
            
            // The MAC array reference is taken over from the ENI settings, not copied.
            settings.MacAddress = _slave.EniSlave.EoeData.Settings.MacAddress;
            settings.UserdefinedMacAddress = _slave.EniSlave.EoeData.Settings.UserdefinedMacAddress;
            settings.TimeStampSupported = _slave.EniSlave.EoeData.Settings.TimeStampSupported;
            settings.VirtualSwitchPortEnabled = _slave.EniSlave.EoeData.Settings.VirtualSwitchPortEnabled;
            settings.DnsName = _slave.EniSlave.EoeData.Settings.DnsName;
            settings.IpAddressAssigned = _slave.EniSlave.EoeData.Settings.IpAddressAssigned;
            settings.EoESetIpRequest = _slave.EniSlave.EoeData.Settings.EoESetIpRequest;
            // Each address is turned into text with ToString, and a missing address becomes an
            // empty string.
            settings.IpAddress = _slave.EniSlave.EoeData.Settings.IpAddress != null ?
                _slave.EniSlave.EoeData.Settings.IpAddress.ToString() : "";
            settings.SubnetMask = _slave.EniSlave.EoeData.Settings.SubnetMask != null ?
                _slave.EniSlave.EoeData.Settings.SubnetMask.ToString() : "";
            settings.DefaultGateway = _slave.EniSlave.EoeData.Settings.DefaultGateway != null ?
                _slave.EniSlave.EoeData.Settings.DefaultGateway.ToString() : "";
            settings.DnsServerIpAddress = _slave.EniSlave.EoeData.Settings.DnsServerIpAddress != null ?
                _slave.EniSlave.EoeData.Settings.DnsServerIpAddress.ToString() : "";

            // When the MAC is not user-defined, the default generator is called with the slave's
            // address and the array just taken from the ENI settings. Nothing is assigned from the
            // call here.
            if (!settings.UserdefinedMacAddress)
            {
                EcEoEHelper.GenerateDefaultMacAddress(_slave.Address, settings.MacAddress);
            }

            List<EcSlaveCfgEoe.InitCmd> tmp = new List<InitCmd>();
            foreach (EcEniEngine.EcEniSlaveEoe.InitCmd ecInitCmd in _slave.EniSlave.EoeData.InitCmds)
            {
                EcSlaveCfgEoe.InitCmd entryInitCmd = new EcSlaveCfgEoe.InitCmd
                {
                    Fixed = ecInitCmd.Fixed,
                    Data = ecInitCmd.Data,
                    Comment = ecInitCmd.Comment,
                };
                // Transitions are cast by numeric value between the ENI and local enums.
                foreach (EcEniSlaveInitCmd.ETransition trans in ecInitCmd.Transition)
                {
                    entryInitCmd.Transition.Add((EcSlaveCfgInitCmd.ETransition)trans);
                }
                tmp.Add(entryInitCmd);
            }
            // The command list goes to the slave's EoeData and replaces the previous list there.
            _slave.EoeData.InitCmds = tmp.AsReadOnly();
        } /* EcSlaveEoe::Read() */

        public bool Write(EoeSettings eoe)
        {
            // Returns true once the task is queued; no settings are changed locally.
            _slave.Device.TaskList.Add(EcTaskList.EType.EEditEoe, new object[] { _slave.UniqueSlaveId, eoe });
            _slave.Device.UpdateDependencies();
            return true;
        } /* EcSlaveEoe::Write() */
    }
} /* namespace EcCore.UpgradeV15 */
