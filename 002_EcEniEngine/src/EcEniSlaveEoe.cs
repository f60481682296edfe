using EcResources;
using Logger = EcResources.Logger;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;

namespace EcEniEngine
{
    public class EcEniSlaveEoe
    {
        /// <summary>
        /// This class is used to collect and display
        /// the EcInfoEoEInitCommand instances for simulation
        /// </summary>
        public class ItemListInitCmd : EcListHelper.IItemList
        {
            #region private members
            private readonly ReadOnlyCollection<InitCmd> _list;
            #endregion

            /// <summary>
            /// The communication generic instance container list will be initialized
            /// </summary>
            /// <param name="list">Initializing data</param>
            /// <exception cref="ArgumentNullException">Bad parameter</exception>
            public ItemListInitCmd(ReadOnlyCollection<InitCmd> list)
            {
                // The list is rejected only when the assertion reports a failure; otherwise it is
                // kept as given, without a copy.
                if (Logger.InternalError.AssertListArgument(list, "EcEniSlaveEoe.ItemListInitCmd: list is null!"))
                    throw new ArgumentNullException("list");
                _list = list;
            }

            /// <summary>
            /// Returns the communication generic instance at specified index
            /// </summary>
            /// <param name="idx">Index of the interest</param>
            /// <returns>The interest item</returns>
            public EcListHelper.IItem Get(int idx)
            {
                return _list[idx];
            }

            /// <summary>
            /// Returns the communication generic list size
            /// </summary>
            /// <returns>The list size</returns>
            public int Size()
            {
                return _list.Count;
            }
        }

        public class InitCmd : EcEniSlaveInitCmd
        {
            #region public fields
            public Boolean Fixed { get; set; }
            #endregion

            #region EcEniSlaveInitCmd IItem implementation

            /// <summary>
            /// A non-empty comment replaces the transition and data text in the list display.
            /// </summary>
            public override string ToListItem()
            {
                if(!String.IsNullOrEmpty(Comment))
                    return Comment;
                return base.ToListItem();
            }
            
            /// <summary>
            /// Fixed is added to the base hash text, so two commands that differ only in Fixed give
            /// different hash items.
            /// </summary>
            public override int ToHashItem()
            {
                return (""+
                        base.ToHashItem() +
                        Fixed).GetHashCode();
            }

            #endregion
        }

        #region public enumerations
        /// <summary>
        /// This enumeration defines internally used EoE frame types.
        /// </summary>
        public enum EEoeFrameType
        {
            /// <summary>
            /// EUnknown lies outside the range of the other values, which start at zero.
            /// </summary>
            EUnknown                   = -1,
            EFragmentRequest           = 0x00,
            ETimestampResponse         = 0x01,
            EIpParameterRequest        = 0x02,
            ESetMacAddressFilterRequest = 0x04,
        };
        #endregion

        #region private members
        private readonly EcEniSlave _slave;
        #endregion

        #region public fields
        public EoeSettings Settings { get; private set; }

        public ReadOnlyCollection<InitCmd> InitCmds { get; set; }

        #endregion

        #region public classes

        /// <summary>
        /// This class defines Settings related methods and presents the current defines of an EoE slave
        /// </summary>
        public class EoeSettings
        {
            #region public fields
            /// <summary>
            /// IP address assigned to this EoE slave.
            /// </summary>
            public Boolean IpAddressAssigned { get; set; }

            /// <summary>
            /// Informs if the MAC address is implicitely assigned or not.
            /// </summary>
            public Boolean VirtualMacAddressAssigned { get; set; }

            /// <summary>
            /// Informs if the EoE slave supports Time-Stamp of the frames.
            /// If set, the master has to send a timestamp request to the slave.
            /// </summary>
            public Boolean TimeStampSupported { get; set; }

            /// <summary>
            /// Informs if the slave does have an integrated switch port.
            /// </summary>
            public Boolean VirtualSwitchPortEnabled { get; set; }

