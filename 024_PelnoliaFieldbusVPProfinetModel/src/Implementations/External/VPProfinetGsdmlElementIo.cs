/*
 * Models one I/O submodule element of a GSDML-described device inside the project tree, with its
 * sizes, start addresses, diagnostic address, child slot and module parameters. A nested creator
 * registered with the element factory looks at the item data and decides whether to build a DAP
 * main submodule, an I/O main submodule or a plain instance. The constructor registers commands
 * and runs Load, which reads sizes and addresses from the item data. Init then resolves the GSDML
 * submodule keyed by ChildSlot and builds the parameter configuration from it. The address setters
 * keep the diagnostic address in step for slot 0, and Exchange writes the state back into the item
 * data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.ExternalDefinitions;
using Pelnolia.S7System.S7Configuration.Implementations;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.External
{
    // ReSharper disable once InconsistentNaming
    public class VPProfinetGsdmlElementIo : VPElement, IVPCommandExecuter, IVPCommandsProvider,
        IVPCommandExecuteProvider, IVPExchangeable, IVPElementIo, IVPExternalDeviceModule, IVPPnDeviceSubmodule,
        IVPPnConfigDataItem
    {
        #region NestedClass

        // ReSharper disable once UnusedMember.Local
        private class VPProfinetGsdmlElementIoCreator : VPElementFactoryCreator
        {
            /// <summary>
            /// Returns null for null data or for data that is not an "element"/"elementGSDML"/"IO"
            /// item. Otherwise it checks the special main-submodule cases in order and falls back
            /// to a plain instance.
            /// </summary>
            public override VPElement Create(IVPItemOwner ownerDevice, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data == null)
                {
                    return null;
                }

                if (data.ItemClass.Value == "element" && data.ItemBaseType.Value == "elementGSDML" &&
                    data.ItemGroup.Value == "IO")
                {
                    // A standalone submodule that misses the DAP test below skips the block at 58,
                    // because its category is still "StandaloneSubmodule", and ends as a plain
                    // instance at 67.
                    if (data.ItemCategory.Value == "StandaloneSubmodule")
                    {
                        var profinetGsdmlImplementation = ownerDevice as VPProfinetGsdmlComponent;
                        var dapDevice = profinetGsdmlImplementation;

                        // Only the first such element under a VPProfinetGsdmlComponent owner whose
                        // definitions flag IsDap becomes the DAP main submodule. The check is that
                        // the owner has no VPProfinetGsdmlElementIo sub items yet.
                        if ((dapDevice != null) && data.Definitions.GetValue<bool>("IsDap", "value") &&
                            !(from t in ownerDevice.SubItems.OfType<VPProfinetGsdmlElementIo>()
                              select t).Any())
                        {
                            return new VPProfinetGsdmlElementDapMainSubModule(ownerDevice, data, ownerProject);
                        }
                    }

                    // For non-standalone items under a VPBusComponent, the first element added to
                    // that owner becomes the I/O main submodule; later ones fall through to the
                    // plain type.
                    if (data.ItemCategory.Value != "StandaloneSubmodule")
                    {
                        var mainSubmoduleImplementation = ownerDevice as VPBusComponent;
                        var ioElement = mainSubmoduleImplementation;

                        if ((ioElement != null) && !(from t in ownerDevice.SubItems.OfType<VPProfinetGsdmlElementIo>()
                                                     select t).Any()) return new VPProfinetGsdmlElementIoMainSubModule(ownerDevice, data, ownerProject);
                    }

                    return new VPProfinetGsdmlElementIo(ownerDevice, data, ownerProject);
                }

                return null;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Filled by Load from the "interfaceDesignation" definition value.
        /// </summary>
        public string InterfaceName { get; private set; } = string.Empty;

        /// <summary>
        /// Backing fields are filled directly by Load, so loading raises no change notifications
        /// and does not recompute the diagnostic address.
        /// </summary>
        private int _inputStartAdress;
        private int _outputStartAdress;
        private int _diagnosticAddress;
        private int _childSlot;


        /// <summary>
        /// Created lazily by the Commands getter and cached.
        /// </summary>
        private IVPCommands _commands;

        /// <summary>
        /// Gathers the submodule's parameter record data items that carry a default parameter
        /// stream; filled by SetParameterConfigToElement.
        /// </summary>
        private readonly Collection<VPParameterRecordDataItem> _moduleParameterDataItems =
            new Collection<VPParameterRecordDataItem>();

        #endregion

        #region Constructors

        /// <summary>
        /// Commands are registered before Load reads the item data, and the display name comes from
        /// the "name" configuration value.
        /// </summary>
        public VPProfinetGsdmlElementIo(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject) : base(
            owner,
            data,
            ownerProject)
        {
            VPBindingManager.Instance.ModelViewManager?.CommandManager.RegisterCommands(this, null);

            Load();

            ItemUI.ExpandedImageSource = "/Pelnolia.Icons;component/Basic/IoComponent_16.png";
            ItemUI.ImageSource = "/Pelnolia.Icons;component/Basic/IoComponent_16.png";
            IsDiagnosticAddress = false;
            Name = data.Configurations.GetValue("name", "value");
        }


        /// <summary>
        /// GsdmlSubModule is resolved through several sources in turn, each keyed by ChildSlot;
        /// later sources are tried only while it is still null. The parameter configuration is then
        /// built from it before base.Init runs.
        /// </summary>
        public override void Init()
        {
            // If ProfinetAdapter/-Slio selected, then set default sub module for child slot
            if ((ItemOwner is IVPProfinetGsdmlModule) && (GsdmlSubModule == null))
            {
                // DefaultSubModuleItems pairs a slot (Item1) with a submodule (Item2). For
                // ChildSlot 2, the entry whose Item1 is 2 is taken.
                VPModuleItem profinetGsdmlFilModule = ((IVPProfinetGsdmlModule)ItemOwner).GsdmlModuleItem;
                GsdmlSubModule =
                    profinetGsdmlFilModule?.DefaultSubModuleItems.FirstOrDefault(m => m.Item1 == ChildSlot)?.Item2;
            }

            if (GsdmlSubModule == null)
            {
                // The slave element is looked up through the grandparent. For a CPU device it is
                // searched under its ICmpCpu sub items, otherwise the grandparent is cast to
                // IVPDevice and its bus components are searched. The outer FirstOrDefault takes
                // the projection of the first CPU or bus component.
                IVPProfinetSlaveElement device = (ItemOwner.ItemOwner is IVPCpuDevice)
                    ? (from c in ((IVPCpuDevice)ItemOwner.ItemOwner).SubItems.OfType<ICmpCpu>()
                       select c.SubItems.OfType<IVPProfinetSlaveElement>().FirstOrDefault())
                        .FirstOrDefault()
                    : (from busComponent in ((IVPDevice)ItemOwner.ItemOwner).SubItems.OfType<IVPBusComponent>()
                       select busComponent.SubItems.OfType<IVPProfinetSlaveElement>()
                           .FirstOrDefault()).FirstOrDefault();

                if (device != null)
                {
                    // Matches the device's GSDML modules by the ModuleId of the owner's module
                    // item. This lookup only applies when the owner is a VPProfinetSlioModule.
                    VPModuleItem profinetGsdmlFilModule =
                        ((IVPPnDevice)device).GsdmlFile.Modules.FirstOrDefault(
                            module => module.ModuleId == (ItemOwner as VPProfinetSlioModule)?.GsdmlModuleItem.ModuleId);
                    GsdmlSubModule =
                        profinetGsdmlFilModule?.DefaultSubModuleItems.FirstOrDefault(m => m.Item1 == ChildSlot)?.Item2;

                    if (GsdmlSubModule == null)
                    {
                        // Next fallback: modules whose order number equals the owner's
                        // ModulOrderInfo; this casts the owner to IVPBusComponent.
                        IEnumerable<VPModuleItem> profinetGsdmlFilModules =
                            ((IVPPnDevice)device).GsdmlFile.Modules.Where(n =>
                                n.ModulInfo.OrderNumber == ((IVPBusComponent)ItemOwner).ModulOrderInfo)?.ToList();
                        GsdmlSubModule =
                            profinetGsdmlFilModules?.FirstOrDefault(n =>
                                n.ModulInfo.OrderNumber == ((IVPBusComponent)ItemOwner).ModulOrderInfo)
                                ?.DefaultSubModuleItems.FirstOrDefault(m => m.Item1 == ChildSlot)?.Item2;
                    }

                    // Last fallback: the default submodules of the device access point.
                    if (GsdmlSubModule == null)
                    {
                        VPDeviceAccessPointItem profinetGsdmlFileDevice = ((IVPPnDevice)device).AccessPointItem;
                        GsdmlSubModule = profinetGsdmlFileDevice?.DefaultSubModuleItems.FirstOrDefault(m => m.Item1 == ChildSlot)?.Item2;
                    }
                }
            }

            // Runs even when no submodule was found; in that case the element gets an empty
            // parameter stream and empty groups.
            SetParameterConfigToElement();

            base.Init();
        }

        public void SetParameterConfigToElement()
        {
            // Only records with a non-null default stream are kept; a missing submodule or missing
            // records adds nothing.
            if (GsdmlSubModule?.ParameterRecordDataItems?.Any() ?? false)
            {
                foreach (VPParameterRecordDataItem profinetGsdmlParameterRecord in GsdmlSubModule.ParameterRecordDataItems)
                {
                    if (profinetGsdmlParameterRecord.DefaultParameterStream != null)
                    {
                        ModuleParameterDataItems.Add(profinetGsdmlParameterRecord);
                    }
                }
            }

            if (ModuleParameterDataItems.Any())
            {
                // Only the first collected record's default stream becomes HexParamer. The
                // parameters of all records are merged into a single group.
                HexParamer = ModuleParameterDataItems.ElementAt(0).DefaultParameterStream;
                ParameterGroups = new Collection<Collection<IVPExternalParameterDefinition>>();

                var parameterId = 0;

                Collection<IVPExternalParameterDefinition> tmpCollection = new Collection<IVPExternalParameterDefinition>();
                foreach (var profinetGsdmlParameterRecord in ModuleParameterDataItems)
                {
                    // Reference parameters get identifiers numbered from 1 across all records.
                    // With two records holding 2 and 3 references they get 1, 2 and then 3, 4, 5;
                    // other parameter kinds are added without an identifier.
                    profinetGsdmlParameterRecord.Parameters.ForEach(p =>
                    {
                        // Increment identifiers sequentially over record data items
                        if(p is VPParameterDataItemRef reference)
                        {
                            reference.Identifier = ++parameterId;
                        }
                        
                        tmpCollection.Add(p);
                    });
                }

                ParameterGroups.Add(tmpCollection);
            }
            else
            {
                // No usable records: empty stream and no parameter groups.
                HexParamer = new byte[]
                {
                };
                ParameterGroups = new Collection<Collection<IVPExternalParameterDefinition>>();
            }

            // A fresh configuration is built from this module on every call and initialised. It is
            // only loaded and attached when the parameter sub item is a VPElementParameter.
            ModuleParameterConfiguration = new VPS7ParameterConfiguration((IVPExternalDeviceModule)this);
            ModuleParameterConfiguration.Init();
            // ReSharper disable once UseNullPropagation
            if (!(ElemParameter is VPElementParameter elemParameter)) return;

            ModuleParameterConfiguration.OwnerElement = elemParameter;
            ModuleParameterConfiguration.Load();
            // The new configuration is adopted when the element has none. An existing one that
            // already has parameters is kept, as is any existing one when the new configuration
            // has no parameters in any group. Otherwise the new one replaces it and takes over its
            // ParameterClass.
            if (elemParameter.ParameterConfiguration == null)
            {
                elemParameter.ParameterConfiguration = ModuleParameterConfiguration;
                return;
            }

            if (elemParameter.ParameterConfiguration.HasParameters)
            {
                return;
            }

            if (!ModuleParameterConfiguration.ParameterGroups.Any(p => p.Parameters.Any()))
            {
                return;
            }

            ModuleParameterConfiguration.ParameterClass = elemParameter.ParameterConfiguration.ParameterClass;
            elemParameter.ParameterConfiguration = ModuleParameterConfiguration;
        }

        /// <summary>
        /// Unregisters the commands registered in the constructor and disposes the variables
        /// configuration before the base class disposes.
        /// </summary>
        protected override void OnDispose()
        {
            VPBindingManager.Instance.ModelViewManager?.CommandManager.UnregisterCommands(this);

            if (ElemVariables != null && ElemVariables.VariablesConfiguration != null)
            {
                ElemVariables.VariablesConfiguration.Dispose();
            }

            base.OnDispose();
        }

        /// <summary>
        /// Registers the nested creator with the element factory singleton and returns the
        /// factory's result.
        /// </summary>
        public static bool RegisterCreator()
        {
            return VPElementFactory.Instance.RegisterCreator(new VPProfinetGsdmlElementIoCreator());
        }

        #endregion

        #region IO Properties

        /// <summary>Gets or sets bit size of Input data.</summary>
        /// <value>Bit size of Input data.</value>
        public int BitSizeInput { get; set; }

        /// <summary>Gets or sets byte size of Input data.</summary>
        /// <value>Byte size of Input data.</value>
        public int ByteSizeInput { get; set; }

        /// <summary>Size of Output data in byte</summary>
        public int ByteSizeOutput { get; set; }

        /// <summary>Gets or sets bit size of Output data.</summary>
        /// <value>Bit size of Output data.</value>
        public int BitSizeOutput { get; set; }

        /// <summary>Size of data in bytes for each channel.</summary>
        public int ByteSizeChannel { get; set; }

        /// <summary>Input start address</summary>
        /// <value>input start address.</value>
        public int InputStartAdress
        {
            get { return _inputStartAdress; }
            set
            {
                // Setting the same value does nothing, so no notifications are raised.
                if (_inputStartAdress == value) return;

                // The owner must be a VPBusComponent; any other owner makes this cast throw.
                var busComponent = (VPBusComponent)ItemOwner;
                _inputStartAdress = value;
                // In slot 0 the diagnostic address is the lower of the two start addresses,
                // counting outputs only when they exist. Input 10 and output 4 with 2 output bytes
                // give 4; with 0 output bytes it gives 10.
                if (busComponent.SlotNumber == 0)
                {
                    DiagnosticAddress = Math.Min(_inputStartAdress,
                        ByteSizeOutput > 0 ? OutputStartAdress : int.MaxValue);
                }

                // Observers, this element and the owner are notified; the owner's property name is
                // spelled "InputStartAddress".
                UpdateObservers(EVPObjectAction.PropertyChanged);
                OnPropertyChanged("InputStartAdress");
                busComponent.OnPropertyChanged("InputStartAddress");
            }
        }

        /// <summary>
        /// Gets input end address. Returns adress to last byte of input data.
        /// </summary>
        public int InputEndAdress => InputStartAdress + ByteSizeInput - 1;
        

        public int OutputStartAdress
        {
            get { return _outputStartAdress; }
            set
            {
                // Mirrors the input setter: in slot 0 the output start is compared with the input
                // start only when input bytes exist.
                if (_outputStartAdress == value) return;

                var busComponent = (VPBusComponent)ItemOwner;
                _outputStartAdress = value;
                if (busComponent.SlotNumber == 0)
                {
                    DiagnosticAddress = Math.Min(_outputStartAdress,
                        ByteSizeInput > 0 ? InputStartAdress : int.MaxValue);
                }

                // The owner receives "OutputStartAddress" with the double-d spelling.
                UpdateObservers(EVPObjectAction.PropertyChanged);
                OnPropertyChanged("OutputStartAdress");
                busComponent.OnPropertyChanged("OutputStartAddress");
            }
        }

        /// <summary>
        /// Gets output end address. Returns address to last byte of output data.
        /// </summary>
        public int OutputEndAdress => OutputStartAdress + ByteSizeOutput - 1;

        /// <summary>Gets or sets DiagnosticAddress</summary>
        public int DiagnosticAddress
        {
            get { return _diagnosticAddress; }

            set
            {
                // Unchanged values are ignored; a change notifies observers, this element and the
                // owning bus component, which must be a VPBusComponent.
                if (_diagnosticAddress == value) return;

                _diagnosticAddress = value;
                UpdateObservers(EVPObjectAction.PropertyChanged);

                OnPropertyChanged("DiagnosticAddress");
                ((VPBusComponent)ItemOwner).OnPropertyChanged("DiagnosticAddress");
            }
        }

        /// <summary>
        /// Set to false in the constructor; nothing else in this class reads or changes it.
        /// </summary>
        public bool IsDiagnosticAddress { get; set; }

        /// <summary>Gets or sets Child slot</summary>
        public int ChildSlot
        {
            get { return _childSlot; }
            set
            {
                // Only raises this element's PropertyChanged. Init uses the value as the key into
                // default submodule lists, so it should be set before Init runs.
                if (_childSlot == value) return;

                _childSlot = value;
                OnPropertyChanged("ChildSlot");
            }
        }

        /// <summary>Gets or sets IoTypes.Only valid with Container Elements (GSDML, GSD) </summary>
        /// <value>IoTypes.Only valid with Container Elements (GSDML, GSD)</value>
        public EVPPnDeviceModuleIoTypes IoType
        {
            get
            {
                // Derived from byte sizes only; bit sizes are ignored. Input 3 and output 0 bytes
                // give InputModule, and both zero give NoDataModule.
                if ((ByteSizeInput > 0) && (ByteSizeOutput > 0))
                    return EVPPnDeviceModuleIoTypes.InOutputModule;
                if (ByteSizeInput > 0)
                    return EVPPnDeviceModuleIoTypes.InputModule;
                if (ByteSizeOutput > 0)
                    return EVPPnDeviceModuleIoTypes.OutputModule;

                return EVPPnDeviceModuleIoTypes.NoDataModule;
            }
            // Assignments are discarded because the type is always computed.
            set { }
        }
        #endregion

        #region Element Members

        public virtual IElemParameter ElemParameter
        {
            // Returns the first sub item implementing IElemParameter, or null. The Cast throws if
            // any sub item is not a VPElement.
            get { return SubItems.Cast<VPElement>().FirstOrDefault(item => item is IElemParameter) as IElemParameter; }
        }

        public virtual IElemVariables ElemVariables
        {
            get
            {
                // Same lookup as ElemParameter, for the variables sub item.
                return SubItems.Cast<VPElement>().FirstOrDefault(item => item is IElemVariables) as IElemVariables;
            }
        }

        public EVPBusComponentType BusComponentType { get; set; }

        public int ChannelCountOutput { get; set; }

        public int ChannelCountInput { get; set; }

        public int VarClass { get; set; }

        public string Category { get; set; }

        public bool IsVisible { get; set; }

        #endregion

        #region IVPExternalDeviceModule members

        /// <summary>
        /// Caption is the configuration name of the item data.
        /// </summary>
        public string Caption => ItemData.Configurations.Name;

        /// <summary>
        /// These two members return fixed values: an empty order info string and no GSD file
        /// object.
        /// </summary>
        public string ModuleOrderInfo => string.Empty;

        public IVPExternalDeviceDefinitionFile GsdFileObject => null;

        public Collection<Collection<IVPExternalParameterDefinition>> ParameterGroups { get; set; }

        public byte[] HexParamer { get; set; }

        /// <summary>
        /// Has no initializer and no setter, so it stays null for this class.
        /// </summary>
        public Collection<IVPExternalParameterReferenceEntry> ParamDataRefernceEntries { get; }

        /// <summary>
        /// Exposes the private collection itself, so callers adding to it change this element's
        /// parameter records.
        /// </summary>
        public ICollection<VPParameterRecordDataItem> ModuleParameterDataItems => this._moduleParameterDataItems;

        /// <summary>
        /// Assigned by SetParameterConfigToElement; null until that runs.
        /// </summary>
        public VPS7ParameterConfiguration ModuleParameterConfiguration { get; private set; }
        /// <summary>
        /// Resolved in Init unless already set; SetParameterConfigToElement reads it.
        /// </summary>
        public VPSubmoduleItemBase GsdmlSubModule { get; set; }
        #endregion

        #region Parameter Offsets

        /// <summary>
        /// Neither offset is assigned in this class.
        /// </summary>
        public int ParameterOffset { get; set; }

        public List<Int32> ParameterExtensionOffsets { get; set; }

        #endregion

        #region privar methodes

        /// <summary>
        /// Called once from the constructor before Init. Each numeric definition is parsed
        /// separately, and a value that does not parse leaves its property unchanged.
        /// </summary>
        private void Load()
        {
            Category = ItemData.ItemCategory.Value;
            // "elementAIO" maps to NetworkAI and "elementAI" to NetworkI; every other item type,
            // including unknown ones, maps to NetworkO.
            switch (ItemData.ItemType.Value)
            {
                case "elementAIO":
                    BusComponentType = EVPBusComponentType.NetworkAI;
                    break;
                case "elementAI":
                    BusComponentType = EVPBusComponentType.NetworkI;
                    break;
                default:
                    BusComponentType = EVPBusComponentType.NetworkO;
                    break;
            }

            // The same local is reused for each parse. It is only copied into a property when its
            // own parse succeeds.
            if (int.TryParse(ItemData.Definitions.GetValue("varClass", "value"), out var value))
            {
                VarClass = value;
            }

            if (int.TryParse(ItemData.Definitions.GetValue("byteSizeOutput", "value"), out value))
            {
                ByteSizeOutput = value;
            }

            if (int.TryParse(ItemData.Definitions.GetValue("byteSizeInput", "value"), out value))
            {
                ByteSizeInput = value;
            }


            if (int.TryParse(ItemData.Definitions.GetValue("bitSizeInput", "value"), out value))
            {
                BitSizeInput = value;
            }

            if (int.TryParse(ItemData.Definitions.GetValue("bitSizeOutput", "value"), out value))
            {
                BitSizeOutput = value;
            }


            if (int.TryParse(ItemData.Definitions.GetValue("channelCountInput", "value"), out value))
            {
                ChannelCountInput = value;
            }

            if (int.TryParse(ItemData.Definitions.GetValue("channelCountOutput", "value"), out value))
            {
                ChannelCountOutput = value;
            }


            if (int.TryParse(ItemData.Definitions.GetValue("byteSizeChannel", "value"), out value))
            {
                ByteSizeChannel = value;
            }

            // Visible by default; only a value that parses to 0 hides the element, and a
            // non-numeric value leaves it visible.
            IsVisible = true;
            if (int.TryParse(ItemData.Definitions.GetValue("isVisible", "value"), out value))
            {
                if (value == 0)
                {
                    IsVisible = false;
                }
            }

            // Goes through the ChildSlot setter, so a PropertyChanged notification is raised
            // during construction.
            if (int.TryParse(ItemData.Configurations.GetValue("childModulNo", "value"), out value))
            {
                ChildSlot = value;
            }
            // The interface name is stored as returned, with no parsing.
            InterfaceName = ItemData.Definitions.GetValue("interfaceDesignation", "value");

            // Addresses are parsed straight into the backing fields and fall back to 0. This skips
            // the setters, which would cast the owner and recompute the diagnostic address.
            if (!int.TryParse(ItemData.Configurations.GetValue("inputStartAddress", "value"), out _inputStartAdress))
            {
                _inputStartAdress = 0;
            }

            if (!int.TryParse(ItemData.Configurations.GetValue("outputStartAddress", "value"), out _outputStartAdress))
            {
                _outputStartAdress = 0;
            }

            if (!int.TryParse(ItemData.Configurations.GetValue("diagnosticAddress", "value"), out _diagnosticAddress))
            {
                _diagnosticAddress = 0;
            }
        }

        /// <summary>
        /// Writes addresses, child slot and sizes back into the item data as uint, so they are
        /// expected to be non-negative. Channel counts, varClass and visibility are not written
        /// back. It then saves the variables and parameter configurations when present, and always
        /// returns true.
        /// </summary>
        public bool Exchange()
        {
            ItemData.Configurations.SetValue("inputStartAddress", "value", (uint)_inputStartAdress);
            ItemData.Configurations.SetValue("outputStartAddress", "value", (uint)_outputStartAdress);
            ItemData.Configurations.SetValue("diagnosticAddress", "value", (uint)_diagnosticAddress);
            ItemData.Configurations.SetValue("childModulNo", "value", (uint)_childSlot);

            ItemData.Definitions.SetValue("byteSizeInput", "value", (uint)ByteSizeInput);
            ItemData.Definitions.SetValue("byteSizeOutput", "value", (uint)ByteSizeOutput);
            ItemData.Definitions.SetValue("bitSizeInput", "value", (uint)BitSizeInput);
            ItemData.Definitions.SetValue("bitSizeOutput", "value", (uint)BitSizeOutput);
            ItemData.Definitions.SetValue("byteSizeChannel", "value", (uint)ByteSizeChannel);

            if (ElemVariables?.VariablesConfiguration != null)
            {
                ElemVariables.VariablesConfiguration.Save();
            }

            if (ElemParameter?.ParameterConfiguration != null)
            {
                ElemParameter.ParameterConfiguration.Save();
            }

            return true;
        }


        /// <summary>
        /// Main command of ranges
        /// </summary>
        public IVPCommand MainCommand
        {
            // Returns the first generated command flagged as main command, or null if none is.
            get { return Commands.Select(command => command).FirstOrDefault(command => command.Identifier.IsMainCommand); }
        }

        public IVPCommands Commands
        {
            get
            {
                if (_commands == null)
                {
                    // Commands are generated on first access from the command manager's factory
                    // and reused afterwards.
                    _commands = VPBindingManager.Instance.ModelViewManager.CommandManager.Factory.GenerateCommands(this);
                }

                return _commands;
            }
        }

        public bool CanExecuteCommand(IVPCommand command, object parameter)
        {
            // Deleting is refused only for a submodule that is fixed in its subslot; every other
            // command is allowed.
            if (command.Identifier.Name == "deleteComponent")
            {
                //Specific check
                if (GsdmlSubModule is VPSubModuleItem sub && sub.FixedInSubslot)
                    return false;
            }

            return true;
        }

        public void ExecuteCommand(IVPCommand command, object parameter)
        {
            // A null command is ignored.
            if (command == null) return;
            string commandName = command.Identifier.Name;
            switch (commandName)
            {
                case "deleteComponent":
                    // Deletion only acts when the owner is a VPProfinetGsdmlModule. The element is
                    // removed from its subslot and observers are told it was deleted; for other
                    // owners nothing happens.
                    if (ItemOwner is VPProfinetGsdmlModule ownerModule)
                    {
                        ownerModule.RemoveSubSlot(this);
                        this.UpdateObservers(EVPObjectAction.ItemDeleted);
                    }

                    break;
                default:
                    // All other commands are forwarded to the event manager, if one exists.
                    VPBindingManager.Instance.ModelViewManager.EventManager?.OnItemAction(this, command);
                    break;
            }
        }

        #endregion
    }
}
