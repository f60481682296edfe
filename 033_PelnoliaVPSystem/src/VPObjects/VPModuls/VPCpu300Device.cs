using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement.CatalogFilters;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPManagement.ProjectManagement;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.CpuComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi.Base;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPDocument.HwConfig;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPElements.Hmi.Base;
using Pelnolia.VPSystem.VPObjects.VPElements.MotionControl;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.VPSystem.VPTypes.Interfaces.Server;

namespace Pelnolia.VPSystem.VPObjects.VPModuls
{
    /// <summary>
    /// Define VP-Cpu300 devices
    /// </summary>
    public class VPCpu300Device : VPDevice, IVPCpuDevice
    {
        #region Fields

        /// <summary>
        /// Holds the dezentral components of the device
        /// </summary>
        private VPCpuDezentralComponents _dezentralComponents;

        /// <summary>
        /// NameChanged event handler for the cpu 300 device
        /// </summary>
        /// <param name="sender">Send Object</param>
        /// <param name="args">EventArgs</param>
        public delegate void VPCpu300NameChangedDelegate(object sender, IVPCpu300NameChangedArgs args);

        /// <summary>
        /// NameChanged event used to reset the EventHandler of the document command register
        /// </summary>
        public VPCpu300NameChangedDelegate NameChanged;

        /// <summary>
        /// Get/set property changed count
        /// </summary>
        private uint _propChangedCount;
        #endregion

        /// <summary>
        /// Register the cpu 300 device
        /// </summary>
        public static bool RegisterCreator()
        {
            // Component and element creators are registered before the device creator, so their
            // types are known to the factory before any device is built.
            VPComponentCpu.RegisterCreator();
            VPComponentCpuMaster.RegisterCreator();
            VPComponentCp.RegisterCreator();
            VPComponentIo.RegisterCreator();
            VPComponentIm.RegisterCreator();
            VPVBusMasterComponent.RegisterCreator();
            VPVBusSlaveComponent.RegisterCreator();
            VPVBusMasterElement.RegisterCreator();
            VPVBusSlaveElement.RegisterCreator();
            VPElementCp.RegisterCreator();
            VPElementBasicIo.RegisterCreator();
            VPElementOnBoardIO.RegisterCreator();
            VPElementParameter.RegisterCreator();
            VPElementVariables.RegisterCreator();
            return VPItemFactory.Instance.RegisterCreator(new VPCpu300DeviceCreator());
        }

        /// <summary>
        /// Gets a list of all input components
        /// </summary>
        public IEnumerable<VPComponent> DigitalInputComponents => VBusComponents.Where(component => component.HasInput && !component.HasOutput && component.IsDigitalComponent);

        /// <summary>
        /// Gets a list of all input components
        /// </summary>
        public IEnumerable<VPComponent> AnalogInputComponents => VBusComponents.Where(component => component.HasInput && !component.HasOutput && component.IsAnalogComponent);

        /// <summary>
        /// Get a list of all in/output components
        /// </summary>
        public IEnumerable<VPComponent> InOutputComponents => VBusComponents.Where(component => component.BusComponentType == EVPBusComponentType.VBusInOutComponent && !(component is ICmpCpu));

        /// <summary>
        /// Gets a list of all IM components
        /// </summary>
        public IEnumerable<VPComponent> ImComponents => VBusComponents.Where(component => component.BusComponentType == EVPBusComponentType.VBusImComponent);

        /// <summary>
        /// Gets a list of all digital output components
        /// </summary>
        public IEnumerable<VPComponent> DigitalOutputComponents => VBusComponents.Where(component => !component.HasInput && component.HasOutput && component.IsDigitalComponent);

        /// <summary>
        /// Gets a list of all analog output components
        /// </summary>
        public IEnumerable<VPComponent> AnalogOutputComponents => VBusComponents.Where(component => !component.HasInput && component.HasOutput && component.IsAnalogComponent);

        /// <summary>
        /// Gets a list of all digital out/input components
        /// </summary>
        public IEnumerable<VPComponent> DigitalInOutComponents => VBusComponents.Where(component => component.HasInput && component.HasOutput && component.IsDigitalComponent);