            /// <summary>
            /// Indicates, whether the slave needs an IP parameter setting request or not.
            /// </summary>
            public Boolean EoESetIpRequest { get; set; }

            /// <summary>
            /// Indicates, whether the slave has an userdefined MAC address or a default generated one.
            /// </summary>
            public Boolean UserdefinedMacAddress { get; set; }

            /// <summary>
            /// Holds the MAC address of the EoE slave.
            /// </summary>
            public Byte[] MacAddress { get; set; }

            /// <summary>
            /// Holds the IP address of the EoE slave int 4 bytes of a IPv4 address.
            /// </summary>
            public IPAddress IpAddress { get; set; }

            /// <summary>
            /// The subnet mask for the VPN on master and the linked slaves.
            /// </summary>
            public IPAddress SubnetMask { get; set; }

            /// <summary>
            /// The default gateway for the VPN on master and the linked slaves.
            /// </summary>
            public IPAddress DefaultGateway { get; set; }

            /// <summary>
            /// The DNS server`s IP address for the VPN on master and the linked slaves.
            /// </summary>
            public IPAddress DnsServerIpAddress { get; set; }

            /// <summary>
            /// String identifier for this EoE port.
            /// </summary>
            public String DnsName { get; set; }
            #endregion
        }
        #endregion


        #region constructors
        /// <summary>
        /// Starts with an empty read-only command list and default settings, so InitCmds and
        /// Settings are never null after construction.
        /// </summary>
        private EcEniSlaveEoe(EcEniSlave slave)
        {
            _slave = slave;
            var cmds = new List<InitCmd>();
            InitCmds = cmds.AsReadOnly();
            Settings = new EoeSettings();
        }

        /// <summary>
        /// This method creates an instance of EcEniSlaveEoe
        /// </summary>
        /// <param name="slave">Parent slave instance</param>
        /// <returns>EoE container</returns>
        public static EcEniSlaveEoe Create(EcEniSlave slave)
        {
            // Returns null instead of throwing when no slave is given, so callers must check the
            // result.
            if (Logger.InternalError.AssertArgument(slave != null, "EcSlaveEoe: slave is null!"))
                return null;

            var eoe = new EcEniSlaveEoe(slave);

            // Without mailbox or EoE information the container is still returned, but the EoE
            // feature is not added to the slave.
            if (slave.SlaveConfig.Information.Mailbox == null)
                return eoe;

            if (slave.SlaveConfig.Information.Mailbox.EoE == null)
                return eoe;

            slave.Features.Add(EcEniSlave.EFeature.EEoe);

            return eoe;
        }
        #endregion

