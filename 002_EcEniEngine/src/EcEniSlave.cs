using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// EtherCAT Network Information slave describer class.
    /// </summary>
    public class EcEniSlave: IDisposable
    {
        private const string FakeEsiSlaveFileName = "valvovia_fake_slave_{0}_{1}_{2}.xml";
        private const string FakeEsiSlaveVendorName = "valvovia technologies GmbH";
        private const string FakeEsiSlaveName = "valvovia_fake_slave";
        private const uint FakeEsiSlaveVendorId = 0x00004154;
        private const uint FakeEsiSlaveProductCode = 0x46616B65;

        public const uint VendorIdBeckhoff = 0x00000002;
        public const uint VendorIdOmron = 0x00000083;
        public const uint VendorIdNi = 0x000001F9;
        public const uint VendorIdKuka = 0x000060C8;

        readonly EcConfigSlave _slaveConfig;

        /// <summary>
        /// Returns the ENI configuration.
        /// </summary>
        public EcConfigSlave SlaveConfig
        {
            get { return _slaveConfig; }
        }

        public EcSlaveNode PhysicalTreeNode { get; set; }

        /// <summary>
        /// Returns the encapsulating EtherCAT device.
        /// </summary>
        public EcEniDevice Device { get; set; }

        /// <summary>
        /// Returns the EtherCAT port information.
        /// </summary>
        internal EcEniPortInfo Port { get; set; }

        public string PortPhysics => Port.BuildPhysicsString();

        /// <summary>
        /// Returns the ESI icon.
        /// </summary>
        public byte[] IconAsBytes { get; set; }

        /// <summary>
        /// Returns true if the entry is an automatically created copy link slave
        /// </summary>
        public bool LinkedCopyLinkSlave { get; internal set; }

        /// <summary>
        /// Returns true if the slave is a sub device
        /// </summary>
        public bool IsSubDevice => MainSubDevice != 0;

        /// <summary>
        /// Returns true if the slave is a sub device that is the main part of its associated device
        /// </summary>
        public bool IsMainSubDevice { get; internal set; }

        /// <summary>
        /// Returns the main device position address if the slave is a sub device
        /// </summary>
        public uint MainSubDevice { get; internal set; }

        /// <summary>
        /// Contains all the errors occured during the last call Device.AppInstance.EcXX... ENI Engline library function. 
        /// </summary>
        public List<string> EniEngineErrors { get; private set; }

        /// <summary>
        /// Returns true if slave is a root master
        /// </summary>
        public bool IsRootSlave {get; set;}

        /// <summary>
        /// Returns true if slave is the ENI configuration first trm slave.
        /// </summary>
        public bool IsFirstSlave
        {
            get { return Device.FirstSlave == this; }
        }

        /// <summary>
        /// Returns MDP modules list (MDP device only)
        /// </summary>
        public EcEniMdpModulesList MdpModulesList { get; set; }

        /// <summary>
        /// Returns MDP slot list (MDP device only)
        /// </summary>
        public EcEniMdpSlotList MdpSlotList { get; set; }

        /// <summary>
        /// Returns the features supported by the slave.
        /// </summary>
        public List<EFeature> Features { get; set; }

        /// <summary>
        /// Returns DC related slave information.
        /// </summary>
        public EcEniSlaveDc DcData { get; private set; }

        /// <summary>
        /// Returns MDP related slave information.
        /// </summary>
        public EcEniSlaveMdp MdpData { get; private set; }

        /// <summary>
        /// Returns mailbox CoE related slave information.
        /// </summary>
        public EcEniSlaveCoe CoeData { get; private set; }

        /// <summary>
        /// Returns mailbox EoE related slave information.
        /// </summary>
        public EcEniSlaveEoe EoeData { get; private set; }

        /// <summary>
        /// Returns mailbox SoE related slave information.
        /// </summary>
        public EcEniSlaveSoe SoeData { get; private set; }

        /// <summary>
        /// Returns mailbox AoE related slave information.
        /// </summary>
        public EcEniSlaveAoe AoeData { get; private set; }

        /// <summary>
        /// Returns settings related slave information.
        /// </summary>
        public EcEniSlaveSettings SettingsData { get; private set; }

        /// <summary>
        /// Returns PDO related slave information.
        /// </summary>
        public EcEniSlavePdo PdosData { get; private set; }

        /// <summary>
        /// Returns variables/constants related slave information.
        /// </summary>
        public EcEniSlaveVariables VariablesData { get; private set; }

        /// <summary>
        /// Returns XML related slave information.
        /// </summary>
        public EcEniSlaveXml XmlSlaveData { get; private set; }

        /// <summary>
        /// Returns slave on startup initialization commands,
        /// </summary>
        public List<InitCmd> InitCmds { get; private set; }

        /// <summary>
        /// Returns the patch information.
        /// </summary>
        public EcEniSlavePatch PatchData { get; private set; }

        /// <summary>
        /// Returns the (master EcEniSlave) parent slave.
        /// </summary>
        public EcEniSlave Parent
        {
            get
            {
                var parentPort = Ports.FirstOrDefault(port => port.Name == SlavePort.PortName.EPortA);
                if (parentPort == null)
                    return null;

                return parentPort.ConnectedSlave;
            }
        }

        /// <summary>
        /// Slave name.
        /// </summary>
        public string Name
        {
            get { return SlaveConfig.Settings.CustomName; }
            set
            {
                if (SlaveConfig.Settings.CustomName != value)
                {
                    SlaveConfig.Settings.CustomName = value;
                    Device.UpdateDependencies();  // Settings and increment addresses changed
                }
            }
        }

        /// <summary>
        /// Slave description <see cref="EcConfigSlaveInformation.Name"/>.
        /// </summary>
        public string Description { get { return SlaveConfig.Information.Name; } }

        /// <summary>
        /// Slave type number <see cref="EcConfigSlaveInformation.Type"/>. 
        /// </summary>
        public string Type { get { return SlaveConfig.Information.Type; } }

        /// <summary>
        /// Slave address <see cref="EcConfigSlaveSettings.PhysAddr"/>.
        /// </summary>
        public uint Address
        {
            get { return SlaveConfig.Settings.PhysAddr; }
            set
            {
                if (SlaveConfig.Settings.PhysAddr != value)
                {
                    SlaveConfig.Settings.PhysAddr = value;
                    Device.UpdateDependencies();  // Settings and increment addresses changed
                }
            }
        }

        /// <summary>
        /// Branch slave unique id <see cref="EcConfigSlaveSettings.UniqueId"/>.
        /// </summary>
        public uint UniqueId
        {
            get { return SlaveConfig.Settings.UniqueId; }
            set
            {
                if (SlaveConfig.Settings.UniqueId != value)
                {
                    SlaveConfig.Settings.UniqueId = value;
                }
            }
        }

        /// <summary>
        /// Slave auto increment address <see cref="EcConfigSlaveDependency.AutoIncrementAddress"/>.
        /// </summary>
        public int AutoIncrementAddress
        {
            get
            {
                return SlaveConfig.Dependency?.AutoIncrementAddress ?? 0;
            }
        }

        /// <summary>
        /// Slave vendor ID <see cref="EcConfigSlaveId.VendorId"/>.
        /// </summary>
        public uint VendorId { get {return SlaveConfig.Id.VendorId;}}

        /// <summary>
        /// Slave vendor name <see cref="EcConfigSlaveId.VendorName"/>.
        /// </summary>
        public string VendorName { get { return SlaveConfig.Id.VendorName; } }

        /// <summary>
        /// Slave ESI file name <see cref="EcConfigSlaveId.EsiFileName"/>.
        /// </summary>
        public string EsiFileName { get { return SlaveConfig.Id.EsiFileName; } }
        
        /// <summary>
        /// Slave Product code <see cref="EcConfigSlaveInformation.ProductCode"/>.
        /// </summary>
        public uint ProductCode { get {return SlaveConfig.Information.ProductCode;}}
        
        /// <summary>
        /// Slave Revision number <see cref="EcConfigSlaveInformation.RevisionNo"/>.
        /// </summary>
        public uint RevisionNo { get { return SlaveConfig.Information.RevisionNo ?? 0; } }

        /// <summary>
        /// Slave group Identification Value Register <see cref="EcConfigSlaveInformation.IdentificationValueRegister"/>.
        /// </summary>
        public ushort IdentificationValueRegister { get { return SlaveConfig.Information.IdentificationValueRegister; } }

        /// <summary>
        /// Returns true if the slave is a safety slave imported from a safety master InputFile
        /// </summary>
        public bool IsImportedSafetySlave { get { return SlaveConfig.Settings.IsImportedSafetySlave; } }

        /// <summary>
        /// Returns true if the Esi Filename is valid
        /// </summary>
        public bool IsEsiInfoValid {  get { return !string.IsNullOrEmpty(SlaveConfig.Id.EsiFileName); } }

        /// <summary>
        /// Returns true if the slave is a fake slave
        /// </summary>
        public bool IsFakeEsiSlave => VendorId == FakeEsiSlaveVendorId && ProductCode == FakeEsiSlaveProductCode;

        /// <summary>
        /// Returns the ESI database vendor specific information.
        /// </summary>
        public XmlDocument VendorSpecific{get {return SlaveConfig.Information.VendorSpecific;}}

        internal EcEniPhysicalSlaveNode PhysicalSlaveNode
        {
            get { return PhysicalTreeNode as EcEniPhysicalSlaveNode; }
        }

        readonly IList<ParentLink> _parentLinks;
        ParentLink _selectedParentLink;
        bool _parentLinksAreDirty;
        
        public IList<ParentLink> ParentLinks
        {
            get
            {
                // The links are rebuilt lazily on first read after OnUpdateDependency marked them
                // dirty. The flag is cleared before the rebuild so that reads during the rebuild
                // do not start it again.
                if (_parentLinksAreDirty)
                {
                    _parentLinksAreDirty = false;
                    BuildAllPossibleLinks();
                }

                return _parentLinks;
            }
        }

        public ParentLink SelectedParentLink
        {
            get
            {
                if (_parentLinksAreDirty)
                {
                    _parentLinksAreDirty = false;
                    BuildAllPossibleLinks();
                }

                return _selectedParentLink;
            }
        }
		
		List<SlavePort> _ports;

        public ReadOnlyCollection<SlavePort> Ports
        {
            get
            {
                // Built once and cached. ParsePortPhysics clears the cache so the list is built
                // again after the port physics change.
                if (_ports == null)
                {
                    List<SlavePort> ports = new List<SlavePort>();
                    int idx = 0;

                    // Only the input physics types listed here add input port A. With any other
                    // input physics the slave has no input port, and Parent returns null.
                    switch (Port.InPhysics)
                    {
                        case EcEniPortPhysics.EEbus:
                            ports.Add(new SlavePort() { IsOutput = false, Name = SlavePort.PortName.EPortA, Type = SlavePort.PortType.EEbus, Index = idx++ });
                            break;
                        case EcEniPortPhysics.EEthernet:
                            ports.Add(new SlavePort() { IsOutput = false, Name = SlavePort.PortName.EPortA, Type = SlavePort.PortType.EEthernet, Index = idx++ });
                            break;
                        case EcEniPortPhysics.EBackplane:
                            ports.Add(new SlavePort() { IsOutput = false, Name = SlavePort.PortName.EPortA, Type = SlavePort.PortType.EBackplane, Index = idx++ });
	                        break;
                        case EcEniPortPhysics.EHotConnect:
                            ports.Add(new SlavePort() { IsOutput = false, Name = SlavePort.PortName.EPortA, Type = SlavePort.PortType.EHotConnect, Index = idx++ });
                            break;
                    }

                    // Output ports are added only for physics that are in use, but Index still
                    // counts every slot tried, so indexes can have gaps.
                    for (int i = 0; i < 3; ++i)
                    {
                        SlavePort port = new SlavePort() { IsOutput = true, Name = SlavePort.PortName.EPortUndef, Type = SlavePort.PortType.EUnused, Index = idx++ };
                        EcEniPort portName = EcEniPortInfo.ToOutName(i);
                        port.Name = SlavePort.FromEcEniPort(portName);
                        EcEniPortPhysics physics = Port.GetPhysics(portName);

                        switch (physics)
                        {
                            case EcEniPortPhysics.EEbus:
                                port.Type = SlavePort.PortType.EEbus;
                                break;
                            case EcEniPortPhysics.EEthernet:
                                port.Type = SlavePort.PortType.EEthernet;
                                break;
                            case EcEniPortPhysics.EBackplane:
                                port.Type = SlavePort.PortType.EBackplane;
	                            break;
                            case EcEniPortPhysics.EHotConnect:
                                port.Type = SlavePort.PortType.EHotConnect;
                                break;
                        }

                        if (port.Type != SlavePort.PortType.EUnused)
                            ports.Add(port);
                    }

                    // MDP devices get an extra backplane output port after the regular outputs.
                    if (IsSupported(EFeature.EMdp))
                    {
                        ports.Add(new SlavePort() { IsOutput = true, Name = SlavePort.PortName.EPortBackplane, Type = SlavePort.PortType.EBackplane, Index = idx });
                    }

                    _ports = ports;
                }

                return _ports.AsReadOnly();
            }
        }



        /// <summary>
        /// Creates <see cref="EcEniSlave"/> object.
        /// </summary>
        /// <param name="device"><see cref="EcEniDevice">Encapsulating device</see> object.</param>
        /// <param name="parent">Parent <see cref="EcEniSlave">slave</see> object.</param>
        /// <param name="cfg">Configuration <see cref="EcConfigSlave">slave</see> object.</param>
        /// <remarks>Use <see cref="EcEniSlave.CreateSlave(EcEniDevice, uint, uint, uint)"/> and <see cref="EcEniSlave.CreateFakeSlave"/> static methods for the general purpose use.</remarks>
        internal EcEniSlave(EcEniDevice device, EcEniSlave parent, EcConfigSlave cfg)
        {
            // If the assertion fails, the constructor returns early and leaves all members null.
            if (EcResources.Logger.InternalError.AssertArgument(
                device != null, "EcEniSlave: device is null."))
                return;

            EniEngineErrors = new List<string>();
            _parentLinks = new List<ParentLink>();
            Device = device;
            Port = new EcEniPortInfo();
            PhysicalTreeNode = new EcEniPhysicalSlaveNode(this, parent == null ? null : parent.PhysicalTreeNode);
            // A null configuration is replaced by an empty one for the device. The placeholder and
            // catalogue creators then fill it in.
            _slaveConfig = cfg ?? new EcConfigSlave(device.ConfigDevice);
            Features = new List<EFeature>();
            InitCmds = new List<InitCmd>();
            PatchData = new EcEniSlavePatch(this);

            Init();
        }

	    public void Dispose()
	    {
		    Dispose(true);
		    GC.SuppressFinalize(this);
	    }

        protected virtual void Dispose(bool disposing)
	    {
		    if (!disposing)
			    return;

            // Detaches the node from the tree so that parent and children no longer reference this
            // slave.
            if (PhysicalTreeNode != null)
            {
                PhysicalTreeNode.Children.Clear();
                PhysicalTreeNode.Parent = null;
                PhysicalTreeNode = null;
            }

            Device = null;

		    Port = null;
	    }



	    /// <summary>
        /// Generates default slave name.
        /// </summary>
        /// <remarks>The method sets the custom slave name to "Slave_[address]".</remarks>
        public void GenerateDefaultSlaveName()
        {
            SlaveConfig.Settings.CustomName = string.Format("Slave_{0:D3}", SlaveConfig.Settings.PhysAddr);
        }

        /// <summary>
        /// Returns the type string followed by slaves address.
        /// </summary>
        public override string ToString()
        {
            return SlaveConfig.Information.Type + " [" + SlaveConfig.Settings.PhysAddr + "]";
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Init()
        {
            EcInfoSlave info = SlaveConfig.Information;
            // This MDP setup is also done by ReloadEsiDefaults when a new ESI file is assigned.
            if (info.MdpSupported)
            {
                MdpModulesList = new EcEniMdpModulesList(info.Modules, info.Slots);
                MdpSlotList = new EcEniMdpSlotList(this);
            }

            // This check comes after SlaveConfig.Information has already been read above.
            if (SlaveConfig == null)
                return;

            if (SlaveConfig.Information.MdpSupported)
            {
                Features.Add(EFeature.EMdp);

                switch (SlaveConfig.Information.MdpSupportType)
                {
                    case EcInfoSlave.EMdpSupportType.EAnyWithAny:
                        Features.Add(EFeature.EMdpAnyWithAny);
                        break;
                }

                if (SlaveConfig.Information.HasSafetyParaMapping)
                {
                    Features.Add(EFeature.EMdpSafetyParaMapping);
                }
            }

            // The dependency must be current before the data objects below are created from it.
            SlaveConfig.UpdateDependency();

            SettingsData = EcEniSlaveSettings.Create(this);
            DcData = EcEniSlaveDc.Create(this);
            MdpData = EcEniSlaveMdp.Create(this);
            CoeData = EcEniSlaveCoe.Create(this);
            EoeData = EcEniSlaveEoe.Create(this);
            SoeData = EcEniSlaveSoe.Create(this);
            AoeData = EcEniSlaveAoe.Create(this);
            PdosData = EcEniSlavePdo.Create(this);
            VariablesData = EcEniSlaveVariables.Create(this);

	        if (EcEniEngineDefaults.EnableXmlSlaveSupport)
		        XmlSlaveData = EcEniSlaveXml.Create(this);
	        
			if (SlaveConfig.Information != null)
            {
                if (SlaveConfig.Information.Eeprom != null
                    && SlaveConfig.Information.Eeprom.BootStrap != null)
                {
                    Features.Add(EFeature.EBootstrap);
                }

                if (SlaveConfig.Information.Mailbox != null
                    && SlaveConfig.Information.Mailbox.FoE != null)
                {
                    Features.Add(EFeature.EFoe);
                }
            }

            // Init adds to Features without clearing the list, so calling it again can leave
            // duplicate entries. IsSupported is not affected by duplicates.
            OnUpdateDependency();
        }

        /// <summary>
        /// Updates the dependency.
        /// </summary>
        public bool UpdateDependency()
        {
            if (SlaveConfig.Dependency == null || SlaveConfig.Dependency.ProcessImage == null)
                return false;

            SlaveConfig.UpdateDependency();
            OnUpdateDependency();

            return true;
        }

        /// <summary>
        /// Handles the main methods after slave dependency has been changed.
        /// </summary>
        public void OnUpdateDependency()
        {
            // InitCmds is rebuilt from the dependency on each call. Feature-specific data is read
            // only for features in Features.
            SettingsData.Read();

            InitCmds.Clear();
            foreach (var cmd in SlaveConfig.Dependency.InitCommands)
            {
                InitCmd initCmd = new InitCmd();
                initCmd.Comment = cmd.Comment;
                foreach (var transition in cmd.Transition)
                    initCmd.Transition.Add((EcEniSlaveInitCmd.ETransition)transition);
                initCmd.Retries = cmd.Retries;
                initCmd.Addr = cmd.Addr;
                initCmd.Ado = cmd.Ado;
                initCmd.Adp = cmd.Adp;
                initCmd.Cmd = (ECommandType)cmd.Cmd;
                initCmd.Cnt = cmd.Cnt;
                initCmd.Data = cmd.Data;
                initCmd.DataLength = cmd.DataLength;
                initCmd.Requires = (ERequiresType)cmd.Requires;
                initCmd.Timeout = cmd.Timeout;
                InitCmds.Add(initCmd);
            }

            if (IsSupported(EFeature.EDc))
                DcData.Read();

            if (IsSupported(EFeature.EMdp))
                MdpData.Read();

            if (IsSupported(EFeature.ECoe))
                CoeData.Read();

            if (IsSupported(EFeature.EEoe))
                EoeData.Read();

            if (IsSupported(EFeature.ESoe))
                SoeData.Read();

            if (IsSupported(EFeature.EAoe))
                AoeData.Read();

            PdosData.Read();
            VariablesData.Read();

	        if (EcEniEngineDefaults.EnableXmlSlaveSupport)
		        XmlSlaveData.Read();

            // Marks the parent links as dirty so they are rebuilt on the next read of ParentLinks
            // or SelectedParentLink.
            _parentLinksAreDirty = true;
        }

        internal static EcEniSlave CreateSlave(EcEniDevice device, EcConfigSlave cfgSlave)
        {
            EcEniSlave newSlave;

            newSlave = new EcEniSlave(device, null, cfgSlave);

            // A configuration with no ESI file name is replaced by a fresh catalogue lookup on its
            // ids, and the slave built above is dropped.
            if (string.IsNullOrEmpty(newSlave.SlaveConfig.Id.EsiFileName))
            {
                return CreateSlave(device, cfgSlave.Id.VendorId, cfgSlave.Information.ProductCode, cfgSlave.Information.RevisionNo ?? 0, false);
            }

            newSlave.Port.Parse(cfgSlave.Information.Physics);
            newSlave.SlaveConfig.UpdateDependency();
            newSlave.Init();

            return newSlave;
        }

        /// <summary>
        /// Creates a new <see cref="EcEniSlave"/> object.
        /// </summary>
        /// <param name="device">The encapsulating EtherCAT device.</param>
        /// <param name="vendorId">The vendor id.</param>
        /// <param name="productCode">The slave product code.</param>
        /// <param name="revisionNo">The slave revision.</param>
        /// <returns>The created <see cref="EcEniSlave"/> object.</returns>
        public static EcEniSlave CreateSlave(EcEniDevice device, uint vendorId, uint productCode, uint? revisionNo, bool forTryOnly = false)
        {
            if (EcResources.Logger.InternalError.AssertArgument(
                device != null, "CreateSlave: device is null!"))
                return null;

            return CreateSlave(device, vendorId, productCode, revisionNo ?? 0, forTryOnly);
        }

        /// <summary>
        /// Creates a new <see cref="EcEniSlave"/> object.
        /// </summary>
        /// <param name="device">The encapsulating EtherCAT device.</param>
        /// <param name="deviceRow">The ESI database device row the device to be added is created from.</param>
        /// <returns>The created <see cref="EcEniSlave"/> object.</returns>
        public static EcEniSlave CreateSlave(EcEniDevice device, EcEsiManager.Device deviceRow)
        {
            if (EcResources.Logger.InternalError.AssertArgument(
                device != null, "CreateSlave: device is null!"))
                return null;
            if (EcResources.Logger.InternalError.AssertArgument(
                deviceRow != null, "CreateSlave: deviceRow is null!"))
                return null;
            EcEniSlave ecSlave = CreateSlave(device, deviceRow.VendorId,
                    deviceRow.ProductCode, deviceRow.RevisionNo, false);

            return ecSlave;
        }

        /// <summary>
        /// Creates a new <see cref="EcEniSlave"/> object.
        /// </summary>
        /// <param name="device">The encapsulating EtherCAT device.</param>
        /// <returns>The created <see cref="EcEniSlave"/> object.</returns>
        public static EcEniSlave CreateSlave(EcEniDevice device)
        {
            return new EcEniSlave(device, null, null);
        }

        internal static EcEniSlave CreateFakeSlave(EcEniDevice device, EcEniSlave orgSlave)
        {
            EcEniSlave slave = new EcEniSlave(device, orgSlave.Parent, null);

            int shift = 0;
            uint uniqueId = 0;
            char[] compareChars = orgSlave.PortPhysics.ToCharArray();

            // Packs the physics characters into one number, last character in the lowest byte and
            // each earlier character eight bits higher. For "YY" with character code c this gives
            // c + (c << 8). With more than four characters the upper ones shift out of the 32
            // bits, so only the last four characters count.
            for (int i = compareChars.Length - 1; i >= 0; --i)
            {
                uint v = Convert.ToUInt32(compareChars[i]);
                for (int j = 0; j < shift; ++j)
                    v <<= 8;

                uniqueId += v;
                shift++;
            }
            slave.Port.Parse(orgSlave.PortPhysics);
            // The placeholder file name keeps the vendor id, product code and revision of the
            // copied slave, while the vendor id and product code fields are overwritten below.
            // GenerateFakeEsiFileName must use the same format so the names match.
            slave.SlaveConfig.Id.EsiFileName = string.Format(FakeEsiSlaveFileName, orgSlave.VendorId, orgSlave.SlaveConfig.Information.ProductCode, orgSlave.SlaveConfig.Information.RevisionNo ?? 0);
            slave.SlaveConfig.Id.VendorName = FakeEsiSlaveVendorName;
            slave.SlaveConfig.Id.VendorId = FakeEsiSlaveVendorId;
            slave.SlaveConfig.Information.ProductCode = FakeEsiSlaveProductCode;
            // The packed physics value is stored as the revision number, so two placeholder slaves
            // with the same port layout get the same identity and different layouts get different
            // ones.
            slave.SlaveConfig.Information.RevisionNo = uniqueId;
            slave.SlaveConfig.Information.Type = orgSlave.SlaveConfig.Information.Type + " - FAKE";
            slave.SlaveConfig.Information.Name = FakeEsiSlaveName;
            slave.SlaveConfig.Information.Physics = orgSlave.PortPhysics;

            return slave;
        }

        // WARNING! This helper method generates the Esi file name string for slaves in fake slave mode - see method CreateFakeSlave
        internal static string GenerateFakeEsiFileName(uint vendorId, uint productCode, uint? revisionNo)
        {
            return string.Format(FakeEsiSlaveFileName, vendorId, productCode, (revisionNo ?? 0));
        }

        internal static EcEniSlave CreateSlave(EcEniDevice device, uint vendorId, uint productCode, uint revisionNo, bool forTryOnly = false)
        {
            EcEniSlave newSlave;
            bool isValidDevice = false;

            newSlave = new EcEniSlave(device, null, null);

            // Looks up the catalogue by vendor id, product code and revision. If nothing is found,
            // only those three ids are stored.
            var deviceRow = EcEsiManager.Create(device.ConfigDevice.EniEngine).FindFirstDevice(vendorId, productCode, revisionNo);
            if (deviceRow != null)
            {
                EcConfigSlaveId id = newSlave.SlaveConfig.Id;
                id.EsiFileName = EcEsiManager.Create(device.ConfigDevice.EniEngine).FindEsiFileNameByFileId(deviceRow.FileId);
                newSlave.Port.Parse(deviceRow.Physics);
                id.DeviceData = EcEsiManager.Create(device.ConfigDevice.EniEngine).HitDevice(id.EsiFileName, deviceRow.DeviceIdx);
                if (id.DeviceData != null)
                {
                    if (id.DeviceData.DeviceNode != null)
                        isValidDevice = true;
                }

                var vendorRow = deviceRow.VendorRow;
                id.VendorId = deviceRow.VendorId;
                id.VendorName = vendorRow.VendorName;

                //get device icon
                if (deviceRow.ImageId > 0)
                {
                    newSlave.IconAsBytes = deviceRow.GetImageData(deviceRow.ImageId);
                }
                else
                {
                    if (deviceRow.GroupRow != null
                        && deviceRow.GroupRow.ImageId > 0)
                    {
                        newSlave.IconAsBytes = deviceRow.GetImageData(deviceRow.GroupRow.ImageId);
                    }
                    else
                    {
                        if (deviceRow.VendorRow != null
                            && deviceRow.VendorRow.ImageId > 0)
                        {
                            newSlave.IconAsBytes = deviceRow.GetImageData(deviceRow.VendorRow.ImageId);
                        }
                    }
                }
            }
            else
            {
                newSlave.SlaveConfig.Id.VendorId = vendorId;
                newSlave.SlaveConfig.Information.ProductCode = productCode;
                newSlave.SlaveConfig.Information.RevisionNo = revisionNo;
            }

            // The station address is taken before the default name, because the name "Slave_NNN"
            // is built from it.
            newSlave.SlaveConfig.Settings.PhysAddr = device.NextStationAddress;

            if (isValidDevice)
            {
                // The shared error list is cleared before LoadEsiDefaults, so only errors from
                // that call are copied to this slave.
                device.AppInstance.EniEngineErrors.Clear();
                newSlave.SlaveConfig.LoadEsiDefaults(device.AppInstance.LanguageTag, false);
                if (device.AppInstance.EniEngineErrors.Count > 0)
                {
                    newSlave.EniEngineErrors.AddRange(device.AppInstance.EniEngineErrors);
                    device.AppInstance.EniEngineErrors.Clear();
                }
                newSlave.SlaveConfig.UpdateDependency();
                newSlave.Init();
            }
            else
            {
                // With forTryOnly set, an invalid device gives null and InvalidSlavesCounter is
                // left unchanged.
                if (forTryOnly)
                {
                    return null;
                }
                // RemoveSlaves decrements this counter for slaves whose information is not loaded.
                device.InvalidSlavesCounter++;
            }
				

            newSlave.GenerateDefaultSlaveName();
	        
            return newSlave;
        }

        /// <summary>
        /// Copies the selected group of slaves to a new position.
        /// </summary>
        /// <returns>The new <see cref="EcEniSlave"/> acts as a new group head.</returns>
        /// <remarks>The methods generate a "(Copy)" suffix for each copied slave name.</remarks>
        public EcEniSlave SlaveOpCopyEbus()
        {
            EcEniPhysicalSlaveNode phyNode = PhysicalSlaveNode;
            if (phyNode == null)
            {
                return null;
            }

            EcSlaveNode phyDstNode = PhysicalTreeNode;

            IList<EcSlaveNode> ebusChildren = phyNode.SelectEbusChildren().ToList();

            if (ebusChildren.Any() )
            {
                phyDstNode = ebusChildren.Last();
            }

            return phyNode.Copy(phyDstNode);
        }

        /// <summary>
        /// Copies the selected group of slaves to a new position.
        /// </summary>
        /// <returns>The new <see cref="EcEniSlave"/> acts as a new group head.</returns>
        /// <remarks>The methods generate a "(Copy)" suffix for each copied slave name.</remarks>
        public EcEniSlave SlaveOpCopy()
        {
            return PhysicalSlaveNode.Copy((Predicate<EcTreeNode<EcEniSlave>>)null);
        }

        /// <summary>
        /// Makes a copy of the slave.
        /// </summary>
        /// <remarks>No DC, MDP, PDOs will be copied.</remarks>
        public EcEniSlave Copy()
        {
            try
            {
                return CopyInternal();
            }
            catch (Exception)
            {
                Device.ConfigDevice.EniEngine.Notify(
                    EcEniEngineCode.EErrCopySlaveFailed,
                    SlaveConfig.Settings.PhysAddr);
            }
            return null;
        }

        private EcEniSlave CopyInternal()
        {
            // Errors are hidden during the round trip through XML and the old setting is restored
            // afterwards, also if an exception is thrown.
            var disableErrors = Device.AppInstance.HideErrors;
            Device.AppInstance.HideErrors = true;
            try
            {
            byte[] bytes = ToBytes();
            var ecSlave = FromBytes(Device, bytes);
	        if (EcEniEngineDefaults.EnableXmlSlaveSupport)
		        ecSlave.XmlSlaveData.Copy(XmlSlaveData);
           
            return ecSlave;
            }
            finally
            {
            Device.AppInstance.HideErrors = disableErrors;
            }
        }

        internal byte[] ToBytes()
        {
            var stream = new MemoryStream();
            using (XmlWriter w = XmlWriter.Create(stream))
            {
                w.WriteStartDocument();

                EcEsiConfiguration.SaveConfiguration(w, this);

                w.Flush();

                // The bytes are taken after Flush and before the writer is disposed.
                return stream.ToArray();
            }
        }

        private static EcEniSlave FromBytes(EcEniDevice device, byte[] bytes)
        {
            EcEniSlave ecSlave;
            using (XmlReader reader = XmlReader.Create(new MemoryStream(bytes)))
            {
                reader.MoveToContent();
                
                XPathDocument document = new XPathDocument(reader);
                XPathNavigator slaveNode = document.CreateNavigator();

                // The serialized form is expected to have a root element named "Slave".
                slaveNode = slaveNode.SelectSingleNode("Slave");

                ecSlave = EcEsiConfiguration.LoadConfiguration(
                    new EcSerializationInfo()
                    {
                        FileType = EcSerializationInfo.EFileType.ECustom,
                        CurrentXmlSource = "",
                        FileVersion = new Version(2, 0),
                        DeviceConfiguration = device.ConfigDevice,
                        LanguageTag = device.AppInstance.LanguageTag,
                    },
                    device, slaveNode);

                if (ecSlave == null)
                    return null;
            }
            return ecSlave;
        }

        /// <summary>
        /// Compares with another slaves.
        /// </summary>
        /// <param name="slave">Slave object.</param>
        /// <returns>True if equal; otherwise false.</returns>
        public bool Equals(EcEniSlave slave)
        {
            try
            {
                EcEniSlave slaveCopy = this.CopyInternal();
                EcEniSlave cmpSlaveCopy = slave.CopyInternal();

                // Identity and placement fields are reset on both copies so the byte comparison
                // only sees configuration content. A comparison against null ends in the catch
                // block and returns false.
                slaveCopy.UniqueId = 0;
                cmpSlaveCopy.UniqueId = 0;
                slaveCopy.Address = 0;
                cmpSlaveCopy.Address = 0;
                slaveCopy.Name = "Slave";
                cmpSlaveCopy.Name = "Slave";
                slaveCopy.SlaveConfig.Id.EsiFileName = "";
                cmpSlaveCopy.SlaveConfig.Id.EsiFileName = "";

                // PreviousPort should remain even if it does not exist in the device hierarchy
                slaveCopy.SlaveConfig.Settings.HasPreviousPort = false;
                slaveCopy.SlaveConfig.Settings.PreviousPort.PhysAddr = 0;
                slaveCopy.SlaveConfig.Settings.PreviousPort.Port = EcPortNumber.EPortUndef;
                cmpSlaveCopy.SlaveConfig.Settings.HasPreviousPort = false;
                cmpSlaveCopy.SlaveConfig.Settings.PreviousPort.PhysAddr = 0;
                cmpSlaveCopy.SlaveConfig.Settings.PreviousPort.Port = EcPortNumber.EPortUndef;

                var slaveBytes = slaveCopy.ToBytes();
                var cmpSlaveBytes = cmpSlaveCopy.ToBytes();

                return slaveBytes.SequenceEqual(cmpSlaveBytes);
            }
            catch (Exception)
            {
                Device.ConfigDevice.EniEngine.Notify(
                    EcEniEngineCode.EErrCopySlaveFailed,
                    SlaveConfig.Settings.PhysAddr);
            }
            return false;
        }

        public void AdjustGroupMemberCount()
        {
            EcConfigSlaveGroupSettings settings = SlaveConfig.Settings.GroupSettings;
            // Reduces the member count to the number of slaves in the subtree, which includes this
            // slave. A count of zero is left as it is.
            if (settings.GroupMemberCnt > 0)
            {
                List<EcEniSlave> children = new List<EcEniSlave>();
                CollectChildren(children);

                if (settings.GroupMemberCnt > children.Count)
                {
                    settings.GroupMemberCnt = (uint)children.Count;
                }
            }
        }

        public bool IsSupported(EFeature feature)
        {
            return Features.Any(f => f == feature);
        }

        void CreateStandardLinksNoOutputPorts(EcTreeNode<EcEniSlave> phyFirstChildNode, EcTreeNode<EcEniSlave> phyParentNode)
        {
            // Port 0 is used when the parent's first three children do not hold the given child.
            EcEniPort portName = EcEniPortInfo.ToOutName(0);
            for (int i = 0; i < 3; i++)
            {
                if (phyParentNode.Value.PhysicalTreeNode.Children[i] == phyFirstChildNode)
                {
                    portName = EcEniPortInfo.ToOutName(i);
                    break;
                }
            }

            ParentLink standardPl = new ParentLink()
            {
                PortName = SlavePort.FromEcEniPort(portName),
                Slave = phyParentNode.Value
            };
            _parentLinks.Add(standardPl);

            // Only set when no standard link was found before, so an earlier selection stays.
            if (_selectedParentLink == null)
            {
                _selectedParentLink = standardPl;
            }
        }


        void CreateStandardLinks(EcEniSlave thisSlave, EcTreeNode<EcEniSlave> phyThisNode, EcTreeNode<EcEniSlave> phyParentNode)
        {
            foreach (var child in Device.RootSlave.PhysicalTreeNode.Children.Where(child => child != null))
            {
                EcEniPhysicalSlaveNode physicalChildNode = child as EcEniPhysicalSlaveNode;
                if (physicalChildNode != null)
                {
                    bool thisChildFound = false;
                    int prevSlaveAutoIncAddress = 0;

                    if (!physicalChildNode.FrameProcessingOrderEnumerator.Any())
                    {
                        CreateStandardLinksNoOutputPorts(physicalChildNode, phyParentNode);
                    }
                    else
                    {
	                    // output ports are iterated by frame processing order so the first entry is the standard link

						foreach (var portTuple in physicalChildNode.FrameProcessingOrderEnumerator)
						{
							ParentLink pl = null;

		                    EcEniSlave phyChildSlave = portTuple.Node.Value;
							// The index of the output port in frame processing order doubles as
							// the index into the parent's Children list, so Children must keep one
							// slot per output port in the same order.
							int outputPortNo = (int)EcEniPortHelper.ToIdx(portTuple.Port);

							// Hack: The root slave (device 0) might not be subordinated to the physical root node
							bool isOrphanRootSlave = phyParentNode is EcToplevelSlaveNode && thisSlave == phyChildSlave;

		                    bool isStandardLink = (phyChildSlave.PhysicalTreeNode == phyParentNode || isOrphanRootSlave) &&
		                                    phyParentNode.Children[outputPortNo] == phyThisNode;

							// Until this slave is met, every port is a possible link. After it,
							// ports are skipped until the walk returns to the parent or the auto
							// increment address rises again. This keeps the slave from linking
							// into its own subtree.
							if (!thisChildFound)
		                    {
		                        thisChildFound = phyChildSlave.PhysicalTreeNode == phyThisNode;
		                        prevSlaveAutoIncAddress = phyChildSlave.SlaveConfig.Dependency.AutoIncrementAddress;
		                    }
		                    else if (phyChildSlave.PhysicalTreeNode == phyParentNode ||
		                            prevSlaveAutoIncAddress < phyChildSlave.SlaveConfig.Dependency.AutoIncrementAddress)
		                    {
		                        thisChildFound = false;
		                    }


		                    // search behind the first output port processed for a valid slave input port, but omit any subtree starting with the current slave
		                    if (!thisChildFound || isStandardLink)
		                    {
		                        // A non-standard link is offered only on a free output port of
		                        // another slave whose physics match this slave's input port A.
		                        if (isStandardLink ||
		                            (phyChildSlave.PhysicalTreeNode != phyThisNode &&
		                            phyChildSlave.Port.GetPhysics(EcEniPortInfo.ToOutName(outputPortNo)) == thisSlave.Port.PortAPhysics &&
		                            phyChildSlave.PhysicalTreeNode.Children[outputPortNo] == null))
		                        {
		                            pl = new ParentLink()
		                            {
		                                PortName = SlavePort.FromEcEniPort(EcEniPortInfo.ToOutName(outputPortNo)),
		                                Slave = isOrphanRootSlave ? Device.RootSlave : phyChildSlave
		                            };
		                            _parentLinks.Add(pl);
		                        }

		                        // The standard link is selected even when earlier candidates were
		                        // added, so it overrides any earlier choice.
		                        if (isStandardLink)
		                            _selectedParentLink = pl;
		                    }
						}
                    }

                }
            }
        }

        void BuildAllPossibleLinks()
        {
            EcEniSlave thisSlave = this;
            EcTreeNode<EcEniSlave> phyThisNode = thisSlave.PhysicalTreeNode;
            EcTreeNode<EcEniSlave> phyParentNode = phyThisNode.Parent;
            // Without a parent the list and selection keep their old contents, which are not
            // cleared.
            if (phyParentNode == null)
            {
                return;
            }
            _parentLinks.Clear();
            _selectedParentLink = null;

            // A detached Hot Connect head gets an empty link list.
            if (PhysicalSlaveNode.IsDetachedHcNode())
            {
                return;
            }
            CreateStandardLinks(thisSlave, phyThisNode, phyParentNode);
        }

        /// <summary>
        /// Change parent link from the current to the new solution.
        /// </summary>
        /// <param name="address">Address of the target slave.</param>
        /// <param name="portName">Target slave's port name.</param>
        public void OpChangeParentLink(uint address, SlavePort.PortName portName)
        {
            foreach (ParentLink pl in ParentLinks)
            {
                if (pl.Slave.Address == address && pl.PortName == portName)
                {
                    // If the target port is already used, the slave on it is moved to this
                    // slave's slot on its current parent before this slave is relinked.
                    int iOutput = (int)EcEniPortHelper.ToIdx(SlavePort.ToEcEniPort(portName));

                    // fix in case one of the output ports has a link
                    if (pl.Slave.PhysicalSlaveNode.Children[iOutput] != null)
                    {
                        if (Parent != null)
                        {
                            for (int i = 0; i < Parent.PhysicalSlaveNode.Children.Count; i++)
                            {
                                if (Parent.PhysicalSlaveNode.Children[i] != null && Parent.PhysicalSlaveNode.Children[i].Value == this)
                                {
                                    Parent.PhysicalSlaveNode.Children[i] = pl.Slave.PhysicalSlaveNode.Children[iOutput];
                                        break;
                                }
                            }
                        }
                    }

                    PhysicalSlaveNode.ChangeParentLink(SlavePort.ToEcEniPort(pl.PortName), pl.Slave);

                    Device.UpdateDependencies();
                    return;  // Settings and increment addresses changed
                }
            }
        }

        /// <summary>
        /// Searches an ESI entry with the same VendorId/ProductCode/RevisionNo and replaces several
        /// settings with the ESI entry values (if possible).
        /// </summary>
        /// <remarks>
        /// Previously applied settings like input files do persist and are not replaced by the ESI data.
        /// </remarks>
        public void ReloadEsiDefaults()
        {
            EcEniSlave slave = this;
            // The match uses vendor id, product code and revision.
            // The first matching row wins.
            var deviceRow = EcEsiManager.Create(Device.ConfigDevice.EniEngine).Devices.Device.Cast<EcEsiCacheDb.DeviceRow>().Where(
                deviceRow1 => deviceRow1.VendorId == slave.SlaveConfig.Id.VendorId &&
                deviceRow1.ProductCode == slave.SlaveConfig.Information.ProductCode &&
                deviceRow1.RevisionNo == slave.SlaveConfig.Information.RevisionNo).FirstOrDefault();
            if (deviceRow != null)
            {
                bool newEsiFile = false;
                if (string.IsNullOrEmpty(slave.SlaveConfig.Id.EsiFileName))
                {
                    newEsiFile = true;
                    slave.SlaveConfig.Id.EsiFileName = deviceRow.FileRow.FileName;
                }
                EcConfigSlaveId id = slave.SlaveConfig.Id;
                id.DeviceData = EcEsiManager.Create(Device.ConfigDevice.EniEngine).HitDevice(id.EsiFileName, deviceRow.DeviceIdx);
                if (id.DeviceData != null)
                {
                    if (id.DeviceData.DeviceNode != null)
                    {
                        slave.SlaveConfig.LoadEsiDefaults(Device.AppInstance.LanguageTag, true);

                        // The name and MDP lists are reset only when an ESI file was newly
                        // assigned here.
                        if (newEsiFile)
                        {
                            // Reset slave name, paramter, etc

                            slave.GenerateDefaultSlaveName();
                            EcInfoSlave info = slave.SlaveConfig.Information;
                            if (info.MdpSupported)
                            {
                                slave.MdpModulesList = new EcEniMdpModulesList(info.Modules, info.Slots);
                                slave.MdpSlotList = new EcEniMdpSlotList(slave);
                            }
                        }

                        slave.SlaveConfig.UpdateDependency();
                        Init();
                    }
                }
            }
        }

        public bool IsHotConnectChangable()
        {
            EcConfigHotConnectGroupSettings hcSettings = null;
            if (SlaveConfig.Settings != null && SlaveConfig.Settings.GroupSettings != null)
            {
                hcSettings = SlaveConfig.Settings.GroupSettings.HotConnectGroupSettings;
            }
            // Without Hot Connect settings, the check is whether a group can be created. With
            // settings, it is whether removal is allowed.
            if (hcSettings == null) // type == n/a or n/d
            {
                return PhysicalSlaveNode.IsHcGroupAllowed(false);
            }
            return PhysicalSlaveNode.IsHcRemovalAllowed();
        }


        public bool IsHeadOfFloatingHcGroup()
        {
            return PhysicalSlaveNode.IsDetachedHcNode();
        }

        /// <summary>
        /// Move Hot Connect device group down to the wire end
        /// </summary>
        /// <param name="detachHcNode"> true: insert HC group but leave head. </param>
        public void MoveHcGroupToEnd(bool detachHcNode)
        {
            PhysicalSlaveNode.MoveHcGroupToEnd(detachHcNode);
            Device.UpdateDependencies();
        }

        /// <summary>
        /// Removes the Hot Connect group of the slave.
        /// </summary>
        /// <param name="tryOnly">test only but do not execute the change.</param>
        /// <returns>Returns true if succeeded, otherwise for example if slaves will be removed false</returns>
        /// <remarks>
        /// This function checks that a potentially existing Hot Connect group can be removed,
        /// otherwise some links would be contradicting Hot Connect group rules.
        /// </remarks>
        public bool RemoveHcGroup(bool tryOnly)
        {
            if (PhysicalSlaveNode.RemoveHcGroup(tryOnly))
            {
                if (!tryOnly)
                {
                    Device.UpdateDependencies();
                }
                return true;
            }
            return false;
        }

        public void AddAsDetachedHcNode()
        {
            // Hangs the node directly under the root slave's node, where no port slot is reserved
            // for it.
            PhysicalTreeNode.Parent = Device.RootSlave.PhysicalTreeNode;
            Device.RootSlave.PhysicalTreeNode.Children.Add(PhysicalTreeNode);
        }

        /// <summary>
        /// Remove all group relations/settings
        /// </summary>
        public void ResetGroupSettings()
        {
            SlaveConfig.Settings.GroupSettings.Reset();
        }

        /// <summary>
        /// Remove all topology relations/settings
        /// </summary>
        public void ResetPhysicalTreeNode()
        {
            PhysicalTreeNode.Parent = null;
            for (int i = 0; i < PhysicalTreeNode.Children.Count; ++i)
                PhysicalTreeNode.Children[i] = null;
        }

        public void ResetMdpSettings()
        {
            SlaveConfig.Settings.SlotModulePairs.Clear();
        }

        public void ResetCopyLinks()
        {
            SlaveConfig.Settings.SlaveToSlaveCopyLinks.Clear();
        }

        public void ResetCopySlave()
        {
            ResetGroupSettings();
            SlaveConfig.Settings.SlotModulePairs.Clear();
            SlaveConfig.Settings.SlaveToSlaveCopyLinks.Clear();
        }

        public EcEniDevice.GroupMember GetGroupMemberData()
        {
            return Device.Groups.FirstOrDefault(g => g.HeadSlave == this);
        }

        public bool IsGroupMember()
        {
            return GetGroupMemberData() != null;
        }

        /// <summary>
        /// If a device is less than a MDP device a multiple selection is possible if the device links match to the new device.
        /// So if the select slave to append is a normal E-BUS device all new separatly added devices must have an E-BUS input port.
        /// In this way multiple device selection is not possible if the selected slave to append is a MDP device.
        /// </summary>
        public bool IsPossibleToAddMultipleDevices(EcEsiManager.Device deviceRow, string portPhysics)
        {
            EcEniPortInfo portInfo = new EcEniPortInfo();
            portInfo.Parse(portPhysics);

            if (deviceRow != null)
            {
                if (deviceRow.AggregatePhysics == null)
                {
                    // Without aggregate physics, multiple devices are allowed only if some output
                    // port has the same physics as the input port.
                    return portInfo.OutPhysics.Any(physics => physics == portInfo.InPhysics);
                }

                string physStr = deviceRow.AggregatePhysics;

                if (physStr.Length > 0)
                {
                    // Only the characters after the first one are compared with the input physics
                    // id.
                    physStr = physStr.Substring(1); // first char is MDP, so not interesting here
                    return physStr.Any(physics => physics == EcEniPortHelper.GetId(portInfo.InPhysics));
                }
            }

            return false;
        }

        public SlavePort.PortType GetPortPhysics(SlavePort.PortName name)
        {
            SlavePort port = Ports.FirstOrDefault(p => p.Name == name);
            if (port == null)
                return SlavePort.PortType.EUnused;

            return port.Type;
        }

        /// <summary>
        /// Get a predefined previous the port
        /// </summary>
        /// <param name="physAddr">The return value that contains the slave's physical address port with the predefined previous port </param>
        /// <param name="portName"> The return value that contains the slave's port name which the the predefined previous port </param>
        public bool GetPreviousPortFromConfigSettings(out uint physAddr, out SlavePort.PortName portName)
        {
            physAddr = 0;
            portName = SlavePort.PortName.EPortUndef;
            if (SlaveConfig.Settings.PreviousPort == null)
            {
                return false;
            }

            physAddr = SlaveConfig.Settings.PreviousPort.PhysAddr;
            string name = EcPortNumberHelper.GetName(SlaveConfig.Settings.PreviousPort.Port);
            portName = SlavePort.ParseShortName(name);

            return true;
        }

        /// <summary>
        /// Determines whether the input port type as ethernet.
        /// </summary>
        /// <returns><c>true</c> if the input port type is ethernet; otherwise, <c>false</c>.</returns>
        public bool IsInputPortTypeEthernet()
        {
            return Ports.FirstOrDefault(port => port.IsOutput == false && port.Type == SlavePort.PortType.EEthernet) != null;
        }

        /// <summary>
        /// Determines whether the slave's input port is an E-bus
        /// </summary>
        /// <returns> <c>true</c> if the slave's input port is E-bus; otherwise, <c>false</c> </returns>
        public bool IsInputPortTypeEbus()
        {
            return Ports.FirstOrDefault(port => port.IsOutput == false && port.Type == SlavePort.PortType.EEbus) != null;
        }

        /// <summary>
        /// Determines whether the slave's input port is a HotConnect port.
        /// </summary>
        /// <returns> <c>true</c> if the slave's input port is HotConnect; otherwise, <c>false</c> </returns>
        public bool IsInputPortTypeFastHotConnect()
        {
            return Ports.FirstOrDefault(port => port.IsOutput == false && port.Type == SlavePort.PortType.EHotConnect) != null;
        }

        /// <summary>
        /// Determines the input port type.
        /// </summary>
        /// <returns>The physical input port type.</returns>
        public SlavePort.PortType GetInputPortType()
        {
            SlavePort port = Ports.FirstOrDefault(p => p.IsOutput == false);

            if (port == null)
                return SlavePort.PortType.EUnused;

            return port.Type;
        }

        public bool AppendSlave(EcEniSlave newSlave, SlavePort.PortName port = SlavePort.PortName.EPortUndef, bool tryOnly = false)
        {
            EcEniPort ePort = SlavePort.ToEcEniPort(port);
            if (tryOnly)
            {
                return PhysicalTreeNode.CanAppend(newSlave, ePort);
            }

            if (PhysicalTreeNode.Append(newSlave, ePort))
            {
                Device.UpdateDependencies();  // Settings and increment addresses changed
                return true;
            }
            else
            {
                EcResources.Logger.InternalError.ShowAssertion(
                    String.Format("EcEniSlave.AppendSlave({0} -> {1})", (IsRootSlave) ? "MASTER" : Address.ToString(), newSlave.Address));
            }
            return false;
        }

        /// <summary>
        /// checks that the slave can be inserted before another slave
        /// </summary>
        public bool InsertSlaveBefore(EcEniSlave insertTopSlave, bool tryOnly = false)
        {
            if (tryOnly)
            {
                return PhysicalSlaveNode.CanInsertBefore(insertTopSlave);
            }

            if (PhysicalSlaveNode.InsertBefore(insertTopSlave))
            {
                Device.UpdateDependencies();  // Settings and increment addresses changed
                return true;
            }
            else
            {
                EcResources.Logger.InternalError.ShowAssertion(
                    String.Format("EcEniSlave.InsertSlaveBefore({0} -> {1})", (IsRootSlave) ? "MASTER" : Address.ToString(), insertTopSlave.Address));
            }
            return false;
        }

        public bool CanAppendSlaves()
        {
            return PhysicalTreeNode.CanAppend();
        }

        public bool AppendSlaves(List<EcEniSlave> newSlaves, SlavePort.PortName childPort)
        {
            if (PhysicalTreeNode.Append(newSlaves, SlavePort.ToEcEniPort(childPort)))
            {
                Device.UpdateDependencies();  // Settings and increment addresses changed
                return true;
            }
            return false;
        }

        public bool CanInsertAfterSlaves()
        {
            return PhysicalTreeNode.Children.Count(t => t != null) != 0;
        }

        public bool InsertAfterSlave(EcEniSlave newSlave, SlavePort.PortName childPort, bool skipUpdateDependencies = false)
        {
            List<EcEniSlave> slaves = new List<EcEniSlave>() { newSlave };

            if (PhysicalTreeNode.InsertAfter(slaves, SlavePort.ToEcEniPort(childPort)))
            {
                if (!skipUpdateDependencies)
                {
                    Device.UpdateDependencies();  // Settings and increment addresses changed
                }
                return true;
            }
            else
            {
                EcResources.Logger.InternalError.ShowAssertion(
                    String.Format("EcEniSlave.InsertAfterSlave({0} -> {1} [{2}])"
                    , (IsRootSlave) ? "MASTER": Address.ToString()
                    , newSlave
                    , SlavePort.GetPortShortName(childPort)));
            }
            return false;
        }

        private static IEnumerable<EcEniSlave> SlaveNodeListToSlaveList(IEnumerable<EcSlaveNode> nodeSlaves)
        {
            if (nodeSlaves == null)
            {
                return null;
            }
            return nodeSlaves.Select(ecSlaveNode => ecSlaveNode.Value).ToList();
        }

        public IEnumerable<EcEniSlave> GetSlaveToRemove()
        {
            return SlaveNodeListToSlaveList(PhysicalSlaveNode.SelectToBeRemoved());
        }

        /// <summary>
        /// Removes all slaves until the next virtual or EtherCAT master.
        /// </summary>
        /// <remarks>
        /// E.g. MDP or E-Bus master will be preserved.
        /// </remarks>
        public bool RemoveSlaves(bool skipUpdateDependencies = false)
        {
            if (PhysicalSlaveNode.CutUntilCompatibleOwnChild() != null)
            {

                // Run after the cut so that the slaves selected here are the ones being removed.
                List<EcEniSlave> subTreeSlaves = GetSlaveToRemove().ToList();
                foreach (EcEniSlave subTreeSlave in subTreeSlaves)
                {
                    if (!subTreeSlave.SlaveConfig.Information.InfoLoaded())
                    {
                        Device.InvalidSlavesCounter--;
                    }
                }
                Device.ResetSyncUnitsOfSlaves(subTreeSlaves, true);

                if (!skipUpdateDependencies)
                {
                    Device.UpdateDependencies();  // Settings and increment addresses changed
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves the slave with all slaves until the next virtual or EtherCAT slave.
        /// </summary>
        /// <remarks>
        /// E.g. MDP or E-Bus master will be preserved.
        /// </remarks>
        public bool MoveSlave(EcEniSlave dst, bool insert, bool skipUpdateDependencies = false)
        {
            EcEniSlave phySub = CutUntilCompatibleOwnChild();
            if (phySub == null)
            {
                return false;
            }
            if (insert ? !dst.PhysicalSlaveNode.InsertBefore(phySub) : !dst.PhysicalTreeNode.Append(phySub, EcEniPort.EPortUndef))
            {
                return false;
            }

            if (!skipUpdateDependencies)
            {
                Device.UpdateDependencies();  // Settings and increment addresses changed
            }

            return true;
        }

        public EcEniSlave CutUntilCompatibleOwnChild()
        {
            return PhysicalSlaveNode.CutUntilCompatibleOwnChild();
        }

        public bool IsCopyEbusAllowed()
        {
            return PhysicalSlaveNode.IsCopyEbusAllowed();
        }
        public bool IsHcRemovalAllowed()
        {
            return PhysicalSlaveNode.IsHcRemovalAllowed() && RemoveHcGroup(true);
        }
        public IEnumerable<EcEniSlave> SelectUntilNextGroup()
        {
            return SlaveNodeListToSlaveList(PhysicalSlaveNode.SelectUntilNextGroup());
        }
        public bool IsHcGroupAllowed()
        {
            return PhysicalSlaveNode.IsHcGroupAllowed(true);
        }

        /// <summary>
        /// Counts all end slaves of the tree hangs behind this slave
        /// </summary>
        /// <returns>returns the number of end slaves of all sub branches.</returns>
        /// <remarks>MDP devices are not counted as end slaves.</remarks>
        public int EnumerateChildren()
        {
            List<EcEniSlave> children = new List<EcEniSlave>();
            CollectChildren(children);
            return children.Count;
        }

        /// <summary>
        /// Collects recursively all end slaves of the tree hangs behind this slave
        /// </summary>
        /// <remarks>MDP devices are not added as end slaves.</remarks>
        public void CollectChildren(List<EcEniSlave> children)
        {
            EcEniSlave ecSlave = this;
            // Adds this slave itself and every non-null descendant, whatever its type.
            children.Add(ecSlave);
            foreach (EcTreeNode<EcEniSlave> child in ecSlave.PhysicalTreeNode.Children)
            {
                if (child != null)
                    child.Value.CollectChildren(children);
            }
        }

        /// <summary>
        /// Determines whether slaves are connected with MII or not.
        /// </summary>
        /// <param name="ecSlave"> slave </param>
        /// <returns>true if MII connected otherwise false</returns>
        public bool IsSlaveConnectedWithMii(EcEniSlave ecSlave)
        {
            // Child slot 2 always counts as an MII connection. Slot 1 counts only when port B is
            // Ethernet.
            if (PhysicalTreeNode.Children[2] == ecSlave.PhysicalTreeNode ||
                (Port.PortBPhysics == EcEniPortPhysics.EEthernet &&
                PhysicalTreeNode.Children[1] == ecSlave.PhysicalTreeNode))
            {
                return true;
            }
            return false;

        }

        public bool IsMemberOfGroup()
        {
            foreach (EcEniDevice.GroupMember groupMember in Device.Groups)
            {
                if (groupMember.HeadSlave == this)
                {
                    return true;
                }
                if (groupMember.Slaves.FirstOrDefault(s => s == this) != null)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsMemberOfHcGroup()
        {
            foreach (EcEniDevice.GroupMember groupMember in Device.Groups)
            {
                if (!groupMember.HcIdentificationValue.HasValue)
                {
                    continue; // skip group, not a HC group
                }

                if (groupMember.HeadSlave == this)
                {
                    return true;
                }
                if (groupMember.Slaves.FirstOrDefault(s => s == this) != null)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsHeadOfGroup()
        {
            return Device.Groups.FirstOrDefault(g => g.HeadSlave == this) != null;
        }

        public bool IsHeadOfHcGroup()
        {
            EcEniDevice.GroupMember groupMember = Device.Groups.FirstOrDefault(g => g.HeadSlave == this);
            if(groupMember != null)
            {
                return groupMember.HcIdentificationValue.HasValue;
            }
            return false;

        }

        public bool IsHeadOfSingleGroup()
        {
            EcEniDevice.GroupMember groupMember = Device.Groups.FirstOrDefault(g => g.HeadSlave == this);
            return groupMember != null && groupMember.Slaves.Count == 0;
        }

        /// <summary>
        /// A group head also counts as the last member.
        /// </summary>
        public bool IsLastOfGroup()
        {
            foreach (EcEniDevice.GroupMember groupMember in Device.Groups)
            {
                if (groupMember.HeadSlave == this)
                {
                    return true;
                }
                if (groupMember.Slaves.Count > 0 && groupMember.Slaves[groupMember.Slaves.Count - 1] == this)
                {
                    return true;
                }
            }

            return false;
        }

        public EcEniSlave GetHeadOfGroup()
        {
            foreach (EcEniDevice.GroupMember groupMember in Device.Groups)
            {
                if (groupMember.HeadSlave == this)
                {
                    return groupMember.HeadSlave;
                }
                var member = groupMember.Slaves.FirstOrDefault(s => s == this);
                if (member != null)
                {
                    return groupMember.HeadSlave;
                }
            }
            return null;
        }

        public void ParsePortPhysics(string physicsString)
        {
            Port.Parse(physicsString);

            _ports = null;
        }

        public static SlavePort.PortName PortIdxToName(int idx)
        {
            return SlavePort.FromEcEniPort(EcEniPortInfo.ToOutName(idx));
        }

        public static string BuildPortPhysicsString(byte portDescriptor)
        {
            EcEniPortInfo portInfo = new EcEniPortInfo();
            portInfo.Parse(portDescriptor);
            return portInfo.BuildPhysicsString();
        }

        public static char BuildPortPhysicsString(string physicsString, int i)
        {
            EcEniPortInfo portInfo = new EcEniPortInfo();
            portInfo.Parse(physicsString);
            // An index of 0 selects the input physics, and an index n above 0 selects output n-1.
            return EcEniPortInfo.LookupPhysicsId(i == 0 ? portInfo.InPhysics : portInfo.OutPhysics[i - 1]);
        }

        public static SlavePort.PortType GetPortPhysics(string physicsString, SlavePort.PortName port)
        {
            EcEniPortInfo portInfo = new EcEniPortInfo();
            portInfo.Parse(physicsString);

            // Output physics index 0 belongs to port D, and ports B and C use indexes 1 and 2.
            bool isInputPort = port == SlavePort.PortName.EPortA;
            bool isBackPlane = port == SlavePort.PortName.EPortD;

            if (isInputPort)
                return SlavePort.FromEcEniPort(portInfo.InPhysics);

            if (port == SlavePort.PortName.EPortB)
                return SlavePort.FromEcEniPort(portInfo.OutPhysics[1]);

            if (port == SlavePort.PortName.EPortC)
                return SlavePort.FromEcEniPort(portInfo.OutPhysics[2]);

            if (isBackPlane)
                return SlavePort.FromEcEniPort(portInfo.OutPhysics[0]);

            return SlavePort.PortType.EUnused; // Unknown port
        }

		public class ParentLink
        {
            public EcEniSlave Slave { get; set; }

            public SlavePort.PortName PortName { get; set; }
        }

        public class EcValidate
        {
            /// <summary>
            /// Validation data
            /// </summary>
            public byte[] Data { get; set; }

            /// <summary>
            /// Validation data mask
            /// </summary>
            public byte[] DataMask { get; set; }

            /// <summary>
            /// Validation data timeout
            /// </summary>
            public uint? Timeout { get; set; }
        }

		public class SlavePort
        {
            public enum PortName
            {
                /// <summary>
                /// These values are used only as names and are not port indexes. SlavePort.Index
                /// holds the index.
                /// </summary>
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

            public PortName Name { get; set; }

            public PortType Type { get; set; }

            public int Index { get; set; }

            public bool IsOutput { get; set; }

            public EcEniSlave ConnectedSlave { get; set; }

            internal EcEniPort ToEcEniPort()
            {
                return ToEcEniPort(Name);
            }

            internal static EcEniPort ToEcEniPort(PortName name)
            {
                if (name == PortName.EPortA)
                    return EcEniPort.EPortA;

                if (name == PortName.EPortB)
                    return EcEniPort.EPortB;

                if (name == PortName.EPortC)
                    return EcEniPort.EPortC;

                if (name == PortName.EPortD)
                    return EcEniPort.EPortD;

                if (name == PortName.EPortBackplane)
                    return EcEniPort.EPortBackplane;

                return EcEniPort.EPortUndef;
            }

            internal static EcEniPortPhysics ToEcEniPort(PortType type)
            {
                if (type == PortType.EEbus)
                    return EcEniPortPhysics.EEbus;

                if (type == PortType.EEthernet)
                    return EcEniPortPhysics.EEthernet;

	            if (type == PortType.EBackplane)
		            return EcEniPortPhysics.EBackplane;

                if (type == PortType.EHotConnect)
                    return EcEniPortPhysics.EHotConnect;

                return EcEniPortPhysics.EUnused;
            }

            internal static PortType FromEcEniPort(EcEniPortPhysics type)
            {
                if (type == EcEniPortPhysics.EEbus)
                    return PortType.EEbus;

                if (type == EcEniPortPhysics.EEthernet)
                    return PortType.EEthernet;

	            if (type == EcEniPortPhysics.EBackplane)
		            return PortType.EBackplane;

                if (type == EcEniPortPhysics.EHotConnect)
                    return PortType.EHotConnect;

                return PortType.EUnused;
            }

            internal static PortName FromEcEniPort(EcEniPort port)
            {
                PortName name = PortName.EPortUndef;

                if (port == EcEniPort.EPortA)
                    name = PortName.EPortA;
                else if (port == EcEniPort.EPortB)
                    name = PortName.EPortB;
                else if (port == EcEniPort.EPortC)
                    name = PortName.EPortC;
                else if (port == EcEniPort.EPortD)
                    name = PortName.EPortD;
                else if (port == EcEniPort.EPortBackplane)
                    name = PortName.EPortBackplane;

                return name;
            }
            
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
                }
                return "Undef";
            }

            public static PortName ParseShortName(string name)
            {
                PortName port = PortName.EPortUndef;
                // "MDP" is not parsed back, so it gives EPortUndef.
                switch (name)
                {
                    case "A":
                        port = PortName.EPortA;
                        break;
                    case "B":
                        port = PortName.EPortB;
                        break;
                    case "C":
                        port = PortName.EPortC;
                        break;
                    case "D":
                        port = PortName.EPortD;
                        break;
                }
                return port;
            }
            
            public static string GetPortEsiLabel(EcEniSlave slave, SlavePort port)
            {
                List<PortName> sortedPorts = new List<PortName>();
                sortedPorts.Add(PortName.EPortA);
                sortedPorts.Add(PortName.EPortB);
                sortedPorts.Add(PortName.EPortC);
                sortedPorts.Add(PortName.EPortD);

                int index = 0;

                List<SlavePort> ports = sortedPorts.Select(sortedPort => slave.Ports.FirstOrDefault(p => p.Name == sortedPort)).Where(port2 => port2 != null).ToList();

                for(int i = 0; i < ports.Count; i++)
                {
                    if (ports[i].Name == port.Name)
                    {
                        index = i;
                        break;
                    }
                }

                // A port's label is found by its position among the ports this slave has, in the
                // order A, B, C, D. If that position is outside the label list, the short name is
                // used.
                List<EcInfoSlave.Port> infoPorts = slave.SlaveConfig.Information.Ports;
                if (infoPorts != null && infoPorts.Count > index)
                {
                    return infoPorts[index].Label;
                }
                return GetPortShortName(port.Name);
            }
        }

        public class InitCmd : EcEniSlaveInitCmd
        {
            public ERequiresType Requires { get; set; }

            public ECommandType Cmd { get; set; }

            public uint? Adp { get; set; }

            public uint? Ado { get; set; }

            public uint Addr { get; set; }

            public uint DataLength { get; set; }

            public uint? Cnt { get; set; }

            public uint? Retries { get; set; }

            public uint? Timeout { get; set; }
        }

        public enum ECommandType
        {
            ENop = 0,
            EAprd = 1,
            EApwr = 2,
            EAprw = 3,
            EFprd = 4,
            EFpwr = 5,
            EFprw = 6,
            EBrd = 7,
            EBwr = 8,
            EBrw = 9,
            ELrd = 10,
            ELwr = 11,
            ELrw = 12,
            EArmw = 13,
            EFrmw = 14,
        }

        public enum EFeature
        {
            EMdp,
            EMdpAnyWithAny,
            EMdpSafetyParaMapping,
            EDc,
            EDcWithOversampling,
            EBootstrap,
            EMailBox,
            EMailBoxState,
            EChangeProcessDataMode,
            ECoe,
            ECoeSdoInfo,
            ECoeOfflineOd,
            ECoePdoUpload,
            ECoePdoConfig,
            ECoePdoAssign,
            ECoeCompleteAccess,
            ECoeDiagHistory,
            EFoe,
            EEoe,
            ESoe,
            ESoeOfflineOd,
            EAoe,
            // Named by the view models; no description sets them yet, so they read as unsupported.
            EHotConnect,
            EShortNotationPdoIndex,
            ENoShortNotationPdoIndex,
        }

        public enum ERequiresType
        {
            EUndefined = 0x0,
            EFrame = 0x1,
            ECycle = 0x2,
        }
    }
}