        /// <summary>
        /// Gets a list of all analog out/input components
        /// </summary>
        public IEnumerable<VPComponent> AnalogInOutComponents => VBusComponents.Where(component => component.HasInput && component.HasOutput && component.IsAnalogComponent);

        /// <summary>
        /// Gets a value indicating the number of racks of this device
        /// (for cpu devices without DC24V, the number of racks is as hint, 1 rack type)
        /// </summary>
        /// <returns>Number of racks</returns>
        public int RackCount => 1 + Components.Cast<VPComponent>().Count(cmp => cmp.ItemData.ItemType.Value == "IM 361");

        /// <summary>
        /// Gets the local components
        /// </summary>
        public VPCpuLocalComponents LocalComponents { get; set; }

        /// <summary>
        /// Returns all available plc devices
        /// </summary>
        public IEnumerable<IVPICmpDynamicCpu> Plcs => SubItems.Where(item => item is VPComponentCpu).Select(item => item as VPComponentCpu);

        /// <summary>
        /// Gets the main cpu component
        /// </summary>
        public VPComponentCpu MainPlc => (VPComponentCpu)Plcs.ElementAt(0);

        /// <summary>
        /// Gets all VPbus components
        /// </summary>
        public IEnumerable<VPBusComponent> VBusComponents => SubItems.Where(item => item is VPBusComponent).Select(item => item as VPBusComponent);

        /// <summary>
        /// Gets or sets the flag the device configuration with speed bus or without speed bus
        /// </summary>
        public bool WithSpeedBus { get; set; }

        /// <summary>
        /// Gets or sets a value that indicates will this be shown in the view as available PLCs
        /// </summary>
        public virtual bool CanBeIdevice { get; set; }

        /// <summary>
        /// Gets a value that indicates whether this device is an intelligent device
        /// </summary>
        public virtual bool IsIdevice => false;

        /// <summary>
        /// Gets all project tree items
        /// </summary>
        public override IEnumerable<object> TreeItems
        {
            get
            {
                // The order of yields sets the order of tree entries: commands, motion setup, S7
                // project, HMI projects, server configurations, local components, then dezentral
                // components.
                foreach (var com in this.Commands)
                {
                    if (com.UiPlacement.IsTree)
                        yield return com;
                }

                // Only the first matching element across all cpu components is used, and only when
                // it exposes a tree item.
                var motionTreeItem = GetMasterCpuElementTreeItem<IVPMotionControlSetup>();
                if (motionTreeItem != null) yield return motionTreeItem;

                var s7Project = GetMasterCpuElementTreeItem<IElemS7Project>();
                if (s7Project != null) yield return s7Project;

                foreach (var hmiTreeItem in SubItems.OfType<IVPHmiComponent>() //HMI Components
                    .SelectMany(cpu => ((IVPItem)cpu).SubItems.OfType<IVPHmiProject>()) //HMI Projects
                    .Select(item => ((IVPItemUIOwner)item).ItemUI.ItemTree)
                    )
                {
                    yield return hmiTreeItem;
                }

                //Get all server configuration items of the cpus that are visible in the project tree
                foreach (var cpuDeviceTree in SubItems.OfType<IVPICmpDynamicCpu>()
                    .SelectMany(cpu => ((IVPItem)cpu).SubItems.OfType<IVPServerConfigurationOptions>().Where(item => item.IsProjectTreeVisible))
                    .OfType<IVPItemUIOwner>()
                    .Select(item => item.ItemUI.ItemTree)
                    )
                {
                    yield return cpuDeviceTree;
                }

                //Cpu local component
                if (LocalComponents == null)
                    LocalComponents = new VPCpuLocalComponents(this) { OwnerDevice = this };
                yield return LocalComponents.ItemUI.ItemTree;

                // Cpu config class 12 gets no dezentral node. For the other classes the node is
                // created lazily, only once a master component exists, and is then kept.
                var firstPlc = Plcs.FirstOrDefault();
                //for SPEED-SLIO C1 dezentral components are not allowed and available
                if (firstPlc != null && ((ICmpCpu)firstPlc).CpuConfigClass != 12)
                {
                    if (this._dezentralComponents == null && HasMasterComponent)
                        this._dezentralComponents = new VPCpuDezentralComponents(this) { OwnerDevice = this };

                    if (this._dezentralComponents != null)
                        yield return this._dezentralComponents.ItemUI.ItemTree;
                }
            }
        }

