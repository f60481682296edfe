/*
 * Abstract base for EtherCAT bus configurations. It holds the persisted settings: master instance,
 * slave elements, address manager, cycle time and diagnostic address. Init resets the slave
 * elements and registers the SDB manager with the master element. The derived Init must then set
 * EthercatModelInstance and AdressManager, because cycle time, ENI and ECC generation, Compile and
 * the topology helpers all use them without a null check. Compile clears the SDB manager,
 * recalculates addresses, validates the configuration and builds one binary stream per system data
 * block. The private helpers walk the slave topology through output and E-Bus ports and map
 * EcSlave objects to tree view models or bus components.
 */
namespace Pelnolia.Fieldbus.VPEtherCAT.Model.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using Pelnolia.Fieldbus.VPEtherCAT.Model.AddressManager;
    using Pelnolia.Fieldbus.VPEtherCAT.Model.Masters;
    using Pelnolia.Fieldbus.VPEtherCAT.Model.Slaves;
    using Pelnolia.S7System.S7Configuration;
    using Pelnolia.VPSystem.VPManagement;
    using Pelnolia.VPSystem.VPManagement.Attributes;
    using Pelnolia.VPSystem.VPManagement.Logging;
    using Pelnolia.VPSystem.VPObjects;
    using Pelnolia.VPSystem.VPObjects.Bus;
    using Pelnolia.VPSystem.VPObjects.VPComponents;
    using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
    using Pelnolia.VPSystem.VPObjects.VPConnections;
    using Pelnolia.VPSystem.VPTypes;
    using Pelnolia.VPSystem.VPTypes.BaseTypes;
    using EcCore;
    using EcResources.Language;
    using Pelnolia.VPSystem.VPObjects.VPModuls;
    using EcResources.Logger;
    using EcEniEngine;
    using Pelnolia.Fieldbus.Base.Subnet;
    using EcViewModel.TreeVM;

    public abstract class VPEthercatConfigurationBase : VPObject, IVPConnectionConfiguration, IVPEthercatConfiguration
    {
        #region private members 

        [Persistent(0x0F)]
        private string _defaultIpAddress = "192.168.0.1";

        /// <summary>
        /// The cycle time is in microseconds: 1000 µs is 1 ms.
        /// </summary>
        [Persistent(0x10)]
        private uint _cycleTimeOfIoData = 1000; // default is 1ms

        /// <summary>
        /// Written by the derived notification handler with the code of the last notification it
        /// handled.
        /// </summary>
        protected NotificationCode ft;

        private static bool _isWaitCursorActive = false;
        #endregion

        #region Member

        [Persistent(0x02)]
        public int MasterInstance { get; set; }

        /// <summary>
        /// Persisted; Init replaces it with a new empty collection.
        /// </summary>
        [Persistent(0x06)]
        public Collection<VPEthercatSlaveElement> EthercatSlaves { get; set; }

        public abstract IVPEthercatMasterElement EthercatMasterElement { get; }

        public abstract string MasterEmiName { get; }

        public EVPFieldbusType FieldbusType => EVPFieldbusType.EThercat;

        /// <summary>
        /// Persisted; the derived Init assigns a new address manager, which Compile uses to
        /// recalculate addresses.
        /// </summary>
        [Persistent(0x0C)]
        public IVPEtherCatAddressManager AdressManager { get; set; }

        [Persistent(0x0E)]
        public bool Is7004Enabled { get; set; }

        [Persistent(0x11)]
        public int DiagnosticAddress { get; set; }

        [IsConfiguration]
        public bool SupportDiagnosticAddress => true;

        [IsConfiguration]
        public bool IsFieldbusDiagnosticsSupported => false;

        [IsConfiguration]
        public uint CycleTimeOfIoData
        {
            // Syncs from the device settings when a device exists. For example, if the device
            // reports 2000 while the field holds 1000, the getter returns 2000 and stores it. A
            // value set through the setter therefore lasts only until the next read, whenever the
            // device holds a different value.
            get
            {
                if (EthercatModelInstance.EthercatDevice != null)
                {
                    if (EthercatModelInstance.EthercatDevice.SettingsData.Settings.CycleTimeUs != _cycleTimeOfIoData)
                    {
                        _cycleTimeOfIoData = EthercatModelInstance.EthercatDevice.SettingsData.Settings.CycleTimeUs;
                    }
                }
                return _cycleTimeOfIoData;
            }
            set
            {
                _cycleTimeOfIoData = value;
            }
        }

        /// <summary>
        /// Gets the file size of the eni file.
        /// </summary>
        /// <value>The Size of the eni file.</value>
        [Displayed]
        public int ByteSizeEniFile => ActualEniFile?.Length ?? 0;

        /// <summary>
        /// Gets or sets the actual eni file. "Actual eni file" is a binary representation of the ethercat network configuration defined with configurator.
        /// </summary>
        /// <value>The actual eni file.</value>
        public byte[] ActualEniFile { get; set; }

        /// <summary>
        /// Gets or sets the zipped eni file for S7-1x00.
        /// </summary>
        /// <value>The zipped eni file for S7-1x00.</value>
        public byte[] ActualEniFileCompressed { get; set; }

        /// <summary>
        /// Gets or sets the S7 subnet id hi word.
        /// </summary>
        /// <value>The configuration subnet id hi word.</value>
        public int S7SubnetIdHiWord { get; set; }

        /// <summary>
        /// Gets or sets the S7 subnet id lo word.
        /// </summary>
        /// <value>The configuration subnet id lo word.</value>
        public int S7SubnetIdLoWord { get; set; }

        /// <summary>
        /// Null until the derived Init assigns it; most members below dereference it directly.
        /// </summary>
        public VPEthercatModel EthercatModelInstance { get; set; }

        /// <summary>
        /// Gets or sets the SDB manager.
        /// </summary>
        /// <value>The SDB manager.</value>
        public VPEthercatSdbManager SdbManager { get; } = new VPEthercatSdbManager();

        [Persistent(0x01)]
        public int NumberOfBussystem { get; set; }

        /// <summary>
        /// When true, the base Init refuses to run again and returns false.
        /// </summary>
        public bool IsInitialize { get; set; }

        public abstract string NameOfBussystem { get; set; }

        public abstract string IpAddress { get; set; }

        public abstract bool IsStandAlone { get; }
        #endregion

        #region  IVPConfiguration Members  
        public VPEthercatConfigurationBase(IVPEthercatMasterElement masterElement)
        { }

        public abstract void EcDeviceGenericNotificationEvent(object sender, GenericNotificationEventArgs args);

        /// <summary>
        /// Returns false without side effects when already initialized or when no master element is
        /// present. Otherwise it resets the slave elements and registers the SDB manager, leaving
        /// IsInitialize for the derived class to set.
        /// </summary>
        public virtual bool Init()
        {
            if (IsInitialize)
            {
                return false;
            }

            if (EthercatMasterElement == null)
            {
                return false;
            }
            EthercatSlaves = new Collection<VPEthercatSlaveElement>();

            SdbManager.Register(EthercatMasterElement);
            return true;
        }

        /// <summary>
        /// Follows output Ethernet ports from the root slave, one hop per index step. With index 2
        /// the walk goes root, then A (i=1), then B (i=2), and returns B. If the chain ends early,
        /// null is returned. Index 0 returns the root slave. Index -1 starts i at int.MaxValue, so
        /// the loop is skipped and the root slave is returned as well.
        /// </summary>
        private EcSlave GetSlaveAtIndexOsMaster(int index)
        {
            // Any index below -1 yields null straight away.
            if (-1 > index) { return null; }

            // expects EtherCAT slaves without P-Bus (e.g. EtherCAT slaves, that are directly connected to EtherCAT Master)
            // first search top slave
            EcEniSlave.SlavePort portMaster = EthercatModelInstance.EthercatDevice.RootSlave.Ports.FirstOrDefault(p => p.IsOutput && p.Type == EcEniSlave.SlavePort.PortType.EEthernet);
            // If nothing is connected to the root's Ethernet output, there is no chain to walk and
            // the method returns null.
            if (portMaster == null || portMaster.ConnectedSlave == null) { return null; }

            EcSlave topSlave = EthercatModelInstance.EthercatDevice.Slaves.FirstOrDefault(s => s.IsRootSlave);
            int i = (-1 == index) ? int.MaxValue : 0; //Index = -1 requests the top ethercat slave
            EcSlave iterSlave = topSlave;
            while (i < index)
            {
                topSlave = null;
                EcSlave.SlavePort port = iterSlave.Ports.FirstOrDefault(p => p.IsOutput && p.Type == EcSlave.SlavePort.PortType.EEthernet);
                if (port != null)
                {
                    topSlave = iterSlave.GetConnectedSlave(port.Name);
                }

                if (topSlave == null)
                {
                    if (-1 != index) { break; }
                    topSlave = iterSlave;
                    break;
                }

                iterSlave = topSlave;
                i++;
            }

            return topSlave;
        }

        /// <summary>
        /// Gets the index of the slave in tree.
        /// </summary>
        /// <param name="slave">The slave.</param>
        /// <returns>Index in tree view</returns>
        private int GetIndexOfSlaveInTree(EcSlave slave)
        {
            int retVal = -1;

            foreach (TreeViewSubItemViewModel item in EthercatModelInstance.EcMainDialogViewModel.TreeViewModelCollection)
            {
                if (item is DeviceViewModel deviceVm)
                {
                    if (!deviceVm.Children.Any()) { return -2; }
                    foreach (SlaveViewModel childItem in deviceVm.Children.OfType<SlaveViewModel>())
                    {
                        if (childItem.Slave == slave)
                        {
                            return retVal + 1; //because TreeViewModelCollection contains master also
                        }

                        retVal++;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// A null slave is ignored. With includingChildSlaves, every slave that CollectChildren
        /// returns for this slave, except the slave itself, is cleared recursively, and the flag is
        /// passed on.
        /// </summary>
        protected void DeleteSlavesCustomProperties(EcSlave slave, bool includingChildSlaves = false)
        {
            if (slave == null) { return; }

            slave.CustomProperties.ClearAll();

            if (!includingChildSlaves) { return; }

            foreach (EcSlave qaNode in EcSlave.CollectChildren(slave.Device, slave.EniSlave).Where(v => v != slave))
            {
                DeleteSlavesCustomProperties(qaNode, includingChildSlaves);
            }
        }

        /// <summary>
        /// Walks left through incoming E-Bus ports. The walk returns the first slave without such a
        /// port, null when a port has nothing connected, or the root slave when the walk reaches
        /// it.
        /// </summary>
        private EcSlave FindEBusRootSlave(EcSlave childSlave)
        {
            EcSlave retVal = childSlave;

            while (retVal != null)
            {
                EcSlave.SlavePort eBusLeftPort = retVal.Ports.FirstOrDefault(p => p.Type == EcSlave.SlavePort.PortType.EEbus && !p.IsOutput);

                if (eBusLeftPort == null)
                {
                    break;
                }

                // When nothing is connected to the port, GetConnectedSlave can return null, and
                // the walk then ends.
                retVal = retVal.GetConnectedSlave(eBusLeftPort.Name);

                if (retVal == null || retVal.IsRootSlave)
                {
                    break;
                }
            }

            return retVal;
        }

        private IEnumerable<EcSlave> GetRootSlaveEbusSlaves(EcSlave rootSlave)
        {
            return new List<EcSlave>();
        }

        /// <summary>
        /// Climbs through parent slaves, starting with the parent of childSlave, which is never
        /// checked itself. Returns the first ancestor that has exactly one Ethernet port B with
        /// nothing connected, or null when the root slave is reached first.
        /// </summary>
        private EcSlave BackwardSearchForSlaveWithFreeEthernetOutputPortB(EcSlave childSlave)
        {
            EcSlave retVal = childSlave;
            while (retVal != null)
            {
                retVal = retVal.GetParentSlave();

                if (retVal.IsRootSlave) { return null; }

                if (1 == retVal.Ports.Count(port => port.Name == EcSlave.SlavePort.PortName.EPortB && port.Type == EcSlave.SlavePort.PortType.EEthernet)
                   && (retVal.GetConnectedSlave(EcSlave.SlavePort.PortName.EPortB) == null)) // nicht belegt
                {
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Recursive search for the slave with a special slave GUID.
        /// </summary>
        private EcSlave FindSlaveWithGuid(string guid, EcSlave rootSlave = null)
        {
            // all start ports of the device
            IEnumerable<EcSlave.SlavePort> ports;
            // Without a start slave, the search uses the output ports of every slave that has one;
            // otherwise it uses only the output ports of the given slave.
            if (rootSlave == null)
            {
                ports = EthercatModelInstance.EthercatDevice.Slaves.Where(s => s.Ports.Any(p => p.IsOutput)).SelectMany(s => s.Ports);
            }
            else
            {
                ports = rootSlave.Ports.Where(p => p.IsOutput);
            }

            // The walk starts at the device root slave when no start slave is given.
            EcSlave startSlave = rootSlave == null ? EthercatModelInstance.EthercatDevice.Slaves.FirstOrDefault(p => p.IsRootSlave) : rootSlave;
            EcSlave childSlave = startSlave;

            foreach (EcSlave.SlavePort port in ports)
            {
                while (childSlave != null)
                {
                    // A slave matches when its SLAVE_GUID custom property equals the given guid.
                    if (childSlave.CustomProperties[VPEcCustomProperties.SLAVE_GUID] == guid)
                    {
                        return childSlave;
                    }

                    //if slave have e.g. other ethernet port, search in this branch
                    foreach (EcSlave.SlavePort sPort in childSlave.Ports.Where(
                        p => p.IsOutput && p.Type != port.Type))
                    {
                        // Output ports of a different type than the current port lead into side
                        // branches, which are searched recursively before the main chain goes on.
                        EcSlave branchSlave = childSlave.GetConnectedSlave(sPort.Name);
                        if (branchSlave != null)
                        {
                            EcSlave foundSlave = FindSlaveWithGuid(guid, branchSlave);
                            if (foundSlave != null)
                            {
                                return foundSlave;
                            }
                        }
                    }

                    // The main chain continues through the first output port of the same type as
                    // the current port; it stops when there is no such port or nothing is
                    // connected to it.
                    EcSlave.SlavePort correctEthernetPort = childSlave.Ports.FirstOrDefault(
                            p => p.IsOutput && p.Type == port.Type);

                    if (correctEthernetPort != null)
                    {
                        EcSlave nextSlave = childSlave.GetConnectedSlave(correctEthernetPort.Name);
                        if (nextSlave == null)
                        {
                            break; // end reached
                        }
                        else
                        {
                            childSlave = nextSlave; // search on
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }

            return null;
        }

        private SlaveViewModel GetSlaveViewModel(EcSlave parentDevice)
        {
            SlaveViewModel rootSlaveViewModel = null;

            foreach (TreeViewSubItemViewModel item in EthercatModelInstance.EcMainDialogViewModel.TreeViewModelCollection)
            {
                if (item is DeviceViewModel deviceVm)
                {
                    // The first device view model that finds the slave decides the result; null
                    // means none of them knows it.
                    rootSlaveViewModel = deviceVm.FindViewModel(parentDevice);
                    if (rootSlaveViewModel != null)
                    {
                        break;
                    }
                }
            }

            return rootSlaveViewModel;
        }

        /// <summary>
        /// Deregisters the SDB manager.
        /// </summary>
        public void DeregisterSdbManager()
        {
            // Passes the call on to the SDB manager, which was registered with the master element
            // in Init.
            if (SdbManager != null)
            {
                SdbManager.Deregister();
            }
        }
        /// <summary>
        /// Generates the EC-Configuration.
        /// </summary>
        /// <returns>true if successful</returns>
        public bool GenerateEniFile()
        {
            MemoryStream ms = new MemoryStream();
            // The ENI is generated into memory.
            bool isSuccessful = EthercatModelInstance.EthercatDevice.GenerateEni(ms);

            VPLoggingFunctions.Debug(this, "Eni File wird erzeugt ....");

            if (isSuccessful)
            {
                ActualEniFile = ms.ToArray();
                ms.Close();
                VPLoggingFunctions.Debug(this, $"Eni File wurde erzeugt: {ActualEniFile.Length} Bytes.");
                return isSuccessful;
            }
            else
            {
                // On failure, whatever the stream holds is still stored as ActualEniFile, so
                // ByteSizeEniFile reflects the partial content; only the return value reports the
                // failure.
                ActualEniFile = ms.ToArray();
                ms.Close();
                VPLoggingFunctions.Error(this, "Fehler beim Eni File erzeugen!");
                return isSuccessful;
            }
        }

        internal byte[] GenerateEccFile()
        {
            byte[] eccFileContent = null;
            MemoryStream ms = new MemoryStream();
            // Returns null when the configurator's Save reports failure; callers such as
            // SaveConfiguratorProjectAs treat null like an empty result.
            if (EthercatModelInstance.EcMainDialogModel.Configuration.Save(ms, false))
            {
                eccFileContent = ms.ToArray();
                ms.Close();
            }
            return eccFileContent;
        }

        /// <summary>
        /// Compiles this instance.
        /// </summary>
        /// <returns></returns>
        public bool Compile()
        {
            // The SDB manager is cleared and the addresses are recalculated before the check, so
            // the validation sees the current slave layout and no blocks left over from an earlier
            // compile.
            SdbManager.Clear();
            AdressManager.CalcAddress();

            // When validation fails, no binary streams are created and false is returned.
            if (!SdbManager.CheckConfiguration())
            {
                return false;
            }

            foreach (IVPS7SystemDataBlock iVpS7SystemDataBlock in SdbManager.SystemDataBlocks)
            {
                iVpS7SystemDataBlock.CreateBinaryStream();
            }

            return true;
        }

        /// <summary>
        /// Finds the slave element.
        /// </summary>
        /// <param name="ecSlave">The ec slave.</param>
        /// <returns></returns>
        private VPEthercatSlaveElement FindSlaveElement(EcSlave ecSlave)
        {
            // Matches by reference to the EcSlave; returns null when no slave element holds it.
            return EthercatSlaves.FirstOrDefault(slave => slave.EcSlave == ecSlave);
        }

        /// <summary>
        /// Fines the slaves component.
        /// </summary>
        /// <param name="ecSlave">The ec slave.</param>
        /// <returns></returns>
        public VPBusComponent FindSlavesComponent(EcSlave ecSlave)
        {
            // A null slave returns null without scanning the slave elements.
            if (ecSlave == null)
            {
                return null;
            }

            VPBusComponent vpBusComponent = null;

            foreach (VPEthercatSlaveElement slave in EthercatSlaves)
            {
                // A direct match returns the slave element's owner as a bus component and stops
                // the whole scan.
                if (ecSlave == slave.EcSlave)
                {
                    vpBusComponent = slave.ItemOwner as VPBusComponent;
                    break;
                }

                // Also checks the ESI modules of each slave's owner device against their E-Bus
                // slave. A module match ends only the module loop, so the scan goes on, and a
                // later direct or module match replaces it.
                foreach (VPEthercatEsiModule module in slave.OwnerDevice.Components.OfType<VPEthercatEsiModule>())
                {
                    if (module.EBusSlave == ecSlave)
                    {
                        vpBusComponent = module;
                        break;
                    }
                }
            }

            return vpBusComponent;
        }

        /// <summary>
        /// Checks the modules.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="slotModulePair">The slot module pair.</param>
        /// <returns></returns>
        private bool CheckModules(VPDevice device, EcConfigSlotModulePair slotModulePair)
        {
            foreach (IVPComponent component in device.Components)
            {
                // Only components in the slot used by the pair are compared.
                if (component.SlotNumber == slotModulePair.UsedSlotNumber)
                {
                    string esiModulType = ((VPComponent)component).ModulOrderInfo;
                    string modType = ((VPComponent)component).ModulShortInfo;
                    string type = slotModulePair.Module.Type;

                    // The module type may match either the component's order info or its short
                    // info; false means no component in that slot matched.
                    if (type == esiModulType || type == modType)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion
    }
}
