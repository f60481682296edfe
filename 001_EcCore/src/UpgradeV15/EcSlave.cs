/*
 * Declares the enums, properties and nested port type of EcSlave. Almost every property reads
 * straight from EniSlave, so values change only after UpdateEniSlave or a dependency update
 * replaces it. The Name and Address setters do not write to the ENI slave. They queue a task and
 * run UpdateDependencies. Parent is not stored: it is derived from the slave connected on port A.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EcCore.UpgradeV15
{
    public partial class EcSlave
    {
        #region Enums

        /// <summary>
        /// Runtime features recorded through SetSupported; the unnumbered members continue from 3,
        /// so ECoeSdoInfoOnlineSupported is 4 and EDcOnline is 6.
        /// </summary>
        public enum EFeature
        {
            ECoeOnlineOd = 0,
            EAoeOnline = 1,
            EBootstrapOnline = 2,
            EFoeOnline = 3,
            ECoeSdoInfoOnlineSupported,
            ECoeSdoInfoOnlineNotSupported,
            EDcOnline,
        }

        /// <summary>
        /// Selects the source subtree in CopySlave; ECopySubTree and EUnknown both go through
        /// SlaveOpCopy.
        /// </summary>
        public enum EOperation
        {
            EUnknown = 0x00,
            ECut = 0x1,
            ECopySingle = 2,
            ECopyEbus = 3,
            ECopySubTree = 4
        }

        # endregion Enums

        #region Properties

        /// <summary>
        /// Only code in this class can replace it, through UpdateEniSlave, which also reruns Init.
        /// </summary>
        public EcEniEngine.EcEniSlave EniSlave { get; private set; }

        /// <summary>
        /// Set to null by Dispose.
        /// </summary>
        public EcDevice Device { get; set; }

        public EcCustomPropertyList CustomProperties { get; protected set; }

        public bool LinkedCopyLinkSlave
        {
            get
            {
                return this.EniSlave != null && this.EniSlave.LinkedCopyLinkSlave;
            }
        }

        public bool IsSubDevice
        {
            get
            {
                return this.EniSlave != null && this.EniSlave.IsSubDevice;
            }
        }

        /// <summary>
        /// The root slave is written as id 0 in parent fields of tasks, and Init does not read its
        /// configuration.
        /// </summary>
        public bool IsRootSlave { get; set; }

        public bool IsFirstSlave
        {
            get
            {
                return this.Device.FirstSlave == this;
            }
        }

        /// <summary>
        /// Private list of runtime features filled by SetSupported.
        /// </summary>
        private List<EFeature> Features { get; set; }

        public EcSlaveCfgDc DcData { get; private set; }

        public EcSlaveCfgMdp MdpData { get; private set; }

        public EcSlaveCfgCoe CoeData { get; private set; }

        public EcSlaveCfgEoe EoeData { get; private set; }

        public EcSlaveCfgSoe SoeData { get; private set; }

        public EcSlaveCfgAoe AoeData { get; private set; }

        public EcSlaveCfgSettings SettingsData { get; private set; }

        public EcSlaveCfgPdo PdosData { get; private set; }

        public EcSlaveCfgVariables VariablesData { get; private set; }

        public EcSlaveCfgXml XmlSlaveData { get; private set; }

        /// <summary>
        /// The slave connected to port A; null when there is no port A or nothing is connected
        /// there.
        /// </summary>
        public EcSlave Parent
        {
            get
            {
                SlavePort port = this.Ports.FirstOrDefault(p => p.Name == SlavePort.PortName.EPortA);
                if (port != null)
                    return port.ConnectedSlave;
                return null;
            }
        }

        public string DisplayName
        {
            get
            {
                // Invisible slaves show only their name; others add the address padded to four
                // digits, for example "Name (0005)".
                if (this.SettingsData.Settings.Invisible)
                    return String.Format("{0}", Name);

                return String.Format("{0} ({1:D4})", Name, Address);
            }
        }

        public string Name
        {
            get
            {
                return this.EniSlave.Name;
            }

            // Equal values queue nothing. A change appears in the getter only after the dependency
            // update has replaced the ENI data.
            set
            {
                if (this.EniSlave.Name != value)
                {
                    Device.TaskList.Add(EcTaskList.EType.EChangeSlaveName, new object[] { this.UniqueSlaveId, value });
                    Device.UpdateDependencies();
                }
            }
        }

        public string Description
        {
            get
            {
                return this.EniSlave.Description;
            }
        }

        public string Type
        {
            get
            {
                return this.EniSlave.Type;
            }
        }

        public uint UniqueSlaveId { get; set; }

        public uint Address
        {
            get
            {
                return this.EniSlave.Address;
            }

            set
            {
                // Equal values queue nothing.
                if (this.EniSlave.Address != value)
                {
                    uint startSlaveAddr = Device.Emi.MasterGrp["SlaveStartAddress"].GetAsUint32(EcEmiProperty.EObject.EValue);
                    uint maxSlaveCount = Device.Emi.MasterGrp["MaxSlaveCount"].GetAsUint32(EcEmiProperty.EObject.EValue);

                    // Addresses past the configured range are ignored silently. Example: start
                    // 1000 and max 200 reject 1200 and accept 1199; a max of 0 disables the check,
                    // and values below the start are not rejected.
                    if (maxSlaveCount > 0 && value >= startSlaveAddr + maxSlaveCount)
                        return;
                    Device.TaskList.Add(EcTaskList.EType.EChangeSlaveAddress, new object[] { this.UniqueSlaveId, value });
                    Device.UpdateDependencies();
                }
            }
        }

        // ESI 
        public uint VendorId
        {
            get
            {
                return this.EniSlave.VendorId;
            }
        }

        public string VendorName
        {
            get
            {
                return this.EniSlave.VendorName;
            }
        }

        public string EsiFileName
        {
            get
            {
                return this.EniSlave.EsiFileName;
            }
        }

        public uint ProductCode
        {
            get
            {
                return this.EniSlave.ProductCode;
            }
        }

        public uint RevisionNo
        {
            get
            {
                return this.EniSlave.RevisionNo;
            }
        }

        public ushort IdentificationValueRegister
        {
            get
            {
                return this.EniSlave.IdentificationValueRegister;
            }
        }

        public bool IsImportedSafetySlave
        {
            get
            {
                return EniSlave.IsImportedSafetySlave;
            }
        }

        public bool HasEbusOutputPorts
        {
            get
            {
                // True when any entry in Ports, input or output, has type EEbus.
                return Ports.Any(p => p.Type == SlavePort.PortType.EEbus);
            }
        }

        public IList<EcEniEngine.EcEniSlave.ParentLink> ParentLinks
        {
            get
            {
                return this.EniSlave.ParentLinks;
            }
        }

        public EcEniEngine.EcEniSlave.ParentLink SelectedParentLink
        {
            get
            {
                return this.EniSlave.SelectedParentLink;
            }
        }

        public bool IsDisabled
        {
            get
            {
                // Disabled means being a member of any entry in the device's DisabledSlaves.
                return Device.DisabledSlaves.Any(disabledSlave => disabledSlave.Members.Contains(this));
            }
        }

        #endregion Properties

        #region Members

        #region SlavePort

        /// <summary>
        /// Rebuilt by Init from the ENI slave's ports.
        /// </summary>
        public List<SlavePort> Ports { get; private set; }

        public class SlavePort
        {
            # region Enums

            /// <summary>
            /// The numeric values matter, since ports are converted to and from the ENI port enums
            /// by casting.
            /// </summary>
            public enum PortName
            {
                EPortUndef = -1,

                EPortA = 10,
                EPortB = 11,
                EPortC = 12,
                EPortD = 13,
                EPortBackplane = 187,
            }            

            public enum PortType
            {
                EUnused = 0,
                EEbus = 1,
                EEthernet = 2,
                EBackplane = 3,
                EHotConnect = 4,
            }

            # endregion Enums

            # region Properties

            public PortName Name { get; set; }

            public PortType Type { get; set; }

            public int Index { get; set; }

            public bool IsOutput { get; set; }

            /// <summary>
            /// Init leaves this unset.
            /// </summary>
            public EcSlave ConnectedSlave { get; set; }

            /// <summary>
            /// Maps by name rather than by cast; any value not listed becomes the ENI EPortUndef.
            /// </summary>
            public static EcEniEngine.EcEniSlave.SlavePort.PortName ToEniPort(PortName name)
            {
                if (name == PortName.EPortA)
                    return EcEniEngine.EcEniSlave.SlavePort.PortName.EPortA;
                else if (name == PortName.EPortB)
                    return EcEniEngine.EcEniSlave.SlavePort.PortName.EPortB;
                else if (name == PortName.EPortC)
                    return EcEniEngine.EcEniSlave.SlavePort.PortName.EPortC;
                else if (name == PortName.EPortD)
                    return EcEniEngine.EcEniSlave.SlavePort.PortName.EPortD;
                else if (name == PortName.EPortBackplane)
                    return EcEniEngine.EcEniSlave.SlavePort.PortName.EPortBackplane;

                return EcEniEngine.EcEniSlave.SlavePort.PortName.EPortUndef;
            }

            # endregion Properties

            /// <summary>
            /// Short labels used for text; ParsePortShortName turns them back, so the two must stay
            /// in step.
            /// </summary>
            public static string GetPortShortName(PortName name)
            {
                switch (name)
                {
                    case PortName.EPortA:
                        return "A";

                    case PortName.EPortB:
                        return "B";

                    case PortName.EPortC:
                        return "C";

                    case PortName.EPortD:
                        return "D";

                    case PortName.EPortBackplane:
                        return "MDP";

                    default:
                        return "Undef";
                }
            }

            /// <summary>
            /// Case-sensitive: "a" or any other unknown text gives EPortUndef.
            /// </summary>
            public static PortName ParsePortShortName(string name)
            {
                if (name.Equals("A"))
                    return PortName.EPortA;
                if (name.Equals("B"))
                    return PortName.EPortB;
                if (name.Equals("C"))
                    return PortName.EPortC;
                if (name.Equals("D"))
                    return PortName.EPortD;
                if (name.Equals("MDP"))
                    return PortName.EPortBackplane;
                                
                return PortName.EPortUndef;
            }
        }

        # endregion SlavePort

        # endregion Members
    }
}