        private IVPTreeItem GetMasterCpuElementTreeItem<T>() where T : class
        {
            var item = SubItems.OfType<VPComponentCpu>()
                .SelectMany(cpu => cpu.SubItems)
                .OfType<T>().FirstOrDefault() as IVPItemUIOwner;

            if (item?.ItemUI != null && item.ItemUI.IsItemTree)
                return item.ItemUI.ItemTree;

            return null;
        }

        /// <summary>
        /// Gets all tree business items
        /// </summary>
        public override IEnumerable<VPObject> TreeBusinessItems
        {
            get
            {
                // Each cpu yields at most its first S7 project; the break also stops the search
                // when that project has no visible tree item.
                foreach (var s7ProjectCpu in SubItems)
                {
                    if (s7ProjectCpu is VPComponentCpu)
                    {
                        foreach (var s7project in s7ProjectCpu.SubItems)
                        {
                            if (s7project is IElemS7Project)
                            {
                                var s7projectActionItemOwner = s7project as IVPItemUIOwner;
                                if (s7projectActionItemOwner?.ItemUI != null && s7projectActionItemOwner.ItemUI.IsItemTree)
                                {
                                    yield return s7project;
                                }

                                break;
                            }
                        }
                    }
                }

                // LocalComponents is created here without OwnerDevice, unlike in TreeItems, so
                // whichever getter runs first decides how it is initialised.
                if (LocalComponents == null)
                    LocalComponents = new VPCpuLocalComponents(this);
            }
        }

        /// <summary>
        /// Returns the corresponding VPLanguage manager
        /// </summary>
        public IVPLanguageManager LanguageManager => VPSystemLanguageManager.Instance;

        /// <summary>
        /// Gets predicate to filter the free slots
        /// </summary>
        protected override Func<IVPComponentPlaceholder, bool> SlotFilterPredicate => placeHolder => placeHolder.IsEmpty && placeHolder.SlotNumber != 1 && placeHolder.SlotNumber != 2;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the VPCpu300Device class
        /// </summary>
        /// <param name="owner">The IVPItemOwner instance which owns this instance</param>
        /// <param name="data">The item data object to initialize this instance</param>
        /// <param name="ownerProject">The project owning this instance</param>
        public VPCpu300Device(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject) : base(owner, data, ownerProject)
        {
            //Set the parameters for all deviceTypes
            CanBeIdevice = false;
            ComponentRackType = EVPDeviceRackType.Type300Structur;
            WithSpeedBus = false;

            //Set the type 1
            if (int.TryParse(ItemData.Definitions.GetValue("withSPEEDBus", "value"), out var csType))
                WithSpeedBus = csType != 0;

            var cpu = Plcs.FirstOrDefault();
            if (cpu != null)
            {
                // The cpu config class sets the module and rack limits. Class 10 allows 8 local
                // modules and up to 4 racks, class 12 allows 8 modules and a single rack, and all
                // other classes allow 32 modules and 4 racks. When no cpu is present yet, none of
                // these values is set here.
                switch (((ICmpCpu)cpu).CpuConfigClass)
                {
                    case 10:
                        //SPEED-CPU
                        CountOfLocalModuls = DefaultCountOfLocalModuls = 8;

                        HardwareStructur.CountOfComponentStructurs = 1;
                        HardwareStructur.MaxCountOfComponentStructurs = 4;
                        break;

                    case 12:
                        //SPEED-SLIO
                        CountOfLocalModuls = DefaultCountOfLocalModuls = 8;

                        HardwareStructur.CountOfComponentStructurs = 1;
                        HardwareStructur.MaxCountOfComponentStructurs = 1;
                        break;
                    default:
                        CountOfLocalModuls = DefaultCountOfLocalModuls = 32;

                        HardwareStructur.CountOfComponentStructurs = 1;
                        HardwareStructur.MaxCountOfComponentStructurs = 4;
                        break;
                }
            }


            // The catalog value countOfVBusModuls overrides CountOfLocalModuls only, while
            // DefaultCountOfLocalModuls keeps the class default.
            if (int.TryParse(ItemData.Definitions.GetValue("countOfVBusModuls", "value"), out var cmCmt))
                CountOfLocalModuls = cmCmt;

            ItemUI.ImageSource = ItemUI.ExpandedImageSource = "/Pelnolia.Icons;component/Basic/CpuDevice_16.png";

            // Communication settings are set up before the logic-analyzer signals, and both run
            // after the rack limits are in place.
            InitCommunicationSettings();
            InitLogicAnalyzerSignalItemCollection();
        }

