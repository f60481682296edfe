/*
 * Builds the PROFINET system data blocks (SDBs) for one controller and hands them to the owning
 * SDB manager of the hardware configuration. Register links an instance to that owner;
 * CheckConfiguration then rebuilds the block set and checks IP addresses, and Clear removes the
 * blocks again. Before any block is built, BuildConfiguration assigns each device a frame phase
 * and lays out its input and output frames. That layout walks the head station, the modules and
 * the submodules, passing four running byte offsets by reference. The static helpers write their
 * results straight onto the device objects (IoDataCrSettings, ModuleInformations), where the 2003
 * blocks created later can pick them up. The two CreateVirtualPnConfiguration overloads build a
 * fixed block set for a virtual controller with one SLIO CPU device and append it directly to a
 * given owner.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Pelnolia.Fieldbus.Base.Contracts.Subnet;
using Pelnolia.Fieldbus.Base.Subnet;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
using Pelnolia.Fieldbus.VPProfinet.Model.IDevice;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2003;
using Pelnolia.Fieldbus.VPProfinet.Languages;
using Pelnolia.S7System.Extension;
using Pelnolia.S7System.S7Block;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.Implementations;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.CpuComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPConnections;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations
{
    /// <summary>
    /// Serves both the generic SDB manager contract and the PROFINET-specific one, so the owner's
    /// factory can register and deregister it like any other SDB manager.
    /// </summary>
    public class VPProfinetSdbManager : IVPSdbManager, IVPProfinetSdbManager
    {
        /// <summary>
        /// Base numbers for the searches done by GetFreeNumberOfSdbType. Each is used directly as a
        /// block number when there is no owner manager. The net, master and slave numbers form one
        /// consecutive run starting at 1000. Directory blocks are searched from 3000 instead.
        /// </summary>
        internal const int StartNetSdb = 1000;
        internal const int StartMasterSdb = 1001;
        internal const int StartDirectorySdb = 3000;
        internal const int StartSlaveSdb = 1002;

        /// <summary>
        /// Shared instance. Register, CheckConfiguration and Clear all work on the instance fields,
        /// so any caller using this object shares one controller, owner and block collection.
        /// </summary>
        internal static VPProfinetSdbManager Instance = new VPProfinetSdbManager();

        #region Properties

        /// <summary>
        /// Blocks repeated registration with the owner factory. Register sets it and Deregister
        /// resets it.
        /// </summary>
        private bool _isRegistred;
        /// <summary>
        /// Owner SDB manager found through the master element's hardware configuration. It stays
        /// null when no VPS7HardwareConfiguration or VPSdbManager is found, and every use of it in
        /// this class is guarded for that case.
        /// </summary>
        private VPSdbManager _ownerSdbManager;
        /// <summary>
        /// The registered controller viewed as an IVPItem. Register uses it to reach the owning
        /// project and component.
        /// </summary>
        private IVPItem _masterElement;

        /// <summary>
        /// Blocks produced by the last CheckConfiguration run. Clear later removes exactly these
        /// from the owner. It is null until CheckConfiguration first runs.
        /// </summary>
        public Collection<IVPS7SystemDataBlock> SystemDataBlocks { get; set; }

        /// <summary>
        /// Reads through to the owner manager's configuration and is null before a successful
        /// registration. Assignments are ignored.
        /// </summary>
        public VPS7HardwareConfiguration HardwareConfiguration
        {
            get { return _ownerSdbManager?.HardwareConfiguration; }
            set { }
            
        }

        /// <summary>
        /// Controller whose devices are turned into SDBs. CheckConfiguration and CheckIpAddresses
        /// cast it to IVPProfinetMasterElement, IVPItem and IVPDeviceEthernetInterface, so it has
        /// to implement all of them.
        /// </summary>
        public IVPPnController PnController { get; set; }

        /// <summary>
        /// Block format version copied into every block built by CheckConfiguration. It starts at
        /// 1, and CheckConfiguration raises it to 2 for controllers inside SLIO or Micro CPU
        /// devices. Nothing in this class lowers it again.
        /// </summary>
        public byte Version { get; set; }

        #endregion


        #region Constructors

        /// <summary>
        /// Starts unregistered with version 1. The owner manager is only obtained later, through
        /// Register.
        /// </summary>
        public VPProfinetSdbManager()
        {
            _isRegistred = false;
            Version = 1;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Always stores the controller, even on repeated calls. The owner lookup and factory
        /// registration run only the first time after construction or Deregister, and only when the
        /// controller is also an IVPItem.
        /// </summary>
        internal void Register(IVPPnController masterElement)
        {
            PnController = masterElement;

            // When the controller is not an IVPItem, nothing below runs: no owner manager is found
            // and the instance stays unregistered.
            _masterElement = masterElement as IVPItem;
            if (_masterElement != null)
            {
                // Registration with the owner happens only once until Deregister is called. Later
                // calls still replace PnController and the master element.
                if (!_isRegistred)
                {
                    // Looks up the hardware configuration of the component that owns the
                    // controller. The SDB manager of that configuration becomes the owner of every
                    // block created here.
                    var vpHwConfigInstance = _masterElement.OwnerProject.GetHWConfigProjectInstance(_masterElement.ItemOwner as VPComponent) as VPS7HardwareConfiguration;

                    if (vpHwConfigInstance != null)
                    {
                        var man = vpHwConfigInstance.SdbManager as VPSdbManager;
                        _ownerSdbManager = man;
                        _ownerSdbManager?.SdbManagerFactory.RegisterSdbManager(this);
                    }

                    // The flag is set even when no hardware configuration or VPSdbManager was
                    // found. A later Register call then does not retry the lookup until Deregister
                    // has been called.
                    _isRegistred = true;
                }
            }
        }

        /// <summary>
        /// Removes this manager from the owner's factory when an owner is known. It clears the flag
        /// so the next Register looks up the owner again. The owner reference and the blocks
        /// themselves are left in place.
        /// </summary>
        public void Deregister()
        {
            _ownerSdbManager?.SdbManagerFactory.DeregisterSdbManager(this);
            _isRegistred = false;
        }

        /// <summary>
        /// Takes every block of the last CheckConfiguration run out of the owner manager, then
        /// empties the local list. Does nothing without an owner or before the first check. Blocks
        /// appended by CreateVirtualPnConfiguration are not in this list, so they are not removed.
        /// </summary>
        public void Clear()
        {
            if (_ownerSdbManager != null && SystemDataBlocks != null)
            {
                foreach (IVPS7SystemDataBlock block in SystemDataBlocks)
                {
                    _ownerSdbManager.RemoveSystemDataBlock(block);
                }

                SystemDataBlocks.Clear();
            }
        }

        /// <summary>
        /// Rebuilds the whole block set for PnController and returns whether the controller's IP
        /// address is unique on its subnet. Step order: free base numbers, version, frame layout,
        /// then blocks 2002, 2004, 2003 per device and 2005, then appending to the owner. The init
        /// argument is not read here.
        /// </summary>
        public bool CheckConfiguration(bool init)
        {
            // Starts from a new list on every run. A caller needs Clear first, or blocks from the
            // previous run stay in the owner manager.
            SystemDataBlocks = new Collection<IVPS7SystemDataBlock>();

            // Looks up the first free numbers near 1000 and 3000. These become the search starts
            // for the blocks below; without an owner the base constants are used as they are.
            ushort startNetSdb = _ownerSdbManager?.GetFreeNumberOfSdbType(StartNetSdb) ?? StartNetSdb;
            ushort startDirectorySdb = _ownerSdbManager?.GetFreeNumberOfSdbType(StartDirectorySdb) ?? StartDirectorySdb;

            if (PnController != null)
            {
                var masterItem = PnController as IVPItem;
                if (masterItem != null)
                {
                    // Looks two ownership levels up from the controller. If the device there is a
                    // SLIO or Micro CPU device, all blocks of this run use version 2.
                    if (masterItem.ItemOwner.ItemOwner is IVPCpuSlioDevice || masterItem.ItemOwner.ItemOwner is IVPCpuMicroDevice)
                     {
                        Version = 2;
                    }
                }

                #region BuildConfiguration

                // Must run before any block is created: it fills each device's IoDataCrSettings
                // and ModuleInformations, which the 2003 blocks built below are given through
                // PnDevice.
                BuildConfiguration(PnController);

                #endregion

                // A VBus child slot above 2 counts as a VBus slave. In that case no 2002 block is
                // created, but the 2004/2005 group is built even when the controller has no
                // slaves.
                var haveVbusSlave = ((IVPProfinetMasterElement)PnController).OnBoardValues.VBusChildSlot > 2;

               // Only reached when the VBus child slot is 2 or lower, for example 0, 1 or 2. The
               // controller itself then serves as the Ethernet interface of the 2002 block.
               if (!haveVbusSlave)
                {
                    // Sdb 2002
                    var sdb2002 = new VPS7SystemDataBlock2002
                    {
                        PnController = PnController ,
                        EthernetInterface = (IVPDeviceEthernetInterface)PnController ,
                        Version = Version
                    };
                    // The number is searched from the free net number found earlier. Example: if
                    // the owner returns its argument unchanged and 1000 is free, block 2002
                    // becomes SDB 1000.
                    sdb2002.Header.BlockNumber = _ownerSdbManager?.GetFreeNumberOfSdbType(startNetSdb) ?? StartNetSdb;
                    var setting2002 = sdb2002;
                    SystemDataBlocks.Add(setting2002);
                }
         
               // Defaults to true and turns false only when a master element reports no slaves in
               // its fieldbus configuration.
               var haveDevices = true;
               var controllerEx = PnController as IVPProfinetMasterElement;
                if (controllerEx != null)
                {
                    if (!controllerEx.FieldbusConfiguration.Slaves.Any())
                    {
                        haveDevices = false;
                    }
                }

               // The master and its owning bus component come from the same controller object. The
               // owner is cast to IVPBusComponent, so a different owner type throws here.
               if (haveDevices || haveVbusSlave)
                {
                    // Sdb 2004
                    var master = (IVPProfinetMasterElement) PnController;
                    var component = (IVPBusComponent)((IVPItem)PnController).ItemOwner;

                    VPS7SystemDataBlock2004 setting2004 = new VPS7SystemDataBlock2004()
                    {
                        PnController = PnController,
                        Version = Version
                    };

                    // Searched from one past the net number. Without an owner it is 1001. In the
                    // example above, block 2004 becomes SDB 1001.
                    setting2004.Header.BlockNumber = _ownerSdbManager?.GetFreeNumberOfSdbType((ushort)(startNetSdb + 1)) ?? StartMasterSdb;

                    SystemDataBlocks.Add(setting2004);
                    // Only non-CPU components, such as a communication module, get the extension
                    // header. It takes its bus address from the VBus child slot truncated to a
                    // byte, together with fixed identifier values. The same header is repeated on
                    // the 2005 and 2003 blocks below.
                    if(!(component is ICmpCpu))
                    {
                        setting2004.ExtensionHeader.KBusAddress = (byte)master.OnBoardValues.VBusChildSlot;
                        setting2004.ExtensionHeader.CpTypeIdentifier = 0xACDB;
                        setting2004.ExtensionHeader.StateByte = 1;
                        setting2004.ExtensionHeader.HeaderIdentifier = 1;
                        setting2004.ExtensionHeader.SubSlotNumberCp = 0;
                    }

                    // Sdb 3000
                    var sdb3000 = new VPS7SystemDataBlock2005(StartDirectorySdb)
                    {
                        PnController = PnController , 
                        Version = Version
                    };
                    // The 2005 block is built with directory base 3000, but its number comes from
                    // the free directory number found earlier. It is added to SystemDataBlocks
                    // only after all device blocks, so it ends up last in the list.
                    sdb3000.Header.BlockNumber = _ownerSdbManager?.GetFreeNumberOfSdbType(startDirectorySdb) ?? StartDirectorySdb;
                    var setting3000 = sdb3000;
                    if(!(component is ICmpCpu))
                    {
                        setting3000.ExtensionHeader.KBusAddress = (byte)master.OnBoardValues.VBusChildSlot;
                        setting3000.ExtensionHeader.CpTypeIdentifier = 0xACDB;
                        setting3000.ExtensionHeader.StateByte = 1;
                        setting3000.ExtensionHeader.HeaderIdentifier = 1;
                        setting3000.CpComponent = component;
                        setting3000.ExtensionHeader.SubSlotNumberCp = 0;
                    }
                    // Sdbs für die einzelnen Slaves
                    int startSlaveSdb = StartSlaveSdb;
                    // Device blocks are searched from two past the net number: in the example
                    // above SDB 1002. They are then numbered consecutively by the post-increment
                    // in the loop, without asking the owner again for each one.
                    if (_ownerSdbManager != null)
                    { 
                        startSlaveSdb = _ownerSdbManager.GetFreeNumberOfSdbType((ushort)(startNetSdb + 2));
                    }

                    // Devices are handled in ascending device number. Example: devices 3 and 1 get
                    // SDB 1002 and 1003 in the order 1, 3.
                    foreach (var pnDevice in PnController.Devices.OrderBy(device => device.DeviceNumber))
                    {
                        // Record data set index derived from the device number. Device 1 gives
                        // 0x5001, device 3 gives 0x5003.
                        int recordDataSet = 0x5001 + pnDevice.DeviceNumber - 1;

                        // The post-increment gives the next device the following number. Each 2003
                        // block is both a top-level block and a sub-block of the 2005 block.
                        var sdb3001 = new VPS7SystemDataBlock2003((ushort)startSlaveSdb++, recordDataSet)
                        {
                            PnController = PnController , 
                            PnDevice = pnDevice ,
                            Version = Version
                        };
                        if(!(component is ICmpCpu))
                        {
                            sdb3001.ExtensionHeader.KBusAddress = (byte)master.OnBoardValues.VBusChildSlot;
                            sdb3001.ExtensionHeader.CpTypeIdentifier = 0xACDB;
                            sdb3001.ExtensionHeader.StateByte = 1;
                            sdb3001.ExtensionHeader.HeaderIdentifier = 1;
                            sdb3001.ExtensionHeader.SubSlotNumberCp = 0;
                        }
                        SystemDataBlocks.Add(sdb3001);
                        // Abhängigkeit in sdb2003 definieren
                        setting3000.SubSystemDataBlocks.Add(sdb3001);
                    }

                    // The 2005 block lists all device blocks first and the 2004 block last as its
                    // sub-blocks.
                    setting3000.SubSystemDataBlocks.Add(setting2004);
                    SystemDataBlocks.Add(setting3000);
                }
            }

            // Without an owner, the blocks are built but only kept in SystemDataBlocks; the IP
            // check still runs.
            if (_ownerSdbManager != null)
            {
                // Appends in reverse order of creation: first 2005, then the device blocks from
                // last to first, then 2004 and, if present, 2002 at the end. LINQ Reverse works on
                // a snapshot of the collection.
                foreach (IVPS7SystemDataBlock item in SystemDataBlocks.Reverse())
                {
                    _ownerSdbManager.AppendNewSystemDataBlock(item);
                }
            }

            // The result depends only on the IP check. Block creation itself yields no error
            // value.
            return CheckIpAddresses();
        }

        /// <summary>
        /// Logs a user message for each pair of subnet interfaces sharing an IP address with the
        /// controller or with one of its devices. Only a conflict on the controller's own address
        /// makes the result false; device conflicts are logged only.
        /// </summary>
        private bool CheckIpAddresses()
        {
            var hasNoError = true;
            var masterElement = (IVPProfinetMasterElement)PnController;
            var config   = (VPProfinetConfiguration)masterElement.FieldbusConfiguration;
            // If a controller-slave element on the subnet points back to this master through
            // IDevicePnController, its address is the one checked. Otherwise the master's own
            // interface address is used.
            var control  = config.ConnectedIpSubnet.Interfaces.OfType<IVPProfinetControllerSlaveElement>().FirstOrDefault(c => (object)c.IDevicePnController == masterElement);
            // Falls back to the master itself when no such element is found.
            var controllerInterface = (IVPEthernetIpInterface)control ?? masterElement;
            
            // Compares addresses with Equals and excludes the interface itself by reference. A
            // duplicate on another interface object is therefore found even when it belongs to the
            // same device.
            var parallels = config.ConnectedIpSubnet.Interfaces.OfType<IVPEthernetIpInterface>().Where(p => Equals(p.IpAddress, controllerInterface.IpAddress) && p != controllerInterface).ToList();
            // Each conflicting interface gets its own log line, with the controller's device name
            // first.
            if (parallels.Any())
            {
                hasNoError = false;

                foreach (var objectWithdSameIp in parallels)
                {
                    VPLoggingFunctions.Write(this,
                                         string.Format(VPProfinetLanguageManager.Instance.GetText(62400017, "Den PROFINET Schnittstellen der Geräte \"{0}\" und \"{1}\" ist die gleiche IP Adresse \"{2}\" zugewiesen."),
                                                       controllerInterface.OwnerDeviceName, objectWithdSameIp.OwnerDeviceName, objectWithdSameIp.IpAddress),
                                         VPLogCategory.UserInformation);
                }
            }

            // Only slave elements among the controller's devices are checked. Two of them with the
            // same address can be reported once from each side.
            foreach (var pnControllerDevice in PnController.Devices.OfType<IVPProfinetSlaveElement>())
            {
                // SLIO CPU and I-device slaves are left out of the duplicate check.
                if (!(pnControllerDevice is IVPProfinetSlaveElementSlioCpu) && !(pnControllerDevice is IVPProfinetIdeviceSlaveElement))
                {
                    // The variable is reused per device; results here never change the return
                    // value.
                    parallels = config.ConnectedIpSubnet.Interfaces.OfType<IVPEthernetIpInterface>().Where(p => Equals(p.IpAddress, pnControllerDevice.IpAddress) && p != pnControllerDevice).ToList();
                    if (parallels.Any())
                    {
                        foreach (var objectWithdSameIp in parallels)
                        {
                            VPLoggingFunctions.Write(this,
                                                 string.Format(VPProfinetLanguageManager.Instance.GetText(62400017, "Den PROFINET Schnittstellen der Geräte \"{0}\" und \"{1}\" ist die gleiche IP Adresse \"{2}\" zugewiesen."),
                                                               pnControllerDevice.DeviceName, objectWithdSameIp.OwnerDeviceName, pnControllerDevice.IpAddress),
                                                 VPLogCategory.UserInformation);
                        }
                    }
                }
            }
           
            return hasNoError;
        }

        /// <summary>
        /// Phase assignment has to come first: BuildIoSettings turns a phase still at 0 into a
        /// default value and copies each phase into both IO CR settings.
        /// </summary>
        private void BuildConfiguration(IVPPnController pnController)
        {
            BuildIoFrameConfiguration(pnController);
            BuildIoSettings(pnController);
        }

        /// <summary>
        /// Spreads the devices over the send phases so that the number of devices sending in each
        /// phase stays balanced. Each device gets the least-loaded phase among phases 1 to its
        /// reduction ratio. Its load is then counted in every phase where it repeats, up to the
        /// highest ratio.
        /// </summary>
        public static void BuildIoFrameConfiguration(IVPPnController pnController)
        {
            // Returns without change when the device list is null or empty; Max below would throw
            // on an empty list.
            if (!(pnController.Devices?.Any() ?? false))
                return;

            // One counter per phase from 1 to the highest reduction ratio, all starting at 0.
            var maxRatio = pnController.Devices.Max(p => p.ReductionRatio);

            var phaseRatios = new Dictionary<ushort, ushort>();

            for (ushort i = 1; i <= maxRatio; i++)
            {
                phaseRatios.Add(i, 0);
            }

            // Devices with smaller ratios are placed first, because they load more phases. Example
            // with ratios 1, 2, 2: counters {1:0, 2:0}. The ratio-1 device takes phase 1 and
            // raises both, giving {1:1, 2:1}. The first ratio-2 device takes phase 1, giving {1:2,
            // 2:1}. The second takes phase 2, giving {1:2, 2:2}.
            foreach (var pnDevice in pnController.Devices.OrderBy(p => p.ReductionRatio))
            {
                // Only phases up to the device's own ratio qualify, since a device repeats every
                // ReductionRatio phases.
                var minCount = phaseRatios.Where(r => r.Key <= pnDevice.ReductionRatio).Min(p => p.Value);

                // On ties the first matching entry wins. The counters were added in ascending key
                // order, so for a tie this is the lowest phase, as in the example above.
                var phase = phaseRatios.Where(r => r.Key <= pnDevice.ReductionRatio).FirstOrDefault(p => p.Value == minCount).Key;

                pnDevice.CalculatedFramePhase = phase;

                // Counts the device in its phase and in every following phase one ratio apart.
                // Example: phase 1 with ratio 2 and highest ratio 4 raises phases 1 and 3.
                for (var i = phase; i <= phaseRatios.Max(p => p.Key); i += pnDevice.ReductionRatio)
                {
                    phaseRatios[i]++;
                }
            }
        }

        /// <summary>
        /// Builds an input and an output IO CR setting for each device in ascending device number,
        /// then lays out its frames. Two offset pairs are carried: per device (starting at 0) and
        /// running over all devices. The running offsets continue from device to device and are
        /// rounded up through CalcFillBytes after each one.
        /// </summary>
        public static void BuildIoSettings(IVPPnController pnController)
        {
            // Running frame offsets over all devices. They are passed by reference into every
            // layout helper and only grow.
            ushort totalInputDataFrameOffset = 0;
            ushort totalOutputDataFrameOffset = 0;

            // The same ordering is used for the 2003 block numbers in CheckConfiguration, so
            // layout order and block order match.
            foreach (var pnDevice in pnController.Devices.OrderBy(device => device.DeviceNumber))
            {
                pnDevice.IoDataCrSettings = new List<IVPSdb2003IoDataCrSetting>();

                // Frame IDs come in pairs per device: input takes the even one, output the next.
                // Device 1 gives 0x8000/0x8001, device 3 gives 0x8004/0x8005.
                var frameId = (ushort)(0x8000 + ((pnDevice.DeviceNumber * 2) - 2));

                // In OB61 synchronous mode every device uses frame ID 0x100 for input and 0x101
                // for output instead.
                if (pnController.IsOb61SynchronModeActive)
                {
                    frameId = 0x100;
                }

                // A phase still at 0 is set to 1. With multiple frame phases supported, it becomes
                // 2 when CalcFillBytes returns 0 for the device number with alignment argument 2.
                if (pnDevice.CalculatedFramePhase == 0)
                {
                    pnDevice.CalculatedFramePhase = 1;
                    if (pnController.SupportedMultiFramePhases)
                    {
                        var moduloLength = VPS7SystemDataSubBlock.CalcFillBytes(pnDevice.DeviceNumber, 2);
                        if (moduloLength == 0)
                        {
                            pnDevice.CalculatedFramePhase = 2;

                        }
                    }
                }

                // Reduktionsfaktor * SendClock (1 ms) = UpdateZeit, 
                // 1 ms ist der ohne besondere Umrechnung gesetzte SendClock, 
                // 31,25 µs * 32  ist die Basis für die SendClockZiet, die sich daraus ergibt. 
                var sendClk = 32; //031,25µs * 32 = 1 ms  
                // The cycle is divided in whole thousands, so the factor only grows in steps of
                // 32. An IoCycle of 8000 gives 256, 1500 gives 32, and anything up to 1000 stays
                // at 32.
                if (pnController.IoCycle > 1000)
                {
                    sendClk = (pnController.IoCycle / 1000) * 32; // = z.B.: 256 = 8 ms
                }

                // Input CR, type and reference 1. The data hold factor takes the same value as the
                // watchdog factor. DataLength is filled in after the layout below.
                var inputIoSetting = new VPSdb2003IoDataCrSetting
                {
                    IoDataCrType = 1,
                    IoDataCrReference = 1,
                    Phase = pnDevice.CalculatedFramePhase,
                    FrameId = frameId,
                    WatchdogFactor = pnDevice.WatchdogFactor,
                    DataHoldFactor = pnDevice.WatchdogFactor,
                    ReductionRatio = pnDevice.ReductionRatio,
                    SendClockFactor = (ushort)sendClk,
                };

                pnDevice.IoDataCrSettings.Add(inputIoSetting);

                // Output CR, type and reference 2. The pre-increment gives it the frame ID just
                // after the input CR's.
                var outputIoSetting = new VPSdb2003IoDataCrSetting
                {
                    IoDataCrType = 2,
                    IoDataCrReference = 2,
                    Phase = pnDevice.CalculatedFramePhase,
                    FrameId = ++frameId,
                    WatchdogFactor = pnDevice.WatchdogFactor,
                    DataHoldFactor = pnDevice.WatchdogFactor,
                    ReductionRatio = pnDevice.ReductionRatio,
                    SendClockFactor = (ushort)sendClk,
                };

                // Synchronous mode overrides the send offsets and properties of both CRs with
                // fixed values and forces the reduction ratio to 1.
                if(pnController.IsOb61SynchronModeActive)
                {
                    inputIoSetting.FrameSendOffset = 0x1388;
                    inputIoSetting.IoDataCrProperties = 0x3;
                    inputIoSetting.ReductionRatio = 1;
                    
                    outputIoSetting.FrameSendOffset = 0x2B1F;
                    outputIoSetting.IoDataCrProperties = 0x3;
                    outputIoSetting.ReductionRatio = 1;
                }

                pnDevice.IoDataCrSettings.Add(outputIoSetting);

                // The list is replaced for every run, so ModuleInformations holds only the entries
                // from this layout.
                pnDevice.ModuleInformations = new List<IVPSdb2003ModuleInformation>();

                ushort deviceInputFrameOffset = 0;
                ushort deviceOutputFrameOffset = 0;

                // Snapshot of the running offsets at device start. It is used after layout to make
                // sure the running total covers at least the device's own frame length.
                ushort localInputDataFrameOffset = totalInputDataFrameOffset;
                ushort localOutputDataFrameOffset = totalOutputDataFrameOffset;

                // Head station entries come before module entries, and each module is laid out in
                // list order. The same four offsets move forward through every call, so their
                // order decides where each data object sits in the frame.
                CreateHeadStation(pnDevice, inputIoSetting, outputIoSetting, ref deviceInputFrameOffset, ref deviceOutputFrameOffset, ref totalInputDataFrameOffset, ref totalOutputDataFrameOffset);

                if (pnDevice.Modules != null)
                {
                    foreach (var module in pnDevice.Modules)
                    {
                        CreateModule(pnDevice, module, inputIoSetting, outputIoSetting, ref deviceInputFrameOffset, ref deviceOutputFrameOffset, ref totalInputDataFrameOffset, ref totalOutputDataFrameOffset);
                    }
                }

                // The per-device offsets have grown by exactly the bytes laid out for this device,
                // so they give the CR data lengths.
                inputIoSetting.DataLength = deviceInputFrameOffset;
                outputIoSetting.DataLength = deviceOutputFrameOffset;

                // Synchronous mode needs at least 40 bytes per CR; shorter frames are padded up to
                // that length.
                if (pnController.IsOb61SynchronModeActive)
                {
                    if (inputIoSetting.DataLength < 40)
                    {
                        inputIoSetting.DataLength = 40;
                    }

                    if (outputIoSetting.DataLength < 40)
                    {
                        outputIoSetting.DataLength = 40;
                    }
                }

                //Total Frame Offset wird mit jedem Gerät verwendet (auch im letzten "phantom" Gerät!). 
                //muss deshalb zum Schluss auch um das Fill byte erweitert werden.

                if (totalInputDataFrameOffset < (deviceInputFrameOffset + localInputDataFrameOffset))
                {
                    totalInputDataFrameOffset = (ushort)(deviceInputFrameOffset + localInputDataFrameOffset);
                }

                if (totalOutputDataFrameOffset < (deviceOutputFrameOffset + localOutputDataFrameOffset))
                {
                    totalOutputDataFrameOffset = (ushort)(deviceOutputFrameOffset + localOutputDataFrameOffset);
                }

                // Adds the fill bytes that CalcFillBytes returns for the running totals with
                // alignment argument 2, before the next device starts.
                var fillbytes = VPS7SystemDataSubBlock.CalcFillBytes(totalInputDataFrameOffset, 2);
                totalInputDataFrameOffset += fillbytes;

                fillbytes = VPS7SystemDataSubBlock.CalcFillBytes(totalOutputDataFrameOffset, 2);
                totalOutputDataFrameOffset += fillbytes;
            }
        }

        /// <summary>
        /// With no input or output bytes, the device's diagnostic address is used. Otherwise the
        /// lower of the two start addresses is taken, and an output address gets bit 0x8000 set.
        /// Example: input 100, output 50 gives 50 | 0x8000 = 0x8032.
        /// </summary>
        private static void SetModulInfoIoAddress(VPSdb2003ModuleInformation moduleInfo, IVPPnDevice pnDevice)
        {
            if (pnDevice.CountOfInputBytes == 0 && pnDevice.CountOfOutputBytes == 0)
            {
                moduleInfo.IoAddress = pnDevice.DiagnosticAddress;
            }
            else
            {
                // On equal start addresses the input address is taken.
                if (pnDevice.InputStartAddress > pnDevice.OutputStartAddress)
                {
                    moduleInfo.IoAddress = (ushort)((ushort)pnDevice.OutputStartAddress | 0x8000);
                }
                else
                {
                    moduleInfo.IoAddress = (ushort)pnDevice.InputStartAddress;
                }
            }
        }

        /// <summary>
        /// Lays out the device's head station. Two fixed module entries come first (subslots 0xFFFF
        /// and 0). Then an entry for each default submodule of the access point, one for each
        /// system-defined submodule that may be parameterized, and finally the device's own
        /// submodules.
        /// </summary>
        private static void CreateHeadStation(IVPPnDevice pnDevice,
                                              VPSdb2003IoDataCrSetting inputIoSettings, VPSdb2003IoDataCrSetting outputIoSettings,
                                              ref ushort localInputDataFrameOffset, ref ushort localOutputDataFrameOffset,
                                              ref ushort globalInputDataFrameOffset, ref ushort globalOutputDataFrameOffset)
        {
            var inputApi = inputIoSettings.GetApi(0);
            var outputApi = outputIoSettings.GetApi(0);

            // Both fixed entries use the device's slot and the I/O address chosen by
            // SetModulInfoIoAddress. They have no data objects and do not move any frame offset.
            var headStationInfo = new VPSdb2003ModuleInformation
                                  {
                                      SlotNumber = pnDevice.SlotNumber,
                                      SubSlotNumber = 0xFFFF, // system - defined module 
                                  };

            SetModulInfoIoAddress(headStationInfo, pnDevice);

            pnDevice.ModuleInformations.Add(headStationInfo);

            headStationInfo = new VPSdb2003ModuleInformation
                              {
                                  SlotNumber = pnDevice.SlotNumber,
                                  SubSlotNumber = 0,   // vendor - specific  
                              };

            SetModulInfoIoAddress(headStationInfo, pnDevice);
            pnDevice.ModuleInformations.Add(headStationInfo);

            // Item1 is the subslot and Item2 the GSDML submodule. One with both input and output
            // data gets an input object and an output object. One with neither gets a single
            // diagnostic object.
            foreach (var item in pnDevice.AccessPointItem.DefaultSubModuleItems)
            {
                //Neue Zehn-Seite basierend auf v1.6.7
                if (item.Item2.InputIoDataLength == 0 && item.Item2.OutputIoDataLength == 0)
                {
                    CreateSimpleDiagnosticObject(pnDevice, item.Item1, inputApi, outputApi, ref localInputDataFrameOffset, ref localOutputDataFrameOffset, ref globalInputDataFrameOffset, ref globalOutputDataFrameOffset);
                }

                if (item.Item2.InputIoDataLength > 0)
                {
                    CreateSimpleInputObject(pnDevice, item.Item1, inputApi, outputApi, ref localInputDataFrameOffset, ref localOutputDataFrameOffset, ref globalInputDataFrameOffset, ref globalOutputDataFrameOffset);
                }

                if (item.Item2.OutputIoDataLength > 0)
                {
                    CreateSimpleOutputObject(pnDevice, item.Item1, inputApi, outputApi, ref localInputDataFrameOffset, ref localOutputDataFrameOffset, ref globalInputDataFrameOffset, ref globalOutputDataFrameOffset);
                }
            }

            // Ports are matched to system-defined submodules by position. Ports sharing the
            // device's own diagnostic address are left out, and submodules beyond the port count
            // keep the device's diagnostic address.
            var portIndex = 0;
            //Erzeuge sdb's für alle System Submodule außer DAP.
            foreach (var systemDefinedSubmoduleItem in pnDevice.AccessPointItem.SystemDefinedSubmoduleItems.Where(i => !i.ParameterizationDisallowed))
            {
                IVPElementPort port = null;

                // The filtered port list is rebuilt on every loop pass. It stays the same within
                // one call, so indexing it by portIndex is stable.
                var devicePorts = pnDevice.Ports.Where(p => p.DiagnosticAddress != pnDevice.DiagnosticAddress).ToList();
                if (devicePorts.Any() && devicePorts.Count > portIndex)
                {
                    port = devicePorts[portIndex];
                }

                // When a port is matched, the entry returned takes the port's diagnostic address
                // and the port as model object instead of the device defaults.
                headStationInfo = CreateSimpleDiagnosticObject(pnDevice, (ushort)systemDefinedSubmoduleItem.SubslotNumberAsValue,
                                                               inputApi, outputApi,
                                                               ref localInputDataFrameOffset, ref localOutputDataFrameOffset,
                                                               ref globalInputDataFrameOffset, ref globalOutputDataFrameOffset);

                if (port != null)
                {
                    headStationInfo.IoAddress = (ushort)port.DiagnosticAddress;
                    headStationInfo.ModelObject = (IVPPnConfigDataItem)port;
                }

                portIndex++;
            }
            
            // Submodules hanging directly under the device are laid out without an owning module.
            // Their slot falls back to the device's slot number.
            foreach (var submodule in ((IVPItem)pnDevice).SubItems.OfType<IVPPnDeviceSubmodule>())
            {
                CreateSubmodule(pnDevice, null, submodule,  inputIoSettings, outputIoSettings,
                                ref localInputDataFrameOffset, ref localOutputDataFrameOffset,
                                ref globalInputDataFrameOffset, ref globalOutputDataFrameOffset);
            }
        }

        /// <summary>
        /// Adds one zero-length submodule: an input data object at the device input offset, and an
        /// IOCS entry in the output API at the device output offset. Its module entry points to the
        /// running offsets. All four offsets then grow by one byte. Example: offsets 4/2/20/10
        /// become 5/3/21/11.
        /// </summary>
        private static VPSdb2003ModuleInformation CreateSimpleDiagnosticObject(IVPPnDevice pnDevice, int subSlotNumber, VPSdb2003IoDataApi inputApi, VPSdb2003IoDataApi outputApi, ref ushort localInputDataFrameOffset, ref ushort localOutputDataFrameOffset, ref ushort globalInputDataFrameOffset, ref ushort globalOutputDataFrameOffset)
        {
            var inputDataObject = new VPSdb2003IoDataObject
            {
                SlotNumber        = pnDevice.SlotNumber,
                SubSlotNumber     = (ushort)subSlotNumber,
                FrameOffsetStart  = localInputDataFrameOffset
            };
            inputApi.DataObjects.Add(inputDataObject);

            var outputDataObject = new VPSdb2003IoDataObject
            {
                SlotNumber       = pnDevice.SlotNumber,
                SubSlotNumber    = (ushort)subSlotNumber,
                FrameOffsetStart = localOutputDataFrameOffset
            };
            // The output side only gets a consumer status entry, not a data object.
            outputApi.IoCs.Add(outputDataObject);
            
            // The model object is the device's first submodule, or the device itself when it has
            // none.
            IVPPnConfigDataItem submobuleItem = pnDevice.SubModules.FirstOrDefault();
            
            var headStationInfo = new VPSdb2003ModuleInformation
            {
                SlotNumber = pnDevice.SlotNumber,
                SubSlotNumber = (ushort)subSlotNumber,
                IoAddress = pnDevice.DiagnosticAddress,
                SlotIdentifier01 = 0x01,
                SlotIdentifier02 = 0x01,
                FrameOffsetEnd = globalInputDataFrameOffset,
                FrameOffsetPsCs = globalOutputDataFrameOffset,
                ParameterOffsetInParameterBlock = 0x0000,
                ModelObject = submobuleItem ?? (IVPPnConfigDataItem)pnDevice,
            };
            pnDevice.ModuleInformations.Add(headStationInfo);

            // One status byte per direction: every object here uses one byte on both the input and
            // output side.
            localInputDataFrameOffset++;
            localOutputDataFrameOffset++;
            globalInputDataFrameOffset++;
            globalOutputDataFrameOffset++;

            return headStationInfo;
        }

        /// <summary>
        /// Adds an input submodule of the head station. The input data object and the output-side
        /// IOCS are placed at the device offsets. The module entry gets length and address from the
        /// device submodule in the same child slot, falling back to the device totals. Input
        /// offsets then grow by data length plus one status byte and output offsets by one.
        /// </summary>
        private static VPSdb2003ModuleInformation CreateSimpleInputObject(IVPPnDevice pnDevice, int subSlotNumber, VPSdb2003IoDataApi inputApi, VPSdb2003IoDataApi outputApi, ref ushort localInputDataFrameOffset, ref ushort localOutputDataFrameOffset, ref ushort globalInputDataFrameOffset, ref ushort globalOutputDataFrameOffset)
        {
            var dataObject = new VPSdb2003IoDataObject
            {
                SlotNumber = pnDevice.SlotNumber,
                SubSlotNumber = (ushort)subSlotNumber,
                FrameOffsetStart = localInputDataFrameOffset
            };
            inputApi.DataObjects.Add(dataObject);

            // with valid empty data
            dataObject = new VPSdb2003IoDataObject
            {
                SlotNumber = pnDevice.SlotNumber,
                SubSlotNumber = (ushort)subSlotNumber,
                FrameOffsetStart = localOutputDataFrameOffset
            };
            outputApi.IoCs.Add(dataObject);
            

            var submobuleItem = pnDevice.SubModules.OfType<IVPPnConfigDataItem>().FirstOrDefault();
            // A submodule that does not implement IVPElementIo is treated as if none were found,
            // so the device-level values are used.
            var ownerModule = pnDevice.SubModules.FirstOrDefault(s => s.ChildSlot == subSlotNumber) as IVPElementIo;

            // Example: 4 input bytes move the input offsets from 10 to 15 and the output offsets
            // by 1.
            var dataLengthIn = (ushort)(ownerModule?.ByteSizeInput ?? pnDevice.CountOfInputBytes);

            var headStationInfo = new VPSdb2003ModuleInformation
            {
                SlotNumber = pnDevice.SlotNumber,
                SubSlotNumber = (ushort)subSlotNumber,
                DataLength = dataLengthIn,
                IoAddress = (ushort)(ownerModule?.InputStartAdress ?? pnDevice.InputStartAddress),
                SlotIdentifier01 = 0x01,
                SlotIdentifier02 = 0x01,
                DiagnosticAddress = globalInputDataFrameOffset,
                FrameOffsetEnd = (ushort)(globalInputDataFrameOffset + pnDevice.CountOfInputBytes),
                FrameOffsetPsCs = globalOutputDataFrameOffset,
                ParameterOffsetInParameterBlock = 0x0000,
                ModelObject = submobuleItem ?? (IVPPnConfigDataItem)pnDevice,
                ParamExtOffsetIndex = 0x00,
                IoType01 = 0x01,
                IoType02 = 0x02,
                Const01 = 0xFE
            };
            pnDevice.ModuleInformations.Add(headStationInfo);

            // The extra byte after the data is its status byte, so each data area takes its length
            // plus one.
            localInputDataFrameOffset    += (ushort)(dataLengthIn + 1);
            globalInputDataFrameOffset   += (ushort)(dataLengthIn + 1);
            localOutputDataFrameOffset   += 1;
            globalOutputDataFrameOffset  += 1;

            return headStationInfo;
        }

        /// <summary>
        /// Mirror image of CreateSimpleInputObject: the data object goes to the output API and the
        /// IOCS to the input API. The I/O address gets 0x8000 added. Output offsets grow by data
        /// length plus one and input offsets by one.
        /// </summary>
        private static VPSdb2003ModuleInformation CreateSimpleOutputObject(IVPPnDevice pnDevice, int subSlotNumber, VPSdb2003IoDataApi inputApi, VPSdb2003IoDataApi outputApi, ref ushort localInputDataFrameOffset, ref ushort localOutputDataFrameOffset, ref ushort globalInputDataFrameOffset, ref ushort globalOutputDataFrameOffset)
        {
            var dataObject = new VPSdb2003IoDataObject
            {
                SlotNumber       = pnDevice.SlotNumber,
                SubSlotNumber    = (ushort)subSlotNumber,
                FrameOffsetStart = localOutputDataFrameOffset
            };
            outputApi.DataObjects.Add(dataObject);
            
            dataObject = new VPSdb2003IoDataObject
            {
                SlotNumber = pnDevice.SlotNumber,
                SubSlotNumber = (ushort)subSlotNumber,
                FrameOffsetStart = localInputDataFrameOffset
            };
            inputApi.IoCs.Add(dataObject);
            
            // Matches the device submodule whose child slot equals the subslot. Without a match
            // the device's output byte count and start address are used.
            var ownerModule   = pnDevice.SubModules.FirstOrDefault(s => s.ChildSlot == subSlotNumber) as IVPElementIo;
            var dataLengthOut = (ushort)(ownerModule?.ByteSizeOutput ?? pnDevice.CountOfOutputBytes);
            
            var headStationInfo = new VPSdb2003ModuleInformation
            {
                SlotNumber = pnDevice.SlotNumber,
                SubSlotNumber = (ushort)subSlotNumber,
                DataLength = dataLengthOut,
                IoAddress = (ushort)((ownerModule?.OutputStartAdress ?? pnDevice.OutputStartAddress) + 0x8000),
                SlotIdentifier01 = 0x01,
                SlotIdentifier02 = 0x01,
                DiagnosticAddress = globalOutputDataFrameOffset,
                FrameOffsetEnd = (ushort)(globalOutputDataFrameOffset + pnDevice.CountOfOutputBytes),
                FrameOffsetPsCs = globalInputDataFrameOffset,
                ParameterOffsetInParameterBlock = 0x0000,
                ParamExtOffsetIndex = 0x01,
                IoType01 = 0x02,
                IoType02 = 0x01,
                Const01 = 0xFE,
                Const03 = 0x00,
            };
            
            pnDevice.ModuleInformations.Add(headStationInfo);
                       
            // Example: 2 output bytes move the output offsets from 6 to 9 and the input offsets by
            // 1.
            localOutputDataFrameOffset  += (ushort)(dataLengthOut + 1);
            globalOutputDataFrameOffset += (ushort)(dataLengthOut + 1);
            localInputDataFrameOffset   += 1;
            globalInputDataFrameOffset  += 1;

            return headStationInfo;
        }

        /// <summary>
        /// Adds one entry for the module's main submodule, then lays out each of its submodules.
        /// The main entry takes no frame space, so only the submodule calls move the offsets.
        /// </summary>
        private static void CreateModule(IVPPnDevice pnDevice,
                                         IVPPnDeviceModule pnDeviceModule,
                                         VPSdb2003IoDataCrSetting inputIoSettings,
                                         VPSdb2003IoDataCrSetting outputIoSettings,
                                         ref ushort localInputDataFrameOffset,
                                         ref ushort localOutputDataFrameOffset,
                                         ref ushort globalInputDataFrameOffset,
                                         ref ushort globalOutputDataFrameOffset)
        {
            var mainSubmodule = pnDeviceModule.MainSubmodule;
            // A main submodule with no data and diagnostic address 0 gets no entry; a NoDataModule
            // with a diagnostic address is handled like an input module.
            if (mainSubmodule != null && (mainSubmodule.IoType != EVPPnDeviceModuleIoTypes.NoDataModule || mainSubmodule.DiagnosticAddress != 0))
            {
                switch (mainSubmodule.IoType)
                {
                    case EVPPnDeviceModuleIoTypes.NoDataModule:
                    case EVPPnDeviceModuleIoTypes.InputModule:
                        AddInputModuleInformation(pnDevice, pnDeviceModule, mainSubmodule, false);
                        break;
                    case EVPPnDeviceModuleIoTypes.OutputModule:
                        AddOutputModuleInformation(pnDevice, pnDeviceModule, mainSubmodule, false);
                        break;
                    case EVPPnDeviceModuleIoTypes.InOutputModule:
                        // An in/out module is entered under its lower start address; with equal
                        // addresses it is entered as input.
                        if (mainSubmodule.InputStartAdress <= mainSubmodule.OutputStartAdress)
                        {
                            AddInputModuleInformation(pnDevice, pnDeviceModule, mainSubmodule, false);
                        }
                        else
                        {
                            AddOutputModuleInformation(pnDevice, pnDeviceModule, mainSubmodule, false);
                        }
                        break;
                }
            }

            // Submodules are laid out in list order, and the offsets continue from the head
            // station or the previous module.
            foreach (var submodule in pnDeviceModule.SubModules)
            {
                CreateSubmodule(pnDevice, pnDeviceModule, submodule, inputIoSettings, outputIoSettings, ref localInputDataFrameOffset, ref localOutputDataFrameOffset, ref globalInputDataFrameOffset, ref globalOutputDataFrameOffset);
            }
        }        

        /// <summary>
        /// Dispatches one submodule by its I/O type. Each side first creates its data objects at
        /// the current offsets, then moves the offsets past them. For in/out submodules the input
        /// side is always done first, which GenerateOutputIoObjects relies on when placing its
        /// entry. The diagnostic flag is local to this call and links the two sides.
        /// </summary>
        private static void CreateSubmodule(IVPPnDevice pnDevice,
                                            IVPPnDeviceModule pnDeviceModule,
                                            IVPPnDeviceSubmodule pnDeviceSubmodule,
                                            VPSdb2003IoDataCrSetting inputIoSettings,
                                            VPSdb2003IoDataCrSetting outputIoSettings,
                                            ref ushort localInputDataFrameOffset,
                                            ref ushort localOutputDataFrameOffset,
                                            ref ushort globalInputDataFrameOffset,
                                            ref ushort globalOutputDataFrameOffset)
        {
            var isDiagnosticAddress = false;

            switch (pnDeviceSubmodule.IoType)
            {
                case EVPPnDeviceModuleIoTypes.NoDataModule:
                case EVPPnDeviceModuleIoTypes.InputModule:
                    // die Schnittstellen handle ich extra ab
                    if (pnDeviceSubmodule.IoType == EVPPnDeviceModuleIoTypes.NoDataModule && (pnDeviceSubmodule.ByteSizeInput != 0 || pnDeviceSubmodule.ByteSizeOutput != 0))
                    {
                        // Such submodules get no entries and take no frame space.
                        return;
                    }

                    GenerateInputIoObjects(pnDevice, pnDeviceModule, pnDeviceSubmodule, inputIoSettings, outputIoSettings, ref isDiagnosticAddress, ref localInputDataFrameOffset, ref localOutputDataFrameOffset, ref globalInputDataFrameOffset, ref globalOutputDataFrameOffset);
                    SetInputAdresses(ref localInputDataFrameOffset, ref localOutputDataFrameOffset, pnDeviceSubmodule, ref globalInputDataFrameOffset, ref globalOutputDataFrameOffset);
                    break;

                case EVPPnDeviceModuleIoTypes.OutputModule:
                    GenerateOutputIoObjects(pnDevice, pnDeviceModule, pnDeviceSubmodule, inputIoSettings, outputIoSettings, ref isDiagnosticAddress, ref localInputDataFrameOffset, ref localOutputDataFrameOffset, ref globalInputDataFrameOffset, ref globalOutputDataFrameOffset);
                    SetOutputAdresses(ref localInputDataFrameOffset, ref localOutputDataFrameOffset, pnDeviceSubmodule, ref globalInputDataFrameOffset, ref globalOutputDataFrameOffset);
                    break;

                case EVPPnDeviceModuleIoTypes.InOutputModule:
                    // The input is generated and the offsets moved before the output is generated.
                    // The output objects therefore start after the input data and status byte.
                    GenerateInputIoObjects(pnDevice, pnDeviceModule, pnDeviceSubmodule, inputIoSettings, outputIoSettings, ref isDiagnosticAddress, ref localInputDataFrameOffset, ref localOutputDataFrameOffset, ref globalInputDataFrameOffset, ref globalOutputDataFrameOffset);
                    SetInputAdresses(ref localInputDataFrameOffset, ref localOutputDataFrameOffset, pnDeviceSubmodule, ref globalInputDataFrameOffset, ref globalOutputDataFrameOffset);

                    GenerateOutputIoObjects(pnDevice, pnDeviceModule, pnDeviceSubmodule, inputIoSettings, outputIoSettings, ref isDiagnosticAddress, ref localInputDataFrameOffset, ref localOutputDataFrameOffset, ref globalInputDataFrameOffset, ref globalOutputDataFrameOffset);
                    SetOutputAdresses(ref localInputDataFrameOffset, ref localOutputDataFrameOffset, pnDeviceSubmodule, ref globalInputDataFrameOffset, ref globalOutputDataFrameOffset);
                    break;
            }
        }

        /// <summary>
        /// Moves the input offsets by the submodule's input byte size plus one status byte, and the
        /// output offsets by one consumer status byte. The running totals grow by the same amounts.
        /// Example: 4 input bytes with device offsets 10/3 give 15/4.
        /// </summary>
        private static void SetInputAdresses(ref ushort localInputDataFrameOffset,
                                             ref ushort localOutputDataFrameOffset,
                                             IVPPnDeviceSubmodule pnDeviceSubmodule,
                                             ref ushort globalInputDataFrameOffset,
                                             ref ushort globalOutputDataFrameOffset)
        {
            var oldInputOffset = localInputDataFrameOffset;
            var oldOutputOffset = localOutputDataFrameOffset;
            // Runs for NoDataModule submodules as well, where an input size of 0 still takes one
            // byte on each side.
            localInputDataFrameOffset = (ushort)(localInputDataFrameOffset + (pnDeviceSubmodule.ByteSizeInput + 1));  //ist aussen
            localOutputDataFrameOffset = (ushort)(localOutputDataFrameOffset + 1);//ist aussen

            // The running totals move by the same difference as the device offsets, so the two
            // pairs stay in step.
            globalInputDataFrameOffset = (ushort)(globalInputDataFrameOffset + (localInputDataFrameOffset - oldInputOffset));
            globalOutputDataFrameOffset = (ushort)(globalOutputDataFrameOffset + (localOutputDataFrameOffset - oldOutputOffset));
        }

        /// <summary>
        /// Counterpart of SetInputAdresses: output moves by the output byte size plus one, and
        /// input by one. Example: 2 output bytes with device offsets 15/4 give 16/7.
        /// </summary>
        private static void SetOutputAdresses(ref ushort localInputDataFrameOffset,
                                              ref ushort localOutputDataFrameOffset,
                                              IVPPnDeviceSubmodule pnDeviceSubmodule,
                                              ref ushort globalInputDataFrameOffset,
                                              ref ushort globalOutputDataFrameOffset)
        {
            var oldInputOffset = localInputDataFrameOffset;
            var oldOutputOffset = localOutputDataFrameOffset;
            localOutputDataFrameOffset = (ushort)(localOutputDataFrameOffset + (pnDeviceSubmodule.ByteSizeOutput + 1));//ist aussen
            localInputDataFrameOffset = (ushort)(localInputDataFrameOffset + 1);//ist aussen

            globalInputDataFrameOffset = (ushort)(globalInputDataFrameOffset + (localInputDataFrameOffset - oldInputOffset));
            globalOutputDataFrameOffset = (ushort)(globalOutputDataFrameOffset + (localOutputDataFrameOffset - oldOutputOffset));
        }

        /// <summary>
        /// Adds a module-level entry for an input or data-less main submodule. It has no frame
        /// offsets or data length. Every call in this class passes false for the offset flag.
        /// </summary>
        private static void AddInputModuleInformation(IVPPnDevice pnDevice, IVPPnDeviceModule pnDeviceModule, IVPPnDeviceSubmodule mainSubmodule, bool offsetToParmetersInParameterBlockZero)
        {
            // With no input and no output bytes, the diagnostic address is used instead of the
            // input start address.
            var ioAddress = (ushort)(mainSubmodule.ByteSizeInput == 0 && mainSubmodule.ByteSizeOutput == 0 ? mainSubmodule.DiagnosticAddress : mainSubmodule.InputStartAdress);
            var pnDeviceModuleInfo = new VPSdb2003ModuleInformation
            {
                SlotNumber                      = (ushort) pnDeviceModule.Slot,
                IoAddress                       = ioAddress,
                TpaNoProfinet                   = pnDeviceModule.TpaNumber,
                OffsetToParmetersInParameterBlockZero = offsetToParmetersInParameterBlockZero,
            };

            pnDevice.ModuleInformations.Add(pnDeviceModuleInfo);
        }

        /// <summary>
        /// Adds a module-level entry for an output main submodule, with the I/O address raised by
        /// 0x8000 and the I/O type bytes in output order.
        /// </summary>
        private static void AddOutputModuleInformation(IVPPnDevice pnDevice, IVPPnDeviceModule pnDeviceModule, IVPPnDeviceSubmodule mainSubmodule, bool offsetToParmetersInParameterBlockZero)
        {
            // Here the choice depends on the submodule's IsDiagnosticAddress flag, not on its byte
            // sizes as on the input side.
            var ioAddress = (ushort)(mainSubmodule.IsDiagnosticAddress ? mainSubmodule.DiagnosticAddress : mainSubmodule.OutputStartAdress);
            var pnDeviceModuleInfo = new VPSdb2003ModuleInformation
            {
                SlotNumber                      = (ushort) pnDeviceModule.Slot,
                IoAddress                       = (ushort) (ioAddress + 0x8000),
                TpaNoProfinet                   = pnDeviceModule.TpaNumber,
                OffsetToParmetersInParameterBlockZero = offsetToParmetersInParameterBlockZero,
                IoType02                        = 0x01,
                IoType01                        = 0x02,
            };

            pnDevice.ModuleInformations.Add(pnDeviceModuleInfo);
        }

        /// <summary>
        /// Creates the input-side entries for one submodule when its GSDML data has input data or
        /// no data at all. An input data object and an output IOCS are placed at the device
        /// offsets, and one module entry is added. These offsets are not moved here; the caller
        /// moves them afterwards with SetInputAdresses.
        /// </summary>
        private static void GenerateInputIoObjects(IVPPnDevice pnDevice,
                                                   IVPPnDeviceModule pnDeviceModule,
                                                   IVPPnDeviceSubmodule pnDeviceSubmodule,
                                                   VPSdb2003IoDataCrSetting inputIoSettings,
                                                   VPSdb2003IoDataCrSetting outputIoSettings,
                                                   ref bool isDiagnosticAddress,
                                                   ref ushort localInputDataFrameOffset,
                                                   ref ushort localOutputDataFrameOffset,
                                                   ref ushort globalInputDataFrameOffset,
                                                   ref ushort globalOutputDataFrameOffset)
        {
            const ushort ioType01 = 0x01;
            const ushort ioType02 = 0x02;

            // Data objects are sorted into API entries by the GSDML submodule's API number, on
            // both CR settings.
            var inputApi  = inputIoSettings.GetApi(pnDeviceSubmodule.GsdmlSubModule.Api);
            var outputApi = outputIoSettings.GetApi(pnDeviceSubmodule.GsdmlSubModule.Api);

            var submodule = pnDeviceSubmodule.GsdmlSubModule;

            // Submodules with only output data skip the input side completely.
            if (submodule.HasInputIoData() || (submodule.InputIoDataLength == 0 && submodule.OutputIoDataLength == 0))
            {
                var inputDataObject = new VPSdb2003IoDataObject
                {
                    SlotNumber = (ushort) (pnDeviceModule?.Slot ?? pnDevice.SlotNumber),
                    SubSlotNumber = (ushort) pnDeviceSubmodule.ChildSlot,
                    FrameOffsetStart = localInputDataFrameOffset
                };

                var pnDeviceModuleInfo = new VPSdb2003ModuleInformation()
                {
                    ModelObject = pnDeviceSubmodule
                };
                pnDeviceModuleInfo.SlotNumber = (ushort) (pnDeviceModule?.Slot ?? pnDevice.SlotNumber);
                pnDeviceModuleInfo.SubSlotNumber = (ushort) pnDeviceSubmodule.ChildSlot;
                pnDeviceModuleInfo.IoAddress = (ushort) pnDeviceSubmodule.DiagnosticAddress;
                pnDeviceModuleInfo.IoType01 = ioType01;
                pnDeviceModuleInfo.IoType02 = ioType02;
                pnDeviceModuleInfo.SlotIdentifier01 = 1;
                pnDeviceModuleInfo.SlotIdentifier02 = 1;
                // Without an owning module, the TPA number comes from the bus component two
                // ownership levels above the submodule, or 0 if that cast gives null.
                pnDeviceModuleInfo.TpaNoProfinet = pnDeviceModule?.TpaNumber ?? ((VPBusComponent)((IVPItem)pnDeviceSubmodule).ItemOwner.ItemOwner)?.TpaNumber ?? 0;

                inputDataObject.SubSlotNumber = (ushort)pnDeviceSubmodule.ChildSlot;

                pnDeviceModuleInfo.SubSlotNumber = inputDataObject.SubSlotNumber;

                inputApi.DataObjects.Add(inputDataObject);

                var outputDataObject = new VPSdb2003IoDataObject
                {
                    SlotNumber = inputDataObject.SlotNumber,
                    SubSlotNumber = inputDataObject.SubSlotNumber,
                    FrameOffsetStart = localOutputDataFrameOffset
                };

                outputApi.IoCs.Add(outputDataObject);

                // With input data the entry gets the input address, the length and the running
                // offsets, where FrameOffsetEnd = start + input bytes. Example: start 20, 4 bytes
                // gives end 24 and a status offset at the running output total.
                if (submodule.HasInputIoData())
                {
                    pnDeviceModuleInfo.IoAddress = (ushort)pnDeviceSubmodule.InputStartAdress;
                    pnDeviceModuleInfo.DataLength = (ushort)pnDeviceSubmodule.ByteSizeInput;

                    pnDeviceModuleInfo.DiagnosticAddress = globalInputDataFrameOffset;
                    pnDeviceModuleInfo.FrameOffsetEnd = (ushort) (globalInputDataFrameOffset + pnDeviceSubmodule.ByteSizeInput);
                    pnDeviceModuleInfo.FrameOffsetPsCs = globalOutputDataFrameOffset;

                    if (isDiagnosticAddress)
                    {
                        pnDeviceModuleInfo.DiagnosticAddress += 1;
                        pnDeviceModuleInfo.FrameOffsetEnd += 1;
                        pnDeviceModuleInfo.FrameOffsetPsCs += 1;
                    }
                }

                // submodul ohne input-/output-area und diagnoseaddresse
                else if (!submodule.HasInputIoData() && submodule.InputIoDataLength == 0 && submodule.OutputIoDataLength == 0)
                {
                    pnDeviceModuleInfo.IoAddress = (ushort)pnDeviceSubmodule.DiagnosticAddress;
                    pnDeviceModuleInfo.FrameOffsetEnd = globalInputDataFrameOffset;
                    pnDeviceModuleInfo.FrameOffsetPsCs = globalOutputDataFrameOffset;
                }

                // Lengths above 2 set a second length field to 2; shorter ones keep its default.
                if (pnDeviceModuleInfo.DataLength > 2)
                {
                    pnDeviceModuleInfo.DataLength2 = 2;
                }

                // For in/out submodules this sets the parameter offset flags: the entry with the
                // lower address gets false here. The output side sets the opposite values.
                if (pnDeviceSubmodule.IoType == EVPPnDeviceModuleIoTypes.InOutputModule)
                {
                    if (pnDeviceSubmodule.InputStartAdress <= pnDeviceSubmodule.OutputStartAdress)
                    {
                        pnDeviceModuleInfo.OffsetToParmetersInParameterBlockZero = false;
                    }
                    else
                    {
                        pnDeviceModuleInfo.OffsetToParmetersInParameterBlockZero = true;
                        pnDeviceModuleInfo.ParamExtOffsetIndex = 1;
                    }
                }

                pnDevice.ModuleInformations.Add(pnDeviceModuleInfo);

                // A submodule with no GSDML data marks the rest of this CreateSubmodule call as
                // having a diagnostic address. The output side shifts its offsets by one when it
                // sees this flag.
                if (submodule.InputIoDataLength == 0 && submodule.OutputIoDataLength == 0)
                {
                    isDiagnosticAddress = true;
                }
            }
        }

        /// <summary>
        /// Creates the output-side entries for one submodule with output data. The output data
        /// object and the input IOCS are placed at the device offsets. The module entry gets the
        /// output address plus 0x8000 and the running offsets. The caller moves the offsets
        /// afterwards with SetOutputAdresses.
        /// </summary>
        private static void GenerateOutputIoObjects(IVPPnDevice pnDevice,
                                                   IVPPnDeviceModule pnDeviceModule,
                                                   IVPPnDeviceSubmodule pnDeviceSubmodule,
                                                   VPSdb2003IoDataCrSetting inputIoSettings,
                                                   VPSdb2003IoDataCrSetting outputIoSettings,
                                                   ref bool isDiagnosticAddress,
                                                   ref ushort localInputDataFrameOffset,
                                                   ref ushort localOutputDataFrameOffset,
                                                   ref ushort globalInputDataFrameOffset,
                                                   ref ushort globalOutputDataFrameOffset)
        {
            var inputApi  = inputIoSettings.GetApi(pnDeviceSubmodule.GsdmlSubModule.Api);
            var outputApi = outputIoSettings.GetApi(pnDeviceSubmodule.GsdmlSubModule.Api);

            // Submodules without output data in their GSDML description get no output-side
            // entries.
            if (pnDeviceSubmodule.GsdmlSubModule.HasOutputIoData())
            {
                var dataObject = new VPSdb2003IoDataObject
                {
                    SlotNumber = (ushort) (pnDeviceModule?.Slot ?? pnDevice.SlotNumber),
                    SubSlotNumber = (ushort)pnDeviceSubmodule.ChildSlot,
                    FrameOffsetStart = localOutputDataFrameOffset
                };
                outputApi.DataObjects.Add(dataObject);

                dataObject = new VPSdb2003IoDataObject
                {
                    SlotNumber = dataObject.SlotNumber,
                    SubSlotNumber = dataObject.SubSlotNumber,
                    FrameOffsetStart = localInputDataFrameOffset
                };
                inputApi.IoCs.Add(dataObject);

                var pnDeviceModuleInfo = new VPSdb2003ModuleInformation
                {
                    SlotNumber                      = (ushort) (pnDeviceModule?.Slot ?? pnDevice.SlotNumber),
                    SubSlotNumber                   = (ushort)pnDeviceSubmodule.ChildSlot,
                    DataLength                      = (ushort)pnDeviceSubmodule.ByteSizeOutput,
                    IoAddress                       = (ushort)(pnDeviceSubmodule.OutputStartAdress + 0x8000),
                    SlotIdentifier01                = 0x01,
                    SlotIdentifier02                = 0x01,
                    ModelObject                     = pnDeviceSubmodule,
                    ParamExtOffsetIndex             = 0x01,
                    IoType01                        = 0x02,
                    IoType02                        = 0x01,
                    Const03                         = 0x01,
                    TpaNoProfinet                   = pnDeviceModule?.TpaNumber ?? ((VPBusComponent)((IVPItem)pnDeviceSubmodule).ItemOwner.ItemOwner)?.TpaNumber ?? 0,
                    DiagnosticAddress               = globalOutputDataFrameOffset,
                    FrameOffsetEnd                  = (ushort) (globalOutputDataFrameOffset + pnDeviceSubmodule.ByteSizeOutput),
                    FrameOffsetPsCs                 = globalInputDataFrameOffset
                };

                // The +1 shift needs both the diagnostic flag and more than one submodule in the
                // owning module, or under the owning item when there is no module.
                if (((pnDeviceModule?.SubModules.Count ?? ((IVPItem)pnDeviceSubmodule).ItemOwner.SubItems.OfType<IVPPnDeviceSubmodule>().Count()) > 1) && isDiagnosticAddress)
                {
                    pnDeviceModuleInfo.DiagnosticAddress += 1;
                    pnDeviceModuleInfo.FrameOffsetEnd += 1;
                    pnDeviceModuleInfo.FrameOffsetPsCs += 1;
                }

                // For in/out submodules the entry order follows the addresses. If input is lower
                // or equal, output is appended after the input entry. Otherwise it is inserted
                // before the last entry, which on this path is the input entry just added by
                // GenerateInputIoObjects.
                if (pnDeviceSubmodule.IoType == EVPPnDeviceModuleIoTypes.InOutputModule)
                {
                    if (pnDeviceSubmodule.InputStartAdress <= pnDeviceSubmodule.OutputStartAdress)
                    {
                        pnDeviceModuleInfo.OffsetToParmetersInParameterBlockZero = true;
                        pnDevice.ModuleInformations.Add(pnDeviceModuleInfo);
                    }
                    else
                    {
                        pnDeviceModuleInfo.OffsetToParmetersInParameterBlockZero = false;
                        pnDeviceModuleInfo.ParamExtOffsetIndex = 0x00;
                        // Example: input at 20 and output at 10 gives the order output entry,
                        // input entry.
                        pnDevice.ModuleInformations.Insert(pnDevice.ModuleInformations.Count - 1, pnDeviceModuleInfo);
                    }
                }
                else
                {
                    pnDevice.ModuleInformations.Add(pnDeviceModuleInfo);
                }
            }
        }

        /// <summary>
        /// Builds a fixed block set for a virtual controller: 2002 with the master's Ethernet
        /// interface, 2004 with the configuration's connections, then 2005. When the CPU master
        /// owns a SLIO CPU slave element, that device is also laid out and gets a 2003 block. The
        /// blocks go straight to the given owner, and 2005 is appended last.
        /// </summary>
        public void CreateVirtualPnConfiguration(VPSdbManager ownerSdbManager, IVPIElemFieldbusMaster masterElement)
        {
            var sdb2002 = new VPS7SystemDataBlock2002
            {
                EthernetInterface = (IVPDeviceEthernetInterface)masterElement
            };
            // Here the numbers come from the owner given as argument, not from _ownerSdbManager,
            // and nothing is added to SystemDataBlocks.
            sdb2002.Header.BlockNumber = ownerSdbManager.GetFreeNumberOfSdbType(StartNetSdb);
            ownerSdbManager.AppendNewSystemDataBlock(sdb2002);

            var sdb3001 = new VPS7SystemDataBlock2004
            {
                Connections = ownerSdbManager.HardwareConfiguration.ConnectionManager.Connections
            };
            // Searched from one past the number just given to 2002.
            sdb3001.Header.BlockNumber = ownerSdbManager.GetFreeNumberOfSdbType((ushort)(sdb2002.Header.BlockNumber + 1));
            ownerSdbManager.AppendNewSystemDataBlock(sdb3001);

            var sdb3002 = new VPS7SystemDataBlock2005();
            sdb3002.Header.BlockNumber = ownerSdbManager.GetFreeNumberOfSdbType(StartDirectorySdb);
           
            // Returns null when the master has no owner, the owner is not a VPComponentCpuMaster,
            // or it holds no SLIO CPU slave element. Then 2005 only gets 2004 as a sub-block.
            var slioCpuDevice = SlioConfig(masterElement);

            if(slioCpuDevice != null)
            {
                if(slioCpuDevice.Modules == null ||slioCpuDevice.Modules.Count == 0)
                slioCpuDevice.Initialize();

                // A new controller is built just for this device, so the frame layout and phase
                // assignment see only this one device.
                var pnController = VPProfinetConfiguration.CreateVirtualPnController();

                // Takes the highest free input address below the input area. If the owner's
                // configuration has no VPAdressManager, the address is 0.
                pnController.DiagnosticAddress = CreateFreeDiagnosticAddress(ownerSdbManager);
                pnController.Devices = new List<IVPPnDevice> { (IVPPnDevice)slioCpuDevice };

                // Lays out the device in place: its IoDataCrSettings and ModuleInformations are
                // overwritten before the 2003 block is created from it.
                BuildConfiguration(pnController);

                // Same derivation as in CheckConfiguration: device number 1 gives 0x5001.
                var recordDataSet = 0x5001 + slioCpuDevice.DeviceNumber - 1;

                var sdb2003 = new VPS7SystemDataBlock2003(ownerSdbManager.GetFreeNumberOfSdbType(StartSlaveSdb), recordDataSet)
                                  {
                                      PnController = pnController,
                                      PnDevice = (IVPPnDevice)slioCpuDevice,
                                      Version = 0x02
                                  };
                ownerSdbManager.AppendNewSystemDataBlock(sdb2003);

                // Abhängigkeit in sdb2003 definieren
                sdb3002.SubSystemDataBlocks.Add(sdb2003);
            }

            // As in CheckConfiguration, the 2003 block comes before 2004 in the sub-block list.
            sdb3002.SubSystemDataBlocks.Add(sdb3001);

            ownerSdbManager.AppendNewSystemDataBlock(sdb3002);
        }

        /// <summary>
        /// Same block sequence as the other overload, but starting from a given virtual device
        /// element. The 2002 block gets no Ethernet interface. When the element is a SLIO CPU
        /// slave, it is initialized if needed and laid out on its own virtual controller.
        /// </summary>
        public void CreateVirtualPnConfiguration(VPSdbManager ownerSdbManager, IVPVirtualPnDeviceElement pnSlioCpuDevice)
        {
            var sdb2002 = new VPS7SystemDataBlock2002();
            sdb2002.Header.BlockNumber = ownerSdbManager.GetFreeNumberOfSdbType(StartNetSdb);
            ownerSdbManager.AppendNewSystemDataBlock(sdb2002);

            var sdb2004 = new VPS7SystemDataBlock2004
            {
                Connections = ownerSdbManager.HardwareConfiguration.ConnectionManager.Connections
            };
            sdb2004.Header.BlockNumber = ownerSdbManager.GetFreeNumberOfSdbType((ushort)(sdb2002.Header.BlockNumber + 1));
            ownerSdbManager.AppendNewSystemDataBlock(sdb2004);

            var sdb2005 = new VPS7SystemDataBlock2005();
            sdb2005.Header.BlockNumber = ownerSdbManager.GetFreeNumberOfSdbType(StartDirectorySdb);

            // Any other element type gets no 2003 block; the 2002, 2004 and 2005 blocks are still
            // created.
            var slioCpuDevice = pnSlioCpuDevice as IVPProfinetSlaveElementSlioCpu;
            if (slioCpuDevice != null)
            {
                // The access point must be set before layout, because CreateHeadStation reads its
                // default and system-defined submodules.
                if (slioCpuDevice.AccessPointItem == null)
                {
                    slioCpuDevice.Init();
                }

                if (slioCpuDevice.Modules == null || slioCpuDevice.Modules.Count == 0)
                {
                    slioCpuDevice.Initialize();
                }

                var pnController = VPProfinetConfiguration.CreateVirtualPnController();

                pnController.DiagnosticAddress = CreateFreeDiagnosticAddress(ownerSdbManager);
                pnController.Devices = new List<IVPPnDevice> { slioCpuDevice };

                BuildConfiguration(pnController);

                var recordDataSet = 0x5001 + slioCpuDevice.DeviceNumber - 1;

                var sdb2003 = new VPS7SystemDataBlock2003(ownerSdbManager.GetFreeNumberOfSdbType(StartSlaveSdb), recordDataSet)
                              {
                                  PnController = pnController,
                                  PnDevice = slioCpuDevice,
                                  Version = 0x02
                              };
                ownerSdbManager.AppendNewSystemDataBlock(sdb2003);

                sdb2005.SubSystemDataBlocks.Add(sdb2003);
            }
            
            // Abhängigkeit in sdb2003 definieren
            sdb2005.SubSystemDataBlocks.Add(sdb2004);

            ownerSdbManager.AppendNewSystemDataBlock(sdb2005);
        }

        /// <summary>
        /// Looks for the first SLIO CPU slave element among the elements of the master's owning CPU
        /// component, and returns null at each missing step.
        /// </summary>
        private static IVPProfinetSlaveElementSlioCpu SlioConfig(IVPIElemFieldbusMaster masterElement)
        {
            if (masterElement?.ItemOwner != null)
            {
                var master = masterElement.ItemOwner as VPComponentCpuMaster;
                return master?.Elements.OfType<IVPProfinetSlaveElementSlioCpu>().FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Searches the input address image downward from just below the input area for the first
        /// unused address. Example: area 2048 with 2047 and 2046 taken gives 2045. Returns 0 when
        /// no VPAdressManager is available.
        /// </summary>
        private static ushort CreateFreeDiagnosticAddress(IVPSdbManager ownerSdbManager)
        {
            var addressManager = ownerSdbManager.HardwareConfiguration?.AddressManager as VPAdressManager;
            if (addressManager == null)
                return 0;

            // Starts one below the area value and moves down one address per taken entry, so the
            // highest free address below the area is returned.
            var offset = addressManager.InputAddressArea - 1;
            while (addressManager.InputAdressImage.AdressImageEntries.ContainsKey(offset))
            {
                offset--;
            }

            return (ushort)offset;
        }

        #endregion
    }
}