        #region public methods
        /// <summary>
        /// Reads application layer protocol specific data from the configuration file
        /// </summary>
        public void Read()
        {
            // Read fills the Settings of the slave's EoeData rather than this instance, and it
            // needs Mailbox and Mailbox.EoE to be present, which Create does not require.
            var tmpEoeSettings = _slave.EoeData.Settings;

            tmpEoeSettings.MacAddress = _slave.SlaveConfig.Information.Mailbox.EoE.MacAddress;
            tmpEoeSettings.UserdefinedMacAddress = _slave.SlaveConfig.Information.Mailbox.EoE.UserdefinedMacAddress;
            tmpEoeSettings.TimeStampSupported = _slave.SlaveConfig.Information.Mailbox.EoE.TimeStampSupported;
            tmpEoeSettings.VirtualSwitchPortEnabled = _slave.SlaveConfig.Information.Mailbox.EoE.VirtualSwitchPortEnabled;
            tmpEoeSettings.DnsName = _slave.SlaveConfig.Information.Mailbox.EoE.DnsName;
            tmpEoeSettings.IpAddressAssigned = _slave.SlaveConfig.Information.Mailbox.EoE.IpAddressAssigned;
            tmpEoeSettings.EoESetIpRequest = _slave.SlaveConfig.Information.Mailbox.EoE.EoESetIpRequest;
            tmpEoeSettings.IpAddress = _slave.SlaveConfig.Information.Mailbox.EoE.IpAddress;
            tmpEoeSettings.SubnetMask = _slave.SlaveConfig.Information.Mailbox.EoE.SubnetMask;
            tmpEoeSettings.DefaultGateway = _slave.SlaveConfig.Information.Mailbox.EoE.DefaultGateway;
            tmpEoeSettings.DnsServerIpAddress = _slave.SlaveConfig.Information.Mailbox.EoE.DnsServerIpAddress;

            // A default MAC is derived from the physical address only when the user has not set
            // one, and it is written into the same array that Settings.MacAddress now refers to.
            if (!tmpEoeSettings.UserdefinedMacAddress)
            {
                EcEoEHelper.GenerateDefaultMacAddress(_slave.SlaveConfig.Settings.PhysAddr, tmpEoeSettings.MacAddress);
            }

            // When the dependency holds no init command list, InitCmds keeps its previous value,
            // which is the empty list set by the constructor unless Read ran before.
            if (_slave.SlaveConfig.Dependency.Mailbox.EoE.EoEInitCommands != null)
            {
                var initCmds = new List<InitCmd>();
                foreach (var initCmd in _slave.SlaveConfig.Dependency.Mailbox.EoE.EoEInitCommands)
                {
                    // Entries without Information are skipped, so the resulting list can be
                    // shorter than the configured one.
                    if (initCmd.Information == null)
                        continue;
                    var src = initCmd.Information;
                    var dest = new InitCmd
                    {
                        Fixed = src.Fixed,
                        Data = src.Data,
                        Comment = src.Comment,
                    };
                    foreach (var trans in src.Transition)
                    {
                        // The transition values are cast directly, so both enumerations must keep
                        // matching numeric values.
                        dest.Transition.Add((EcEniSlaveInitCmd.ETransition)trans);
                    }
                    initCmds.Add(dest);
                }
                _slave.EoeData.InitCmds = initCmds.AsReadOnly();
            }
        }

        /// <summary>
        /// This method writes the given eoe structure to the configuration
        /// </summary>
        /// <param name="eoe">Eoe settings</param>
        /// <returns>True -> OK / False -> failed</returns>
        public Boolean Write(EoeSettings eoe)
        {
            // Returns false without touching the configuration when the slave has no mailbox
            // information; Mailbox.EoE itself is not checked here.
            if (_slave.SlaveConfig.Information.Mailbox == null)
            {
                return false;
            }

            for (int i = 0; i < eoe.MacAddress.Length; i++)
            {
                _slave.SlaveConfig.Information.Mailbox.EoE.MacAddress[i] = eoe.MacAddress[i];
            }
            _slave.SlaveConfig.Information.Mailbox.EoE.UserdefinedMacAddress = eoe.UserdefinedMacAddress;
            _slave.SlaveConfig.Information.Mailbox.EoE.TimeStampSupported = eoe.TimeStampSupported;
            _slave.SlaveConfig.Information.Mailbox.EoE.VirtualSwitchPortEnabled = eoe.VirtualSwitchPortEnabled;
            _slave.SlaveConfig.Information.Mailbox.EoE.DnsName = eoe.DnsName;
            _slave.SlaveConfig.Information.Mailbox.EoE.IpAddressAssigned = eoe.IpAddressAssigned;
            _slave.SlaveConfig.Information.Mailbox.EoE.EoESetIpRequest = eoe.EoESetIpRequest;
            _slave.SlaveConfig.Information.Mailbox.EoE.IpAddress = eoe.IpAddress;
            _slave.SlaveConfig.Information.Mailbox.EoE.SubnetMask = eoe.SubnetMask;
            _slave.SlaveConfig.Information.Mailbox.EoE.DefaultGateway = eoe.DefaultGateway;
            _slave.SlaveConfig.Information.Mailbox.EoE.DnsServerIpAddress = eoe.DnsServerIpAddress;

            // Dependencies are refreshed only after every field has been written, so they see the
            // complete new EoE settings.
            _slave.Device.UpdateDependencies();

            return true;
        }
        #endregion
    }
}