        public IVPElementCpEthernet GetFirstEthernetPgOpElementFromCpuDevice()
        {
            return Components.Where(c => c.Elements.OfType<IVPElementCpEthernet>().Any()).Select(c => c.Elements.OfType<IVPElementCpEthernet>().First())
                .FirstOrDefault();
        }

        public XElement LogicAnalyzerSignalItemCollectionXml { get; set; }

        private void InitLogicAnalyzerSignalItemCollection()
        {
            LogicAnalyzerSignalItemCollectionXml = ItemData.Configurations.GetXmlValue("logicAnalyzer", "x_value");
        }

        private void ExchangeLogicAnalyzerSignalItemCollection()
        {
            //Logic   analyzer is not active so retain original signals...
            if (VPBindingManager.Instance.ModelViewManager.LogicAnalyzerViewModel == null)
            {
                ItemData.Configurations.SetValue("logicAnalyzer", "x_value", LogicAnalyzerSignalItemCollectionXml);
                return;
            }

            // With the view open, its current signal collection for this device replaces the
            // stored one.
            var xmlLogicAnalyzer = VPBindingManager.Instance.ModelViewManager.LogicAnalyzerViewModel.GetXmlFromSignalItemCollection(this);
            ItemData.Configurations.SetValue("logicAnalyzer", "x_value", xmlLogicAnalyzer);
        }

        /// <summary>
        /// Initializes the communication settings
        /// </summary>
        private void InitCommunicationSettings()
        {
            try
            {
                VPLoggingFunctions.Write(this, "InitCommunicationSettings -- Create CommunicationSettings", VPLogCategory.Info);

                VPLoggingFunctions.Write(this, $"InitCommunicationSettings -- Check Communication Connector is null: {VPBindingManager.Instance.CommunicationConnector == null}", VPLogCategory.Info);

                // When no communication connector is present, CommunicationSettings stays null,
                // and every later use guards with the null-conditional operator.
                CommunicationSettings = VPBindingManager.Instance.CommunicationConnector?.CreateDeviceCommunicationManager(this);

                VPLoggingFunctions.Write(this, "InitCommunicationSettings -- Initialize CommunicationSettings", VPLogCategory.Info);

                VPLoggingFunctions.Write(this, $"InitCommunicationSettings -- Check CommunicationSettings is null: {CommunicationSettings == null}", VPLogCategory.Info);

                CommunicationSettings?.Initialize();

                VPLoggingFunctions.Write(this, "InitCommunicationSettings -- Load CommunicationSettings", VPLogCategory.Info);

                CommunicationSettings?.Load();

                VPLoggingFunctions.Write(this, "InitCommunicationSettings -- Init CommunicationSettings done", VPLogCategory.Info);
            }
            catch (Exception ex)
            {
                VPLoggingFunctions.Write(this, "InitCommunicationSettings -- " + ex.Message + " - Source: " + ex.Source + " -- StackTrace: " + ex.StackTrace, VPLogCategory.Error);

                if (ex.InnerException != null)
                {
                    var inner = ex.InnerException;
                    VPLoggingFunctions.Write(this, "InitCommunicationSettings Inner Exception-- " + inner.Message + " - Source: " + inner.Source + " StackTrace: " + inner.StackTrace, VPLogCategory.Error);
                }

                //Set Message to custom message
                new VPException.VPSystemException(this, "InitCommunicationSettings", 
                    string.Format(VPSystemLanguageManager.Instance.GetText(5000311), ex.InnerException == null ? ex.Message : ex.InnerException.Message)).ShowError();
            }
        }

