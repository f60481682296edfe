/*
 * Models a VPElementCp element, the virtual-bus values it holds when it sits on board, and an
 * abstract base for fieldbus configurations. A nested creator registered with VPElementFactory
 * builds the element only for cpElement item data outside the EtherNET group. The constructor
 * decides whether the element is on board and registers its commands when a model-view manager
 * exists. On-board elements own a VPElementCpOnBoardValues object that reads numeric settings from
 * the item's configurations and definitions, raises property changes through the owning element,
 * and writes part of them back when Exchange calls Save. VPFieldbusConfiguration keeps an observer
 * list, forwards bus identity to its Subnet, and stores the slave list as XML on the master
 * element, finding slaves again by slaveGuid on Load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Pelnolia.VPSystem.Security;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.FieldbusSubnet;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Interfaces;


namespace Pelnolia.VPSystem.VPObjects.VPElements
{
    #region VPElementCp

    /// <summary>
    /// Command executer for a cpElement; its commands come from the shared CommandManager, and the
    /// add-device flow passes data and commands between items through the model-view manager's data
    /// and command stacks.
    /// </summary>
    public class VPElementCp : VPElement, IVPCommandExecuter, IVPElementCp
    {
        #region Fields

        /// <summary>
        /// Backing field for IsOnBoard; changing it through the property rebuilds OnBoardValues.
        /// </summary>
        bool _isOnBoard;
        private const string AddDeviceCommand = "addDevice";
        /// <summary>
        /// Definitions entry that the constructor reads and Exchange writes back.
        /// </summary>
        const string ParametrizationDisabledDefintionEntryName = "ParametrizationDisabled";

        #endregion

        #region Properties

        /// <summary>
        /// Hands a new nested creator to the factory and passes on the factory's registration
        /// result.
        /// </summary>
        public static bool RegisterCreator()
        {
            return VPElementFactory.Instance.RegisterCreator(new VPElementCpCreator());
        }

        public bool IsOnBoard
        {
            get { return _isOnBoard; }
            set
            {
                // Only a real change replaces OnBoardValues, so setting the current value again
                // keeps any edits held in the existing instance; a change in either direction
                // builds a fresh instance from ItemData.
                if (value != _isOnBoard)
                {
                    _isOnBoard = value;
                    OnBoardValues = new VPElementCpOnBoardValues(this, ItemData);
                }
            }
        }

        /// <summary>
        /// Stays null until IsOnBoard first changes, so only on-board elements have on-board
        /// values.
        /// </summary>
        public VPElementCpOnBoardValues OnBoardValues { get; private set; }
        uint _maxInputAddressArea;
        public uint MaxInputAddressArea
        {
            get { return _maxInputAddressArea; }
            set { _maxInputAddressArea = value; }
        }
        uint _maxOutputAddressArea;
        public uint MaxOutputAddressArea
        {
            get { return _maxOutputAddressArea; }
            set { _maxOutputAddressArea = value; }
        }

        public bool IsVirtuellCpElement { get; set; }

        /// <summary>
        /// Set by Init from the definitions entry interfaceSubSlotNumber when that entry parses as
        /// uint; otherwise it keeps its previous value, which is 0 on a new element.
        /// </summary>
        public uint InterfaceSubSlotNumber { get; protected set; }

        /// <summary>
        ///  is for the interfaceEnumerationClass
        /// </summary>
        public virtual string InterfaceDesignation
        {
            get
            {
                // Off-board elements have no designation, so callers get an empty string and
                // OnBoardValues is never touched.
                if (IsOnBoard)
                {
                    return OnBoardValues.InterfaceDesignation;
                }
                return string.Empty;
            }
        }

        public bool ParametrizationDisabled { get; set; }

        #endregion

        #region Constructor

        protected VPElementCp(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
            // The element counts as on board when a CPU or HMI component owns it, or when it is a
            // port itself; each assignment goes through the setter and therefore builds
            // OnBoardValues.
            if (owner is VPComponents.Interfaces.ICmpCpu || owner is VPComponents.Interfaces.Hmi.Base.IVPHmiComponent)
            {
                IsOnBoard = true;
            }
            if (this is IVPElementPort)
            {
                IsOnBoard = true;
            }
            // Without item data the element is returned without registered commands and without
            // reading the ParametrizationDisabled flag.
            if (data == null) return;
            // Command registration and reading ParametrizationDisabled both need a model-view
            // manager; without one the flag keeps its default of false.
            if (VPBindingManager.Instance.ModelViewManager != null)
            {
                VPBindingManager.Instance.ModelViewManager.CommandManager.RegisterCommands(this, null);
                ParametrizationDisabled = ItemData.Definitions.GetValue<bool>(ParametrizationDisabledDefintionEntryName, "value");
            }
        }

        #endregion

        #region VPItem

        protected override void OnDispose()
        {
            // Same guard as in the constructor, so elements created without a manager do not try
            // to unregister commands.
            if (VPBindingManager.Instance.ModelViewManager != null)
            {
                VPBindingManager.Instance.ModelViewManager.CommandManager.UnregisterCommands(this);
            }
            base.OnDispose();
        }

        public override void Init()
        {
            base.Init();
            // Reset first so that running Init again without an isVirtuell entry leaves the
            // element non-virtual.
            IsVirtuellCpElement = false;
            // CPU
            // get MaximumAreaSizesX (many Cpus have this properties customized)
            if (ItemOwner is VPComponents.Interfaces.ICmpCpu)
            {
                // Only a VPComponentCpu with technical parameters updates the limits; any other
                // ICmpCpu owner, or null parameters, leaves the previous values in place.
                var tempCpuComponent = ItemOwner as VPComponents.VPComponentCpu;
                if (tempCpuComponent?.TechnicalParameters != null)
                {
                    // Stores the highest zero-based offset rather than the size: an input area of
                    // 1024 gives 1023.
                    MaxInputAddressArea = tempCpuComponent.TechnicalParameters.InputAddressArea - 1;
                    MaxOutputAddressArea = tempCpuComponent.TechnicalParameters.OutputAddressArea - 1;
                }
            }
            else
            {
                // Owners that are not CPUs get zero limits.
                MaxInputAddressArea = 0;
                MaxOutputAddressArea = 0;
            }
            // get the virtuell flag
            int virtuell = 0;
            if (ItemData != null)
            {
                // A missing or non-numeric isVirtuell counts as 0; any other integer, such as 1 or
                // -1, marks the element virtual below.
                if (!int.TryParse(ItemData.Configurations.GetValue("isVirtuell", "value"), out virtuell))
                {
                    virtuell = 0;
                }
                uint slotNr;
                // A value that does not parse as uint, such as -1 or an empty string, leaves
                // InterfaceSubSlotNumber unchanged.
                if (uint.TryParse(ItemData.Definitions.GetValue("interfaceSubSlotNumber", "value"), out slotNr))
                {
                    InterfaceSubSlotNumber = slotNr;
                }
            }
            if (virtuell == 0)
            {
                IsVirtuellCpElement = false;
            }
            else
            {
                IsVirtuellCpElement = true;
            }
        }

        #endregion

        #region ICommandExecutor

        public virtual IVPCommand MainCommand
        {
            // Returns the first command flagged as main, or null when no command is flagged.
            get { return Commands.FirstOrDefault((cmd) => { return cmd.Identifier.IsMainCommand; }); }
        }

        private IVPCommands _commands;
        /// <summary>
        /// Built once on first access and then cached for the element's lifetime; a model-view
        /// manager must exist at that moment.
        /// </summary>
        public virtual IVPCommands Commands => _commands ?? (_commands = VPBindingManager.Instance.ModelViewManager.CommandManager.Factory.GenerateCommands(this));

        public virtual bool CanExecuteCommand(IVPCommand command, object parameter)
        {
            // Accepts every command; a command can only be refused by overriding this method.
            return true;
        }

        public virtual void ExecuteCommand(IVPCommand command, object parameter)
        {
            if (command != null)
            {
                // Commands are dispatched by identifier name; a null command does nothing.
                switch (command.Identifier.Name)
                {
                    case AddDeviceCommand:
                        // Only raises an item action with this element as sender; the item itself
                        // is added in the afterAddDevice branch from the data stack.
                        VPBindingManager.Instance.ModelViewManager.EventManager?.OnItemAction(this, command);
                        break;
                    case "afterAddDevice":
                        IVPItem resultItem = null;
                        // The first data-stack entry is the data for the new item; AddItem
                        // receives it together with DataTag read as a string and this element.
                        if (VPBindingManager.Instance.ModelViewManager.DataStack.Count != 0)
                        {
                            resultItem = OwnerProject.AddItem(VPBindingManager.Instance.ModelViewManager.DataStack[0],
                                VPBindingManager.Instance.ModelViewManager.DataTag as string, this);
                            // The project notifications run inside try so the dynamic handler in
                            // finally is invoked even if one of them throws; such an exception
                            // still propagates and then skips the stack cleanup below.
                            try
                            {
                                if (OwnerProject is IVPObject tempObject)
                                {
                                    tempObject.OnPropertyChanged("SubItems");
                                    tempObject.OnObjectChanged(EVPStatusChangeType.ItemAdded);
                                }
                                VPBindingManager.Instance.NotifyProjectTree();
                                VPBindingManager.Instance.ModelViewManager.ProjectManager.MessageNotification(VPSystemLanguageManager.Instance.GetText(5000057), EVPErrorTypes.Notification);

                            }
                            finally
                            {
                                VPDynamicEventManager.Instance.InvokeHandler("{1D4F1703-6D82-4E01-911F-A35CCC21FE0B}");
                            }
                            // The consumed entry and DataTag are cleared only after the add path
                            // completes, so the next afterAddDevice does not reuse them.
                            VPBindingManager.Instance.ModelViewManager.RemoveFromDataStack(VPBindingManager.Instance.ModelViewManager.DataStack[0]);
                            VPBindingManager.Instance.ModelViewManager.DataTag = null;
                        }
                        // is something in the command stack => execute it
                        if (VPBindingManager.Instance.ModelViewManager.CommandStack.Count != 0)
                        {
                            ((System.Windows.Input.ICommand)VPBindingManager.Instance.ModelViewManager.CommandStack[0]).Execute(null);
                            // A pending command on the command stack takes precedence: the first
                            // one is executed with a null parameter and then removed, and in that
                            // case CommandTag is ignored.
                            VPBindingManager.Instance.ModelViewManager.RemoveFromCommandStack(VPBindingManager.Instance.ModelViewManager.CommandStack[0]);
                        }
                        // is there a commandTag => try generate it in the new object
                        else
                        {
                            IVPCommand cmd = null;
                            // Otherwise CommandTag names a command to look up on the newly added
                            // item; a missing result item, an empty tag or no matching name means
                            // nothing further happens.
                            if (!string.IsNullOrEmpty(VPBindingManager.Instance.ModelViewManager.CommandTag as string))
                            {
                                if (resultItem is IVPCommandExecuter executer) cmd = executer.Commands.FirstOrDefault((candidate) => { return candidate.Identifier.Name == VPBindingManager.Instance.ModelViewManager.CommandTag as string; });
                            }
                            if (cmd != null)
                            {
                                // The action is raised with the new item as sender; a result that
                                // is not a VPItem is passed as a null sender.
                                VPBindingManager.Instance.ModelViewManager.EventManager.OnItemAction(resultItem as VPItem, cmd);
                            }
                        }
                        break;
                    default:
                        // Every other command is passed unchanged to the event manager, if one
                        // exists.
                        VPBindingManager.Instance.ModelViewManager.EventManager?.OnItemAction(this, command);
                        break;
                }
            }
        }

        #endregion

        /// <summary>
        /// Writes the element's editable state back to ItemData, on-board values first and then the
        /// ParametrizationDisabled flag, and always reports success.
        /// </summary>
        public virtual bool Exchange()
        {
            // OnBoardValues
            if (IsOnBoard)
            {
                OnBoardValues.Save();
            }
            // ParametrizationDisabled
            ItemData.Definitions.SetValue(ParametrizationDisabledDefintionEntryName, "value", ParametrizationDisabled);
            return true;
        }

        #region Inner Classes

        /// <summary>
        /// Builds the element for item data of class element and base type cpElement unless its
        /// group is EtherNET; null data or any other combination yields null.
        /// </summary>
        class VPElementCpCreator : VPElementFactoryCreator
        {
            public override VPElement Create(IVPItemOwner ownerDevice, IVPItemDataObject data, IVPProject ownerProject)
            {
                if(data == null) return null;
                if (data.ItemClass.Value == "element" && data.ItemBaseType.Value == "cpElement" && data.ItemGroup.Value != "EtherNET")
                {
                    return new VPElementCp(ownerDevice, data, ownerProject);
                }
                return null;
            }
        }

        #endregion
    }

    #endregion

    /// <summary>
    /// Holds the virtual-bus settings of an on-board element; they are read from item data at
    /// construction and changes are reported through the owning element.
    /// </summary>
    public class VPElementCpOnBoardValues
    {
        #region Fields

        private int _s7TypeCode;
        private int _vbusSizeIdentifier;
        private int _vbusTypeCode;
        private int _vbusInputAdress;
        private int _vbusOutputAdress;
        private int _vbusByteSize;
        private int _vbusChildSlot;
        /// <summary>
        /// The owner cast to IVPObject; every setter uses it to raise property changes.
        /// </summary>
        private IVPObject _ownerIVPObject;
        /// <summary>
        /// Stays Unknown unless the constructor finds a matching ioType/ioCategory pair.
        /// </summary>
        private EVPBusComponentType _vbusComponentType = EVPBusComponentType.Unknown;

        #endregion

        #region Properties

        public string InterfaceDesignation { get; private set; } = string.Empty;

        #region Virtual Busing

        public int VBusChildSlot
        {
            get { return _vbusChildSlot; }
            set
            {
                _vbusChildSlot = value;
                _ownerIVPObject.OnPropertyChanged("VBusChildSlot");
            }
        }

        public int VBusByteSize
        {
            get { return _vbusByteSize; }
            set
            {
                _vbusByteSize = value;
                _ownerIVPObject.OnPropertyChanged("VBusByteSize");
            }
        }

        public EVPBusComponentType BusComponentType
        {
            get { return _vbusComponentType; }
            set
            {
                _vbusComponentType = value;
                _ownerIVPObject.OnPropertyChanged("BusComponentType");
            }
        }

        public int S7TypeCode
        {
            get { return _s7TypeCode; }
            set
            {
                _s7TypeCode = value;
                _ownerIVPObject.OnPropertyChanged("S7TypeCode");
            }
        }

        public int VBusOutputAdress
        {
            get { return _vbusOutputAdress; }
            set
            {
                _vbusOutputAdress = value;
                // The change is raised under the name OutputStartAdress rather than the property's
                // own name, so listeners must watch that name.
                _ownerIVPObject.OnPropertyChanged("OutputStartAdress");
            }
        }

        public int VBusInputAdress
        {
            get { return _vbusInputAdress; }
            set
            {
                // Unlike the other setters, an unchanged value raises nothing here; a real change
                // is raised as InputStartAdress and is also passed to the owner's observers as a
                // property edit.
                if (_vbusInputAdress == value) return;

                _vbusInputAdress = value;
                _ownerIVPObject.OnPropertyChanged("InputStartAdress");
                // Notify observers.
                Owner.UpdateObservers(EVPObjectAction.PropertyEdited);
            }
        }

        public int VBusTypeCode
        {
            get { return _vbusTypeCode; }
            set
            {
                _vbusTypeCode = value;
                _ownerIVPObject.OnPropertyChanged("VBusTypeCode");
            }
        }

        public int VBusSizeIdentifier
        {
            get { return _vbusSizeIdentifier; }
            set
            {
                _vbusSizeIdentifier = value;
                _ownerIVPObject.OnPropertyChanged("VBusSizeIdentifier");
            }
        }

        /// <summary>
        /// Set to 0 by the constructor; it is neither read from nor written to item data here.
        /// </summary>
        public int ModulType { get; set; }
        public IVPItemDataObject ItemData { get; set; }
        public IVPElementCp Owner { get; set; }

        #endregion

        #endregion

        #region Constructor

        internal VPElementCpOnBoardValues(IVPElementCp owner, IVPItemDataObject data)
        {
            Owner = owner;
            _ownerIVPObject = Owner as IVPObject;
            ItemData = data;
            ModulType = 0;

            // Each numeric setting falls back to 0 when it is missing or non-numeric; the fields
            // are written directly, so no change notifications fire during construction.
            if (!int.TryParse(ItemData.Configurations.GetValue("vbusSizeIdentifier", "value"), out _vbusSizeIdentifier))
            {
                _vbusSizeIdentifier = 0;
            }
            if (!int.TryParse(ItemData.Configurations.GetValue("vbusTypeCode", "value"), out _vbusTypeCode))
            {
                _vbusTypeCode = 0;
            }
            if (!int.TryParse(ItemData.Configurations.GetValue("vbusInputAdress", "value"), out _vbusInputAdress))
            {
                _vbusInputAdress = 0;
            }
            if (!int.TryParse(ItemData.Configurations.GetValue("vbusOutputAdress", "value"), out _vbusOutputAdress))
            {
                _vbusOutputAdress = 0;
            }
            if (!int.TryParse(ItemData.Configurations.GetValue("byteSize", "value"), out _vbusByteSize))
            {
                _vbusByteSize = 0;
            }
            if (!int.TryParse(ItemData.Configurations.GetValue("typeCode", "value"), out _s7TypeCode))
            {
                _s7TypeCode = 0;
            }
            if (!int.TryParse(ItemData.Configurations.GetValue("childModulNo", "value"), out _vbusChildSlot))
            {
                _vbusChildSlot = 0;
            }
            // A non-empty childModulNr overrides childModulNo; if it is non-numeric, TryParse
            // still writes 0, so childModulNo 3 with childModulNr x gives a child slot of 0.
            string tempStringChildSlotNr = ItemData.Configurations.GetValue("childModulNr", "value");
            if (!string.IsNullOrEmpty(tempStringChildSlotNr))
            {
                int.TryParse(tempStringChildSlotNr, out _vbusChildSlot);
            }

            // definition
            InterfaceDesignation = ItemData.Definitions.GetValue("interfaceDesignation", "value");
            // The ioType/ioCategory pairs are checked one by one and cannot both match; for
            // example input with analog gives VBusAnalogInputComponent, while a pair not listed,
            // such as input with cp, stays Unknown.
            var tempIoType = ItemData.Definitions.GetValue("ioType", "value");
            var tempIoCategory = ItemData.Definitions.GetValue("ioCategory", "value");
            if (tempIoType == "input" && tempIoCategory == "digital")
            {
                _vbusComponentType = EVPBusComponentType.VBusDigitalInputComponent;
            }
            if (tempIoType == "output" && tempIoCategory == "digital")
            {
                _vbusComponentType = EVPBusComponentType.VBusDigitalOutputComponent;
            }
            if (tempIoType == "input" && tempIoCategory == "analog")
            {
                _vbusComponentType = EVPBusComponentType.VBusAnalogInputComponent;
            }
            if (tempIoType == "output" && tempIoCategory == "analog")
            {
                _vbusComponentType = EVPBusComponentType.VBusAnalogOutputComponent;
            }
            if (tempIoType == "inoutput" && tempIoCategory == "cp")
            {
                _vbusComponentType = EVPBusComponentType.VBusInOutComponent;
            }
            if (tempIoType == "im" && tempIoCategory == "im")
            {
                _vbusComponentType = EVPBusComponentType.VBusImComponent;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Stores only the input address, output address and byte size; the other values read in
        /// the constructor are not written back here.
        /// </summary>
        internal void Save()
        {
            ItemData.Configurations.SetValue("vbusInputAdress", "value", _vbusInputAdress);
            ItemData.Configurations.SetValue("vbusOutputAdress", "value", _vbusOutputAdress);
            ItemData.Configurations.SetValue("byteSize", "value", _vbusByteSize);
        }

        #endregion
    }

    /// <summary>
    /// Base for fieldbus configurations: derived classes supply slave management, while this class
    /// handles observers, bus identity backed by Subnet, and saving and loading the slave list in
    /// MasterElement's configurations.
    /// </summary>
    public abstract class VPFieldbusConfiguration : VPObject, IVPFieldbusConfiguration
    {
        #region Events

        /// <summary>
        /// This events are used to define a list of observers that will be notified on changes in the FieldbusConfigruation.
        /// It uses the generic class Tuple to define the notification. The Tuple hold 3 different values:
        /// - Item1 (object): Reference to the affected item as an object
        /// - Item2 (EVPObjectAction): Enumartion value, that specifies the status change of the item
        /// - Item3 (EventArgs): Optional EventArgs type that is needed, when the the affected itmes needes to be get
        /// from the observer, for example if the item has been removed by the sender of the event.
        /// </summary>
        private readonly List<IObserver<Tuple<object, EVPObjectAction, EventArgs>>>
            _observers = new List<IObserver<Tuple<object, EVPObjectAction, EventArgs>>>();

        public event EventHandler CycleTimeOfIoDataChanged;

        #endregion

        #region VPSystemSubject<Tuple<object, EVPSlaveObjectAction, EventArgs>> Members

        /// <summary>
        /// Realisation of the Subscribe method of the generic IObservable interface. This is the actual method used to
        /// actually subscribe to a provider. A IDisposable object will be returned which can be used to unsubscribe from
        /// the provider.
        /// For a detailed explanation of it see Remarks  (
        /// http://msdn.microsoft.com/de-de/library/dd990333(v=vs.110).aspx#credits).
        /// </summary>
        /// <param name="observer">IObserver which subscribes to this provider.</param>
        /// <returns>Object that implements the IDisposable interface. Used to unsubscribe from this provider.</returns>
        /// <see cref="VPSystemObserverUnsubscriber"/>
        public IDisposable Subscribe(IObserver<Tuple<object, EVPObjectAction, EventArgs>> observer)
        {
            // A repeated subscription is not added twice, but each call still returns its own
            // unsubscriber for the same observer.
            if (!_observers.Contains(observer))
            {
                _observers.Add(observer);
            }
            return new VPTypes.Observer.VPSystemObserverUnsubscriber<Tuple<object, EVPObjectAction, EventArgs>>
                (_observers, observer);
        }

        /// <summary>
        /// Protected method. Notifies every observer that have been subscribed to this subject about a change.
        /// Every observer gets the message with help of this method.
        /// </summary>
        /// <param name="affectedItem">
        /// Reference to the item as an object, that has been modified. In most cases the sender of this event.
        /// </param>
        /// <param name="itemStatus">Additional information about the item status on the action and kind of change.</param>
        /// <param name="eventArg">Arguments which needed to be transmitted when the command was sent.</param>
        /// <example>
        /// Following example shows how to send a notification to the registered observers.
        /// <code>
        /// UpdateObservers(this, EVPObjectAction.PropertyEdited, null);
        /// </code>
        /// </example>
        protected void UpdateObservers(object affectedItem, EVPObjectAction itemStatus, EventArgs eventArg)
        {
            // Each subscriber receives a new tuple instance, in subscription order.
            _observers.ForEach(delegate (IObserver<Tuple<object, EVPObjectAction, EventArgs>> item)
            {
                item.OnNext(new Tuple<object, EVPObjectAction, EventArgs>(affectedItem, itemStatus, eventArg));
            });
        }

        #endregion

        #region Inner Classes

        /// <summary>
        /// Inner class. EventArgs specialization that defines information about an slave move
        /// </summary>
        public class VPSlaveMovedArgs : EventArgs
        {
            /// <summary>
            /// Index where the slave has been originally located
            /// </summary>
            public int OldIndex;

            /// <summary>
            /// Index where the slave should be moved to
            /// </summary>
            public int NewIndex;

            /// <summary>
            /// Constructor. Initializes the object with the given values.
            /// </summary>
            /// <param name="oldIndex">Index where the slave has been originally located</param>
            /// <param name="newIndex">Index where the slave should be moved to</param>
            public VPSlaveMovedArgs(int oldIndex, int newIndex)
            {
                this.OldIndex = oldIndex;
                this.NewIndex = newIndex;
            }
        }

        #endregion

        #region IVPFieldbusConfiguration

        public abstract EVPFieldbusType FieldbusType
        {
            get;
        }

        public abstract bool TestAddSlave(IVPItemDataObject data);

        /// <summary>
        /// Load calls this with appendNewItem false when restoring saved slaves; the public
        /// AddSlave overloads pass true.
        /// </summary>
        public abstract bool AddSlave(IVPItem item, bool appendNewItem, int index = -1);

        public abstract void RemoveSlave(IVPDevice device);

        public abstract void RemoveSlave(IVPDevice device, bool keepDeviceAlive);

        public abstract bool TestMoveSlave(IVPDevice busDevice, int toPosition);

        public abstract void MoveSlave(IVPDevice busDevice, int toPosition);

        public abstract bool GenerateVariablesForComponent(IVPBusComponent component, IElemVariablesConfiguration variablesConfiguration);

        public abstract bool UpdateComponentsVariables(IVPBusComponent component);

        public abstract bool UpdateElementsVariables(IVPElementIo element);

        public abstract void DeregisterSdbManager();

        public abstract bool PrepareReportData(IVPItemDataObject targetItem);

        #endregion

        #region IVPSlaveConfiguration

        /// <summary>
        /// These four properties forward to Subnet, so Subnet must be assigned before they are read
        /// or set, including by LoadMasterConfiguration and Save.
        /// </summary>
        public virtual string NameOfBussystem
        {
            get { return Subnet.NameOfBussystem; }
            set { Subnet.NameOfBussystem = value; }
        }

        public virtual int NumberOfBussystem
        {
            get { return Subnet.NumberOfBussystem; }
            set { Subnet.NumberOfBussystem = value; }
        }

        public virtual int S7SubnetIdHiWord
        {
            get { return Subnet.S7SubnetIdHiWord; }
            set { Subnet.S7SubnetIdHiWord = value; }
        }

        public virtual int S7SubnetIdLoWord
        {
            get { return Subnet.S7SubnetIdLoWord; }
            set { Subnet.S7SubnetIdLoWord = value; }
        }

        /// <summary>
        /// Save walks this list to build the slaves XML; only derived classes can set it.
        /// </summary>
        public virtual IEnumerable<VPDevice> Slaves
        {
            get;
            protected set;
        }

        /// <summary>
        /// The UI uses this property for checking whether there is enough space to plug a slave device to the Fieldbus.
        /// This has been created to avoid having to expose the huge VPDevice list needed by the engine logic.
        /// </summary>
        public IEnumerable<IVPDevice> SlaveDeviceInterfaces => Slaves;

        public IVPIElemFieldbusMaster MasterElement { get; protected set; }

        #endregion

        #region IVPFieldbusConfiguration

        public int DiagnosticAddress { get; set; }

        /// <summary>
        /// Decides whether busDiagnosticAddress is read and written; false unless a derived class
        /// overrides it.
        /// </summary>
        public virtual bool SupportDiagnosticAddress => false;

        public virtual bool IsFieldbusDiagnosticsSupported => false;

        /// <summary>
        /// This is irrelevant when the Fieldbus is Profibus. It has been added here as a hack for the MB TCP connection
        /// </summary>
        public virtual uint CycleTimeOfIoData { get; set; }

        public virtual bool SupportedSynchronizeWithOb6X { get; set; }

        public virtual bool Init()
        {
            return true;
        }

        /// <summary>
        /// Rebuilds the slave list from the saved slaves XML: each device entry with a non-empty
        /// guid is matched against the project's devices by their slaveGuid value, and the first
        /// match is added with appendNewItem false.
        /// </summary>
        public bool Load()
        {
            var xSlaves = MasterElement.ItemData.Configurations.GetXmlValue("slaves", "x_value");
            if (xSlaves != null)
            {
                foreach (var xDevice in xSlaves.XPathSelectElements("device"))
                {
                    var attributeGuid = xDevice.Attribute("guid");
                    if (string.IsNullOrEmpty(attributeGuid?.Value)) continue;

                    // A malformed guid string throws FormatException here, which ends the load.
                    var deviceGuid = new Guid(attributeGuid.Value);
                    foreach (var lstDevice in MasterElement.OwnerProject.Devices)
                    {
                        IVPItem device = lstDevice;
                        if (device != null)
                        {
                            var sDeviceGuid = device.ItemData.Configurations.GetValue("slaveGuid", "value");
                            if (!string.IsNullOrEmpty(sDeviceGuid))
                            {
                                // Only the guid attribute is compared; the type attribute written
                                // by Save is not used, and entries with no matching device are
                                // skipped.
                                if (deviceGuid.CompareTo(new Guid(sDeviceGuid)) == 0)
                                {
                                    AddSlave(device, false);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Each group is checked on one key only; busId, subNetLoWord and busDiagnosticAddress are
        /// then parsed with int.Parse, which throws if they are missing or non-numeric.
        /// </summary>
        protected void LoadMasterConfiguration()
        {
            // bus name and number
            if (!string.IsNullOrEmpty(MasterElement.ItemData.Configurations.GetValue("busName", "value")))
            {
                NameOfBussystem = MasterElement.ItemData.Configurations.GetValue("busName", "value");
                NumberOfBussystem = int.Parse(MasterElement.ItemData.Configurations.GetValue("busId", "value"));
            }
            // S7SubnetId
            if (!string.IsNullOrEmpty(MasterElement.ItemData.Configurations.GetValue("subNetHiWord", "value")))
            {
                S7SubnetIdHiWord = int.Parse(MasterElement.ItemData.Configurations.GetValue("subNetHiWord", "value"));
                S7SubnetIdLoWord = int.Parse(MasterElement.ItemData.Configurations.GetValue("subNetLoWord", "value"));
            }
            // diagnostic address
            if (SupportDiagnosticAddress && !string.IsNullOrEmpty(MasterElement.ItemData.Configurations.GetValue("busDiagnosticAddress", "value")))
            {
                DiagnosticAddress = int.Parse(MasterElement.ItemData.Configurations.GetValue("busDiagnosticAddress", "value"));
            }
        }

        public bool Save()
        {
            // Each slave becomes a device element carrying its runtime type name and its
            // slaveGuid; Load reads back only the guid.
            var xSlaves = new XElement("slaves");
            foreach (var device in Slaves)
            {
                var xDevice = new XElement("device");
                xDevice.Add(new XAttribute("type", device.GetType()));
                var deviceGuid = device.ItemData.Configurations.GetValue("slaveGuid", "value");
                xDevice.Add(new XAttribute("guid", deviceGuid));
                xSlaves.Add(xDevice);
            }
            // The whole slaves element is replaced on every save, so slaves that were removed
            // disappear from the stored list.
            MasterElement.ItemData.Configurations.SetValue("slaves", "x_value", xSlaves);
            // BusName and BusNumber
            MasterElement.ItemData.Configurations.SetValue("busName", "value", NameOfBussystem);
            MasterElement.ItemData.Configurations.SetValue("busId", "value", NumberOfBussystem);
            // S7SubnetId
            MasterElement.ItemData.Configurations.SetValue("subNetHiWord", "value", S7SubnetIdHiWord);
            MasterElement.ItemData.Configurations.SetValue("subNetLoWord", "value", S7SubnetIdLoWord);
            // DiagnosticAddress
            if (SupportDiagnosticAddress)
            {
                // Written only when diagnostic addresses are supported, the same condition used
                // when loading.
                MasterElement.ItemData.Configurations.SetValue("busDiagnosticAddress", "value", DiagnosticAddress);
            }
            return true;
        }

        public bool Exchange()
        {
            // For a fieldbus configuration, Exchange is the same as Save.
            return Save();
        }

        public bool Download()
        {
            throw new NotImplementedException();
        }

        public bool Upload()
        {
            throw new NotImplementedException();
        }

        public bool Export()
        {
            throw new NotImplementedException();
        }

        public bool Import()
        {
            throw new NotImplementedException();
        }

        public bool Compare(IElementConfiguration config)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This method is used to add a new item to the Fieldbus. Items can be: Device (slave) or subnet (master)
        /// </summary>
        public bool AddSlave(IVPItem item)
        {
            // Passes appendNewItem true and leaves the index at its default of -1.
            return AddSlave(item, true);
        }

        public bool AddSlave(IVPItem item, int index)
        {
            // Passes the given index along with appendNewItem true.
            return AddSlave(item, true, index);
        }

        #endregion

        #region IVPFieldbusMasterConfiguration

        /// <summary>
        /// Backs the bus name, the bus number and the two S7 subnet id words.
        /// </summary>
        public IVPSubnet Subnet { get; set; }

        #endregion
    }
}