        /// <summary>
        /// Refresh the available ip address on the communication settings
        /// </summary>
        public void RefreshCommunicationSettings()
        {
            CommunicationSettings?.UpdatePcInterfaces();
        }
        #endregion

        /// <summary>
        /// Test whether the specified item is able to add
        /// </summary>
        /// <param name="data">The data object of the item</param>
        /// <param name="modulNumber">The number of slot where the module should be inserted</param>
        /// <param name="rackNumber">The rack number where the module should be inserted</param>
        /// <returns>True if the item is able to add, otherwise false</returns>
        public override bool TestAddItem(IVPItemDataObject data, int modulNumber, int rackNumber = 0)
        {
            var canAdd = base.TestAddItem(data, modulNumber, rackNumber);

            if (!canAdd)
                return false;

            // These device kinds keep only the base rules; the rack and slot rules below apply to
            // plain 300 devices alone.
            if (this is IVPCpuSlioDevice || this is IVPCpu200Device || this is IVPCpuMicroDevice)
                return true;

            //structur
            if (data.ItemBaseType.Value == "componentSM"
                && data.ItemCategory.Value == "component300V")
            {
                // A structure module on rack 0 goes in slot 4 or later, and its rack number must
                // stay below MaxCountOfComponentStructurs; with the SPEED-SLIO limit of 1, only
                // rack 0 is accepted.
                if (rackNumber >= HardwareStructur.MaxCountOfComponentStructurs || modulNumber < 4)
                    canAdd = false;
            }
            else if (data.ItemBaseType.Value == "componentIM"
                && data.ItemCategory.Value == "component300V")
            {
                // An IM360 fits only at rack 0, slot 3, and only when the device allows more than
                // one rack. An IM361 fits only at slot 3 of a rack above 0. Any other IM placement
                // is refused.
                if (rackNumber == 0 && modulNumber == 3 && data.ItemGroup.Value == "IM360")
                {
                    if (HardwareStructur.MaxCountOfComponentStructurs > 1)
                    {
                        //IM -> IM Rule check
                        var lastComponentIm = Components.OfType<VPBusComponent>().Where(c =>
                            c.SlotNumber > 11 && c.SlotNumber < 99 && !c.IsVirtuellComponent);
                        if (lastComponentIm.Any()) canAdd = false;
                    }
                    else
                    {
                        canAdd = false;
                    }
                }
                else if (!(rackNumber > 0 && modulNumber == 3 && data.ItemGroup.Value == "IM361"))
                {
                    canAdd = false;
                }
            }
            else if ((data.ItemBaseType.Value == "componentSM" || data.ItemBaseType.Value == "componentCPMaster")
                  && data.ItemCategory.Value == "component300S")
            {
                // Components of category component300S belong only to rack 100 and slot 101 or
                // later, so they never mix with the central racks 0 and up.
                if (!(rackNumber == 100 && modulNumber >= 101))
                {
                    canAdd = false;
                }
            }
            else
            {
                // Any base type or category not matched above is refused, so a new module family
                // needs its own branch here.
                canAdd = false;
            }

            return canAdd;
        }


        #region IVPCpuDevice Membres

        /// <summary>
        /// Gets or sets the communication setting for this device
        /// </summary>
        public IVPDeviceCommunicationManager CommunicationSettings { get; set; }

        /// <summary>
        /// Returns all files from the cpu s7-project which should be downloaded
        /// </summary>
        public IEnumerable<IVPDownloadObject> AllDownloadObjects
        {
            get
            {
                // Only the first cpu supplies download objects. They come in this order: S7
                // program, on-board HMI, enabled OPC UA items, then hardware configuration.
                var cpuComponent = Plcs.FirstOrDefault();
                if (cpuComponent != null)
                {
                    foreach (var downloadObject in ((ICmpCpu)cpuComponent).IElemS7Project.DownloadObjects)
                        if (OwnerProject.ExternalDownloadObjectProvider != null)
                        {
                            if (OwnerProject.ExternalDownloadObjectProvider.CheckDownloadObject(this, downloadObject))
                                yield return downloadObject;
                        }
                        else
                            yield return downloadObject;


                    var hmiDownloadFiles = from item in Components.OfType<IVPHmiPlcOnBoardComponent>()
                                                from dObject in item.DownloadObjects
                                                select dObject;
                    foreach (var hmiDownloadObject in hmiDownloadFiles)
                        if (OwnerProject.ExternalDownloadObjectProvider != null)
                        {
                            if (OwnerProject.ExternalDownloadObjectProvider.CheckDownloadObject(this, hmiDownloadObject))
                                yield return hmiDownloadObject;
                        }
                        else
                            yield return hmiDownloadObject;

                    //OPC Support for Gateway
                    var opcDownloadFiles = from item in ((IVPItem)cpuComponent).SubItems.OfType<IVPProjectItemOpcUa>()
                        where item.Enabled
                        from dObject in item.OpcUaDownloadObjects
                        select dObject;
                    foreach (var hmiDownloadObject in opcDownloadFiles)
                        if (OwnerProject.ExternalDownloadObjectProvider != null)
                        {
                            if (OwnerProject.ExternalDownloadObjectProvider.CheckDownloadObject(this, hmiDownloadObject))
                                yield return hmiDownloadObject;
                        }
                        else
                            yield return hmiDownloadObject;

                    // Hardware configuration objects come last so they follow the program and HMI
                    // files.
                    foreach (var downloadObject in ((ICmpCpu)cpuComponent).IvpiElemS7HardwareConfiguration.DownloadObjects)
                        if (OwnerProject.ExternalDownloadObjectProvider != null)
                        {
                            if (OwnerProject.ExternalDownloadObjectProvider.CheckDownloadObject(this, downloadObject))
                                yield return downloadObject;
                        }
                        else
                            yield return downloadObject;
                }
            }
        }

        /// <summary>
        /// Resets all files from a given download object type (filter)
        /// </summary>
        /// <param name="types">EVPDownloadObjectTypes used as a filter</param>
        /// <returns>A filtered download objects list</returns>
        public IEnumerable<IVPDownloadObject> GetDownloadObjects(EVPDownloadObjectTypes types)
        {
            var cpuComponent = Plcs.FirstOrDefault();
            if (cpuComponent != null)
            {
                switch (types)
                {
                    case EVPDownloadObjectTypes.CheckFiles:
                        // CheckFiles reuses AllDownloadObjects, so the external provider filter
                        // applies, and only objects marked for download check are kept.
                        foreach (var obj in AllDownloadObjects.Where(obj => obj.IsDownloadCheck))
                            yield return obj;
                        break;

                    case EVPDownloadObjectTypes.PlcProgramFiles:
                        // Program and HMI files are returned here without the external provider
                        // check, unlike in AllDownloadObjects.
                        foreach (var downloadObject in ((ICmpCpu)cpuComponent).IElemS7Project.DownloadObjects)
                            yield return downloadObject;
                        break;

                    case EVPDownloadObjectTypes.HardwareConfigFiles:
                        foreach (var downloadObject in ((ICmpCpu)cpuComponent).IvpiElemS7HardwareConfiguration.DownloadObjects)
                            if (OwnerProject.ExternalDownloadObjectProvider != null)
                            {
                                if (OwnerProject.ExternalDownloadObjectProvider.CheckDownloadObject(this, downloadObject))
                                    yield return downloadObject;
                            }
                            else
                                yield return downloadObject;
                        break;

                    case EVPDownloadObjectTypes.HmiProgramFiles:
                        var hmiDownloadFiles = from item in Components.OfType<IVPHmiPlcOnBoardComponent>()
                                                    from dObject in item.DownloadObjects
                                                    select dObject;
                        foreach (var hmiDownloadObject in hmiDownloadFiles)
                            yield return hmiDownloadObject;
                        break;

                    case EVPDownloadObjectTypes.OpcUaConfigFiles:
                        // The OPC UA case reads from CpuComponents instead of Plcs; when it is
                        // empty, nothing is returned.
                        var cpuItem = (IVPItem)CpuComponents.FirstOrDefault();
                        IEnumerable<IVPDownloadObject> opcDownloadFiles = null;
                        if (cpuItem != null)
                            opcDownloadFiles = from item in cpuItem.SubItems.OfType<IVPProjectItemOpcUa>()
                                               where item.Enabled
                                               from dObject in item.OpcUaDownloadObjects
                                               select dObject;

                        if (opcDownloadFiles != null)
                            foreach (var opcDownloadDownObject in opcDownloadFiles)
                                yield return opcDownloadDownObject;
                        break;
                }
            }
        }

        /// <summary>
        /// Gets all files which should be deleted
        /// </summary>
        public IEnumerable<IVPDownloadObject> ObjectsToDelete
        {
            // Callers receive null rather than an empty sequence.
            get { return null; }
        }

        #endregion

        /// <summary>
        /// Force that the code behind will raise the property changed event if a property is changed
        /// </summary>
        /// <param name="propertyName">The name of the changed property</param>
        public override void OnPropertyChanged(string propertyName)
        {
            //only internal PLC tags are declaired on device, after device register will enough
            //for download normal only hw-config, when cpu device is active
            var isCpuActive = IsStateOnAddToProject;

            // The counter rises on every property change and is only used for this debug line.
            VPDebugProvider.WriteLine(string.Format("Device Property Change: {0} -- {1} , IsStateOnAddToProject: {2}", ++_propChangedCount, propertyName, isCpuActive), null);
            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Import user settings before save to repro
        /// </summary>
        protected override bool ExchangeData()
        {
            // Base data is exchanged first. Communication settings and logic-analyzer signals are
            // then written into the item data before it is stored.
            var res = base.ExchangeData();
            CommunicationSettings?.Save();
            ExchangeLogicAnalyzerSignalItemCollection();

            return res;
        }

        /// <summary>
        /// Gets or sets the name of this object
        /// </summary>
        public override string Name
        {
            get
            {
                return base.Name;
            }

            set
            {
                // The event fires only on a real change and before base.Name is set, so handlers
                // see the old name in Name as well as in the args.
                if (value != Name)
                {
                    NameChanged?.Invoke(this, new VPCpu300NameChangedArgs(Name, value));
                }

                base.Name = value;
            }
        }

        /// <summary>
        /// Report Hw-Configuration-generation
        /// </summary>
        /// <param name="clonedReportData">The Data-item to generate</param>
        /// <returns>Report as clonedReportData</returns>
        public override bool PrepareReportData(IVPItemDataObject clonedReportData)
        {
            var result = base.PrepareReportData(clonedReportData);
            if (!result)
                return false;

            var docu = new VPDeviceDocumentation(this);
            // The documentation is generated into the cloned entry that matches this device's
            // DataGuid.
            return docu.Generate(clonedReportData.FindObjectDataById(ItemData.DataGuid));
        }

        /// <summary>
        /// Define the Cpu 300 device creator
        /// </summary>
        private sealed class VPCpu300DeviceCreator : VPItemFactoryCreator
        {
            /// <summary>
            /// Creates a VPCpu300Device object instance
            /// </summary>
            /// <param name="owner">The IVPItemOwner instance which owns the new instance</param>
            /// <param name="data">The item data object to initialize the new instance</param>
            /// <param name="ownerProject">The project instance which owns the new instance</param>
            /// <returns>A new object instance if success otherwise null</returns>
            public override VPItem Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data == null)
                    return null;

                // Only cpu300 device data is handled. For anything else the method returns null so
                // other creators can handle the data.
                if (data.ItemClass.Value == "device"
                    && data.ItemCategory.Value == "cpuDevice"
                    && data.ItemBaseType.Value == "cpu300")
                {
                    var catlogItem = data.OwnerItem as IVPCatalogItem;
                    var item = new VPCpu300Device(owner, data, ownerProject);
                    // A catalog item with a real id limits the component filter to that id;
                    // otherwise the general 300 filter is used.
                    if (catlogItem != null && catlogItem.Id != Guid.Empty)
                        item.ComponentFilter = new[] { catlogItem.Id };
                    else
                        item.ComponentFilter = new[] { VPCatalogItemFilterIds.Filter300 };

                    return item;
                }

                return null;
            }
        }
    }
}
