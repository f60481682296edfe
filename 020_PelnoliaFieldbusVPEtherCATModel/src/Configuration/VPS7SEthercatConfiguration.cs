using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Windows;
using Pelnolia.Fieldbus.Base.Contracts;
using Pelnolia.Fieldbus.VPEtherCAT.Languages;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Masters;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Slaves;
using EcCore;
using Pelnolia.Fieldbus.VPEtherCAT.Model.ModuleParameter;
using Pelnolia.Fieldbus.VPEtherCAT.Model.AddressManager;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Drives;
using Pelnolia.Fieldbus.VPEtherCAT.Model.EsiManagement;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement.CatalogFilters;
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPDocument.HwConfig;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using Pelnolia.VPSystem.VPObjects.VPModuls.FieldbusSubnet;
using Pelnolia.S7System.S7Variable;
using Pelnolia.S7System.S7VariableTable;
using Pelnolia.Fieldbus.Base.Subnet;
using Pelnolia.Fieldbus.Base.Subnet.Ethernet;
using static Pelnolia.VPSystem.VPManagement.VPDataConvertFunction;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Constants;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.VPSystem.VPTypes.Observer;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using EcEniEngine;
using EcViewModel;
using EcViewModel.TreeVM;
using EcResources.Logger;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.Configuration
{
    /// <summary>
    /// Project-side EtherCAT configuration for one master element. EthercatSlaves holds one slave
    /// element per slave device registered with this master, and it is the list that lookups,
    /// moves, saving and address work walk. Most members that touch the configurator dereference
    /// EthercatModelInstance, so they are only usable after Init has created it.
    /// </summary>
    public class VPS7SEthercatConfiguration : VPEthercatConfigurationBase, IVPS7SEthercatConfiguration
    {
        /// <summary>
        /// Master element passed to the constructor. It supplies the owner project, the persisted
        /// item data (slaves, eni, ecc, bus values) and the IP address string.
        /// </summary>
        private readonly IVPS7SEthercatMasterElement _studioEthercatMasterElement;
        /// <summary>
        /// Set in Init only when the master element's owner is a VPComponentCpu and null until
        /// then. MasterEmiName, address calculation, compile flags and report data all go through
        /// it.
        /// </summary>
        private VPComponentCpu _cpuComponent;
        /// <summary>
        /// True while this class edits project devices on behalf of the configurator. AddModule
        /// returns at once while it is set, and AddSlave(IVPItem) reads it through IsFromSync to
        /// decide whether to create a configurator slave. The notification handler's finally block
        /// and AddModule's finally block both clear it.
        /// </summary>
        private bool _isFromSync;
        private NotificationCode _lastNotification;
        private bool _operationPending;
        /// <summary>
        /// True only during the full rebuild that follows a disconnect after a bus scan. While it
        /// is set, AddSlave(IEnumerable) skips the slot-position calculation and passes slot -1 to
        /// AppendDevice.
        /// </summary>
        private bool _isBusScanActive;
        /// <summary>
        /// Set by EBusScanFinished and read and cleared by the next EDisconnected notification. A
        /// disconnect therefore triggers a rebuild only once per scan.
        /// </summary>
        private bool _isBusScanPerformed;

        /// <summary>
        /// Raised from the notification handler whenever the configurator's CycleTimeUs differs
        /// from the cached _cycleTimeOfIoData. The cache is updated before the event fires, so
        /// handlers see the new value.
        /// </summary>
        public event EventHandler CycleTimeOfIoDataChanged;

        /// <summary>
        /// Catalog GUID of the generic device template. AddSlave(IEnumerable) falls back to it when
        /// GetDevicesCatalogItem finds no matching drive or periphery template.
        /// </summary>
        public readonly Guid EsiDeviceGuid = new Guid("AF9A773C-AD83-4DFF-81BA-10F5C0242BF9");

        /// <summary>
        /// This  UUID is use for addition and update of the slot  configuration of the element and component.
        /// </summary>
        public readonly Guid EsiModuleGuid = new Guid("1242219B-BCB0-46D5-9BAE-834089DB375C");

        /// <summary>
        /// This field contains the needed value for defining objects for variables
        /// </summary>
        private static readonly Guid GUID_021_FFFFFF = new Guid("33DEBE03-FE17-4CB3-A506-C89156976866");

        /// <summary>
        /// This field contains the needed value for defining objects for variables
        /// </summary>
        private static readonly Guid GUID_022_FFFFFF = new Guid("2483C0B4-9B60-412A-9FEF-B86CE97AC562");

        /// <summary>
        /// This field contains the needed value for defining analog objects for variables
        /// </summary>
        private static readonly Guid GUID_031_FFFFFF = new Guid("3F2C6095-B401-4299-8401-752F30FE5342");

        /// <summary>
        /// This field contains the needed value for defining objects for variables
        /// </summary>
        private static readonly Guid GUID_032_FFFFFF = new Guid("F6F6F2C3-B233-4BF2-BFE6-E7D0C34313EE");

        /// <summary>
        /// Fallback used by the IpAddress getter when no master element exists, and the place where
        /// the setter stores the value in that case.
        /// </summary>
        private string _defaultIpAddress = "192.168.0.1";
        /// <summary>
        /// Cached cycle time in microseconds, compared against the configurator's CycleTimeUs on
        /// each notification handled in config mode. This is the starting value before the first
        /// comparison.
        /// </summary>
        private uint _cycleTimeOfIoData = 1000;
        /// <summary>
        /// Observers registered through Subscribe. UpdateObservers sends each of them an (item,
        /// action, args) tuple when AddSlave(IVPItem) completes or RemoveSlave(IVPDevice) runs.
        /// </summary>
        private readonly List<IObserver<Tuple<object, EVPObjectAction, EventArgs>>> _observers = new List<IObserver<Tuple<object, EVPObjectAction, EventArgs>>>();

        /// <inheritdoc />
        public VPS7SEthercatConfiguration(
            IVPS7SEthercatMasterElement masterElement)
            : base(masterElement)
        {
            // Stored under the concrete interface type so that members needing
            // IVPS7SEthercatMasterElement (IP string, owner project, on-board values) can reach it
            // without casting.
            _studioEthercatMasterElement = masterElement;
            
            /** read last EtherCAT subnet if one exists  */
            var ethernetInterface = _studioEthercatMasterElement.ItemOwner.SubItems.OfType<IVPDeviceEthernetInterface>().SingleOrDefault(cp => cp.IsVirtual);
            // Stays null when the owner has no virtual Ethernet interface, and the three subnet
            // values below then fall back to fixed defaults. SingleOrDefault throws
            // InvalidOperationException if the owner has more than one virtual Ethernet interface.
            IVPEthernetIpSubnet lastCreatedSubnet = null;
            if (null != ethernetInterface)
                lastCreatedSubnet = VPSubnetToolbox.SubnetFactoryManagerInstance.GetSubnet<IVPEthernetIpSubnet>(ethernetInterface);

            // A fresh subnet is created for this master each time. Only NumberOfBussystem and the
            // two S7 subnet id words are copied from the previously created subnet.
            Subnet = VPSubnetToolbox.SubnetFactoryManagerInstance.CreateEthernetIpSubnet(masterElement);
            Subnet.Initialize(52479, "EC-Mastersystem");
            // Each of the three values is taken from the earlier subnet when one was found,
            // otherwise from the literal default on the same line.
            Subnet.NumberOfBussystem = (null != lastCreatedSubnet) ? lastCreatedSubnet.NumberOfBussystem : 100;
            Subnet.S7SubnetIdHiWord = (null != lastCreatedSubnet) ? lastCreatedSubnet.S7SubnetIdHiWord : 14;
            Subnet.S7SubnetIdLoWord = (null != lastCreatedSubnet) ? lastCreatedSubnet.S7SubnetIdLoWord : 192;
            
            MasterInstance = 0;
            EthercatSlaves = new System.Collections.ObjectModel.Collection<VPEthercatSlaveElement>();
            Is7004Enabled = true;

            EthercatSlaves = new System.Collections.ObjectModel.Collection<VPEthercatSlaveElement>();
        }

        /// <inheritdoc />
        public override IVPEthercatMasterElement EthercatMasterElement
        {
            // Returns the same instance that was passed to the constructor, typed as the general
            // master interface that the base class expects.
            get { return _studioEthercatMasterElement; }
        }
        #region IVPEthercatConfiguration Members
        /// <inheritdoc />
        IVPIElemFieldbusMaster IVPFieldbusConfiguration.MasterElement { get { return _studioEthercatMasterElement; } }

        /// <summary>
        /// Both interface views of NameOfBussystem read the subnet's name and write through
        /// SetNameOfBussystem, so property-change notifications fire whichever interface the caller
        /// uses.
        /// </summary>
        string IVPS7NetworkPropertiesHolder.NameOfBussystem
        {
            get { return NameOfBussystem; }
            set { SetNameOfBussystem(value); }
        }

        string IVPEthercatConfiguration.NameOfBussystem
        {
            get { return Subnet.NameOfBussystem; }
            set { SetNameOfBussystem(value); }
        }

        /// <summary>
        /// Both interface views of NumberOfBussystem read and write the subnet directly. Unlike the
        /// name, changing the number raises no property-change notification.
        /// </summary>
        int IVPS7NetworkPropertiesHolder.NumberOfBussystem
        {
            get { return Subnet.NumberOfBussystem; }
            set { Subnet.NumberOfBussystem = value; }
        }

        int IVPEthercatConfiguration.NumberOfBussystem
        {
            get { return Subnet.NumberOfBussystem; }
            set { Subnet.NumberOfBussystem = value; }
        }

        /// <inheritdoc />
        public override String NameOfBussystem
        {
            get { return Subnet.NameOfBussystem; }
            set { SetNameOfBussystem(value); }
        }

        /// <summary>
        /// Gets the slaves.
        /// </summary>
        /// <value>The slaves.</value>
        public IEnumerable<VPDevice> Slaves
        {
            get
            {
                // Lazily yields the device two levels above each slave element (element, then
                // component, then device). Null elements and elements whose grandparent is not a
                // VPDevice are skipped. Each enumeration walks EthercatSlaves as it is at that
                // moment, so adding or removing slaves during enumeration throws from the
                // collection.
                foreach (VPEthercatSlaveElement element in EthercatSlaves)
                {
                    if (null == element)
                    {
                        continue;
                    }

                    VPDevice slaveDevice = element.ItemOwner.ItemOwner as VPDevice;
                    if (null != slaveDevice)
                    {
                        yield return slaveDevice;
                    }
                }
            }
        }

        public IEnumerable<IVPDevice> SlaveDeviceInterfaces
        {
            get
            {
                // Same lazy sequence as Slaves, exposed through the interface type.
                return Slaves;
            }
        }

        /// <inheritdoc />
        public VPComponentCpu Cpu
        {
            get
            {
                // Null until Init has found a CPU as the master element's owner.
                return _cpuComponent;
            }
        }

        /// <inheritdoc />
        public override string MasterEmiName
        {
            // Comes from the CPU component found in Init, so it is only valid after Init and only
            // when the master sits under a CPU.
            get { return Cpu.ModulOrderInfo; }
        }

        /// <inheritdoc />
        public override string IpAddress
        {
            get
            {
                /* ArgumentNullException shouldnt getting fired but happened on startup??? */
                if (_studioEthercatMasterElement == null && EthercatMasterElement == null)
                {
                    return _defaultIpAddress;
                }

                // When a master element exists, its own IP string is returned. The stored default
                // is returned only when there is no master element.
                if (_studioEthercatMasterElement != null)
                {
                    return _studioEthercatMasterElement.IpAddressAsString;
                }

                return _defaultIpAddress;
            }

            set
            {
                // Without a master element, the value is kept in the default field so that the
                // getter returns it later. With a master element, it goes straight to the element.
                if (_studioEthercatMasterElement == null)
                {
                    _defaultIpAddress = value;
                    return;
                }

                _studioEthercatMasterElement.IpAddressAsString = value;
            }
        }

        public bool IsFromSync
        {
            // Read-only view of _isFromSync. AddSlave(IVPItem) checks it to tell
            // configurator-driven additions apart from project-driven ones.
            get { return _isFromSync; }
        }

        public override bool IsStandAlone
        {
            get
            {
                // Fixed to false for this S7 configuration, so Init always tries to read the
                // stored configurator project from the master element.
                return false;
            }
        }

        #endregion

        /// <inheritdoc />
        public override bool Init()
        {
            // Base initialization runs first. If it fails, nothing else is set up and IsInitialize
            // stays false.
            if (!base.Init())
            {
                return false;
            }

            // The CPU is taken only from the master element's direct owner, and any other owner
            // type leaves Cpu null.
            if (_studioEthercatMasterElement.ItemOwner is VPComponentCpu)
            {
                _cpuComponent = _studioEthercatMasterElement.ItemOwner as VPComponentCpu;
            }

            // Load runs before the model instance exists. It registers the saved devices through
            // AddSlave(item, false), which does not create configurator slaves in that mode, and
            // it reads the ENI bytes and bus values.
            Load();

            byte[] eniFile = null;
            if (!IsStandAlone)
            {
                // The stored configurator project is the "ecc" value that Save writes. Null or
                // zero-length data counts as no project, and the model then starts without one.
                var eniValueInstance = _studioEthercatMasterElement.ItemData.Configurations.GetValue("ecc").GetValueInstance("v_value");
                if (null != eniValueInstance)
                {
                    byte[] eniFileFromStorage = (byte[])eniValueInstance.Value;
                    if (eniFileFromStorage != null && eniFileFromStorage.Length > 0)
                    {
                        eniFile = eniFileFromStorage;
                    }
                }
            }

            // The model instance is created with the stored project or with null. A null result
            // makes Init return false before the address manager exists.
            EthercatModelInstance = VPEthercatModelManager.Instance.CreateNewInstance(this, _studioEthercatMasterElement, eniFile);
            if (null == EthercatModelInstance)
            {
                return false;
            }

            // The address manager is built from this configuration after the model instance
            // exists, because address calculation reads configurator slaves through it.
            AdressManager = new VPS7SEtherCatAdressManager(this);
            AdressManager.Init();

            // Synchronization runs only when a stored project was passed in. Without one, the
            // configurator has no slaves to link the saved devices to.
            if (null != eniFile && eniFile.Length > 0)
            {
                SynchronizeModells();
            }

            // Set only on the success path, after the model, the address manager and the optional
            // synchronization are done.
            IsInitialize = true;

            return true;
        }

        /// <summary>
        /// The same observer is never added twice. The returned unsubscriber is built over the
        /// shared _observers list together with this observer.
        /// </summary>
        public IDisposable Subscribe(IObserver<Tuple<object, EVPObjectAction, EventArgs>> observer)
        {
            if (!_observers.Contains(observer))
                _observers.Add(observer);
            return new VPSystemObserverUnsubscriber<Tuple<object, EVPObjectAction, EventArgs>>(_observers, observer);
        }

        protected void UpdateObservers(object affectedItem, EVPObjectAction itemStatus, EventArgs eventArg)
        {
            // Observers are called one after another in registration order on the calling thread.
            // An exception thrown by one of them propagates to the caller and skips the rest.
            _observers.ForEach(item => item.OnNext(new Tuple<object, EVPObjectAction, EventArgs>(affectedItem, itemStatus, eventArg)));
        }

        /// <summary>
        /// Turns configurator notifications into project changes. The checks before the try block
        /// return without running the finally block. The cycle-time check comes before the
        /// IsFromFramework check, so cycle time is tracked even while this class itself drives the
        /// configurator. Cases that affect addresses only set addressesChanged, and a single
        /// recalculation runs after the switch. Returns inside the try block (for example after an
        /// ebus slot clear) skip that recalculation, but the finally block still runs.
        /// </summary>
        public override void EcDeviceGenericNotificationEvent(object sender, GenericNotificationEventArgs args)
        {
            if (EthercatMasterElement == null)
            {
                return;
            }

            // Notifications are handled only while the configurator view is in configuration mode.
            // Online and other modes are ignored.
            if (EthercatModelInstance.EcMainDialogViewModel.CurrOpMode != OperationMode.EConfig)
            {
                return;
            }
            if (null == EthercatModelInstance || null == EthercatModelInstance.EthercatDevice || null == EthercatModelInstance.EthercatDevice.SettingsData)
            {
                return;
            }
            // Compares the configurator's current cycle time with the cache and raises
            // CycleTimeOfIoDataChanged only on a real change. For example, a change from 1000 to
            // 2000 microseconds raises the event once, and later notifications still at 2000 raise
            // nothing.
            if (_cycleTimeOfIoData != EthercatModelInstance.EthercatDevice.SettingsData.Settings.CycleTimeUs)
            {
                _cycleTimeOfIoData = EthercatModelInstance.EthercatDevice.SettingsData.Settings.CycleTimeUs;
                CycleTimeOfIoDataChanged?.Invoke(this, EventArgs.Empty);
            }
            // IsFromFramework is set by this class while it edits the configurator
            // (AddSlave(IVPItem), RemoveSlave(IVPDevice), MoveSlave, RemoveModule). The
            // notifications those edits cause stop here so they are not mirrored back into the
            // project.
            if (IsFromFramework)
            {
                return;
            }
            try
            {
                // addressesChanged collects cases that change addresses, so that the addresses are
                // recalculated once after the switch.
                bool addressesChanged = false;
                // Each case reads args.Data in the shape its notification code implies. A cast
                // that does not fit throws, and the outer catch reports the exception.
                switch (args.Code)
                {
                    // Data is an object array whose first item is the list of hot-connected
                    // slaves. Each listed slave is removed from the project and then re-added
                    // through OnNewSlavesAdded, so the view picks up the new node ids. An empty
                    // list changes nothing.
                    case EcCore.NotificationCode.HotConnectFinished:
                        { // sets addressesChanged to update view's new node ids after hot connect
                            LogManager.GlobalLogger.LogWarn(EcResources.Language.EcLanguageManager.Instance.GetText(29165));
                            List<EcSlave> list = (List<EcSlave>)((object[])args.Data)[0];
                            if (!list.Any())
                            {
                                break;
                            }
                            foreach (EcSlave item in list)
                            {
                                RemoveSlave(item);
                            }
                            OnNewSlavesAdded(list);
                            addressesChanged = true;
                            break;
                        }

                    // A changed station address needs no tree edits, only the address
                    // recalculation after the switch.
                    case EcCore.NotificationCode.EOnSlaveAddressChanged:
                        addressesChanged = true;
                        break;

                    // The compile flag is set first, even when Data turns out not to be a slave. A
                    // non-slave payload then returns inside the try block, so the finally block
                    // runs but no address recalculation happens.
                    case EcCore.NotificationCode.EOnInitCmdTabChanged:
                        {
                            SignalEthercatConfigurationCompileRequired();
                            var changedSlave = args.Data as EcSlave;
                            if (null == changedSlave)
                            {
                                return;
                            }

                            // When the slave's parameter model has init commands and cannot read
                            // its parameters back from them, the user is told through a dialog.
                            // The loop then continues with the modules.
                            VPDeviceParameterModel parameterModel = VPParameterModelFactory.GeSlaveParameterModel(changedSlave);
                            if (null != parameterModel && parameterModel.IsInitCommandExist() && !parameterModel.UpdateParameterFromInitCommand())
                            {
                                VPDialogProviderFactory.ShowUserRequestDialog(
                                    EcResources.Language.EcLanguageManager.Instance.GetText(3201),
                                    string.Format(EcResources.Language.EcLanguageManager.Instance.GetText(3201), changedSlave.Name),
                                    null,
                                    null,
                                    EVPMessageButtons.OK,
                                    "/Pelnolia.Icons;component/Basic/Help_128.png",
                                    null,
                                    0);
                            }

                            // Each slot-module pair's parameter model is refreshed the same way. A
                            // null model stops the loop for the remaining modules, while an
                            // exception is reported for that module only and the loop moves on.
                            foreach (EcEniEngine.EcConfigSlotModulePair modulePair in changedSlave.EniSlave.SlaveConfig.Settings.SlotModulePairs)
                            {
                                try
                                {
                                    parameterModel = VPParameterModelFactory.GetModuleParameterModel(changedSlave, modulePair);
                                    if (null == parameterModel)
                                    {
                                        break;
                                    }

                                    if (parameterModel.IsInitCommandExist() && !parameterModel.UpdateParameterFromInitCommand())
                                    {
                                        VPDialogProviderFactory.ShowUserRequestDialog(
                                            EcResources.Language.EcLanguageManager.Instance.GetText(3201),
                                            string.Format(EcResources.Language.EcLanguageManager.Instance.GetText(3201), modulePair.Module.Name),
                                            null,
                                            null,
                                            EVPMessageButtons.OK,
                                            "/Pelnolia.Icons;component/Basic/Help_128.png",
                                            null,
                                            0);
                                    }
                                }
                                catch (Exception)
                                {
                                    string info = string.Format("{0} - {1}", changedSlave.Name, modulePair.CustomModuleName);
                                    new VPSystemException(
                                        this,
                                        EcResources.Language.EcLanguageManager.Instance.GetText(3201),
                                        string.Format(EcResources.Language.EcLanguageManager.Instance.GetText(29149), info))
                                        .ShowError();
                                }
                            }
                            break;
                        }

                    // Records that a bus scan completed, so the next EDisconnected knows it may
                    // rebuild the project from the scanned slaves.
                    case EcCore.NotificationCode.EBusScanFinished:
                        _isBusScanPerformed = true;
                        break;

                    case EcCore.NotificationCode.EDisconnected:
                        /* when a live bus scan fails it seems like Disconnect notification gets fired first and
                         * then we get the BusScanGeneric or BusScanFinished Event : detectedSlaves can not get emptied */
                        if (_isBusScanPerformed && EthercatModelInstance.EthercatDevice.LastErrorCode == 0)
                        {
                            // Runs only after a scan and only when the configurator reports no
                            // error code. The main window is locked, every project slave device is
                            // removed, and all configurator slaves are re-added without slot
                            // calculation (_isBusScanActive). The finally block unlocks the window
                            // again.
                            _operationPending = true;
                            SetEtherCatMainWindowStatus(false);

                            _isBusScanActive = true;

                            RemoveAllDevices();
                            OnNewSlavesAdded(EthercatModelInstance.EthercatDevice.Slaves);
                            addressesChanged = true;

                            _isBusScanActive = false;
                        }
                        // Cleared on every disconnect, so a later disconnect without a new scan
                        // does not rebuild the project.
                        _isBusScanPerformed = false;
                        break;

                    // Editing PDOs changes the slave's process image, so the addresses and
                    // hardware variables of its device's bus components are rebuilt. A payload
                    // that is not a slave is ignored.
                    case EcCore.NotificationCode.EOnEditPdo:
                        {
                            var slaveModel = args.Data as EcSlave;

                            if (null == slaveModel)
                            {
                                break;
                            }

                            UpdateSlavesS7Addresses(slaveModel);
                            addressesChanged = true;
                        }
                        break;
                    
                    // A null payload only renumbers ebus module components. Otherwise Data is an
                    // array of NotificationElem, and each element is handled by the inner switch.
                    case EcCore.NotificationCode.EOnUpdateTree:
                        {
                            if (null == args.Data)
                            {
                                UpdateComponentSlotNumbersForEbusSlaves();
                                break;
                            }
                            var notificationElements = (NotificationElem[])args.Data;
                            // When the batch contains any EOnAddSlave, every other code in the
                            // same batch is skipped, so only the slave additions from a scan are
                            // processed.
                            bool hasBusScanFinished = notificationElements.Any(e => e.Code == NotificationCode.EOnAddSlave);
                            foreach (EcCore.NotificationElem notificationElem in notificationElements)
                            {
                                /* NotificationCode.EOnUpdateTree gets fired way more then 2 times on a hot-connected device
                                 * which kinda mixes up this notificationElements iteration
                                 * So checking explicitly for BusScanFinished WHEN we know it is a NotificationCode.EOnUpdateTree seems to fix this */
                                if (hasBusScanFinished && notificationElem.Code != NotificationCode.EOnAddSlave)
                                    continue;

                                // Each handled inner case ends with continue. The ebus renumbering
                                // after the switch therefore runs only for element codes that have
                                // no case of their own.
                                switch (notificationElem.Code)
                                {
                                    // Adds one scanned slave through OnNewSlavesAdded and shows
                                    // the wait cursor, which the finally block hides again.
                                    // Warnings are logged when the slave supports safety parameter
                                    // mapping or has more than one FMMU bound to a sync manager.
                                    case EcCore.NotificationCode.EOnAddSlave:
                                        _operationPending = true;
                                        _isBusScanActive = false;

                                        EcSlave scannedNewSlave = notificationElem.Data as EcSlave;

                                        /* Wait Cursor is only used for the act of adding slaves from a Bus Scan. */
                                        EthercatModelInstance.ViewMediator?.Invoke(EVPEventType.ShowWaitCursor, true);
                                        // A payload that is not a slave adds nothing, but
                                        // addressesChanged is still set below.
                                        if (null != scannedNewSlave)
                                        {
                                            OnNewSlavesAdded(new List<EcSlave> { scannedNewSlave });
                                            if (scannedNewSlave.IsSupportedByEniSlave(EcEniSlave.EFeature.EMdpSafetyParaMapping))
                                            {
                                                LogManager.GlobalLogger.LogWarn(string.Format(EcResources.Language.EcLanguageManager.Instance.GetText(29174), scannedNewSlave.Name));
                                            }
                                            if (scannedNewSlave.EniSlave.PdosData.Fmmus.Count(f => f.Sm.HasValue) > 1)
                                            {
                                                LogManager.GlobalLogger.LogWarn(string.Format(EcResources.Language.EcLanguageManager.Instance.GetText(29177), scannedNewSlave.Name));
                                            }

                                            var ebusSlaves = GetRootSlaveEbusSlaves(scannedNewSlave);

                                            ebusSlaves.ToList().ForEach(s => s.CustomProperties.Clear());
                                            var childSlaves = ebusSlaves.ToList();
                                            if (childSlaves.Count > 0)
                                            {
                                                if (scannedNewSlave.Ports.Any(p => p.Type == EcCore.EcSlave.SlavePort.PortType.EEthernet))
                                                {
                                                    OnNewSlavesAdded(childSlaves);
                                                }
                                            }
                                        }
                                        addressesChanged = true;
                                        continue;
                                    // An MDP init fault only logs a warning and changes nothing in
                                    // the project.
                                    case EcCore.NotificationCode.MdpInitFault:
                                        LogManager.GlobalLogger.LogWarn(EcResources.Language.EcLanguageManager.Instance.GetText(29165));
                                        continue;

                                    // Data holds exactly two slots, source and target, and any
                                    // other count does nothing. The target's slave is looked up in
                                    // the project, and its components above the target slot are
                                    // moved before AddModule adds the copy from the slave's
                                    // current slot-module pairs.
                                    case EcCore.NotificationCode.EOnCopyModule:
                                        {
                                            _operationPending = true;
                                            List<EcSlaveCfgMdp.Slot> slotList = notificationElem.Data as List<EcSlaveCfgMdp.Slot>;
                                            if (null != slotList && 2 == slotList.Count)
                                            {
                                                EcSlave ecSlave = slotList[1].Parent.Slave;
                                                VPEthercatSlaveElement vpSlave = FindSlaveElement(ecSlave);
                                                if (vpSlave != null)
                                                {
                                                    var modules = vpSlave.EcSlave.EniSlave.SlaveConfig.Settings.SlotModulePairs.ToList();
                                                    IVPDevice vpSlaveDevice = vpSlave.OwnerDevice;

                                                    // _isFromSync is set while components are moved so
                                                    // that project callbacks from MoveComponent do not
                                                    // add modules again.
                                                    _isFromSync = true;
                                                    int firstSlotNumberToMove = (int)slotList[1].Nr;

                                                    foreach (IVPComponent cmp in vpSlaveDevice.Components.Where(c => c.SlotNumber > firstSlotNumberToMove))
                                                    {
                                                        vpSlaveDevice.MoveComponent(cmp, cmp.SlotNumber++, 0);
                                                    }
                                                    _isFromSync = false;

                                                    // _isFromSync was cleared first because AddModule
                                                    // returns at once while it is set. AddModule then
                                                    // skips modules that CheckModules already finds at
                                                    // their slot and adds the new copy.
                                                    AddModule(vpSlave, slotList[1].Parent.Slave, modules);
                                                    addressesChanged = true;
                                                }
                                            }
                                        }
                                        continue;

                                    // Data is [from, to]. The component at the source slot takes
                                    // the target slot number and a compile is flagged, with no
                                    // address recalculation.
                                    case EcCore.NotificationCode.EOnMoveModule:
                                        {
                                            List<EcSlaveCfgMdp.Slot> slotList = (notificationElem.Data as List<EcSlaveCfgMdp.Slot>);
                                            EcSlaveCfgMdp.Slot fromSlot = slotList[0];
                                            EcSlaveCfgMdp.Slot toSlot = slotList[1];

                                            EcSlave ecSlave = fromSlot.Parent.Slave;
                                            VPEthercatSlaveElement vpSlave = FindSlaveElement(ecSlave);
                                            IVPDevice vpSlaveDevice = vpSlave.OwnerDevice;
                                            // First throws InvalidOperationException when no
                                            // component has the source slot number, and the outer
                                            // catch reports it.
                                            IVPComponent vpComponent = vpSlaveDevice.Components.First(s => s.SlotNumber == fromSlot.Nr);

                                            vpComponent.SlotNumber = (int)toSlot.Nr;
                                            SignalEthercatConfigurationCompileRequired();
                                        }
                                        continue;

                                    // Data is [slot, slave, moved-slot map]. A null slot skips the
                                    // element. For a slave known to the project, the old slot
                                    // numbers are recorded and AddModule moves or adds the
                                    // components, followed by a direct address recalculation.
                                    case EcCore.NotificationCode.EOnAssignAndMoveSlot:
                                    case EcCore.NotificationCode.EOnAssignSlot:
                                        {
                                            _operationPending = true;
                                            object[] data = notificationElem.Data as object[];

                                            EcCore.EcSlaveCfgMdp.Slot moduleSlot = data[0] as EcCore.EcSlaveCfgMdp.Slot;
                                            EcCore.EcSlave updatedSlave = data[1] as EcCore.EcSlave;

                                            if (null == moduleSlot)
                                            {
                                                continue;
                                            }
                                            VPEthercatSlaveElement vpModuleSlave = FindSlaveElement(updatedSlave);
                                            if (null != vpModuleSlave)
                                            {
                                                // add module
                                                Dictionary<uint, uint> movedAssignments = data[2] as Dictionary<uint, uint>; 

                                                List<EcEniEngine.EcConfigSlotModulePair> modules =
                                                    vpModuleSlave.EcSlave.EniSlave.SlaveConfig.Settings.SlotModulePairs.ToList();

                                                // The map's keys are old slot numbers and its values
                                                // are new ones. Each module records the key whose
                                                // value equals its current slot. For example, with
                                                // {2: 3} the module now at slot 3 gets
                                                // OldUsedSlotNumber 2. A module missing from the map
                                                // gets the default pair's key 0, which AddModule
                                                // treats as not moved.
                                                if (null != movedAssignments && movedAssignments.Any())
                                                {
                                                    modules.ForEach(item =>
                                                    {
                                                        var originalModule = movedAssignments.FirstOrDefault(item2 => item2.Value == item.UsedSlotNumber);
                                                        item.OldUsedSlotNumber = originalModule.Key;
                                                    });
                                                }
                                                AddModule(vpModuleSlave, updatedSlave, modules);
                                                CalcAddressesAndUpdateUi();
                                            }
                                            else
                                            {
                                                /* can only be an Ebus slave */
                                                var eniConfigSlave = updatedSlave.EniSlave.SlaveConfig;
                                                // A slave that is not in the project list is handled
                                                // only when some of its input or output PDOs are
                                                // overwritten by modules. Only then are its
                                                // component addresses rebuilt.
                                                bool isEbusSlave = eniConfigSlave.Settings.Slave.Information.InputPdos.Where(pdo =>
                                                pdo.OverwrittenByModule).Concat(
                                                    eniConfigSlave.Settings.Slave.Information.OutputPdos.Where(pdo =>
                                                    pdo.OverwrittenByModule)).ToList().Any();
                                                if (!isEbusSlave)
                                                {
                                                    /* fires when an analog cAPs device is connected - dont know if modules is changed here */
                                                    continue;
                                                }
                                                UpdateSlavesS7Addresses(updatedSlave);
                                            }
                                        }
                                        continue;

                                    // Data is an enumerable of removed slaves, and only the first
                                    // one is taken out of the project.
                                    case EcCore.NotificationCode.EOnRemoveSlave:
                                        {
                                            _operationPending = true;

                                            var removedSlaves = notificationElem.Data as IEnumerable<EcSlave>;

                                            RemoveSlave(removedSlaves.First());
                                            addressesChanged = true;
                                        }
                                        continue;
                                 
                                    // Data is [slot, slave]. For a slave whose PDOs are
                                    // overwritten by modules, only its addresses are rebuilt, and
                                    // the method returns, skipping the rest of the batch and the
                                    // recalculation. For other slaves, the slot's S7 address
                                    // properties are cleared, the module is removed, later
                                    // components move down, the UI refreshes and a compile is
                                    // flagged.
                                    case EcCore.NotificationCode.EOnClearSlot:
                                    case EcCore.NotificationCode.EOnClearAndMoveSlot:
                                        {
                                            _operationPending = true;

                                            object[] data = notificationElem.Data as object[];

                                            EcCore.EcSlaveCfgMdp.Slot moduleSlot = data[0] as EcCore.EcSlaveCfgMdp.Slot;
                                            EcCore.EcSlave addedSlave = data[1] as EcCore.EcSlave;

                                            if (null == moduleSlot)
                                            {
                                                continue;
                                            }

                                            EcEniSlave eniSlave = addedSlave.EniSlave;

                                            bool isEbusSlave = eniSlave.SlaveConfig.Settings.Slave.Information.InputPdos.Where(pdo => pdo.OverwrittenByModule).Concat(
                                                                   eniSlave.SlaveConfig.Settings.Slave.Information.OutputPdos.Where(pdo => pdo.OverwrittenByModule)).ToList<EcInfoPdo>().Any();
                                            
                                            if (isEbusSlave)
                                            {
                                                try
                                                {
                                                    UpdateSlavesS7Addresses(addedSlave);
                                                }
                                                catch (Exception)
                                                {
                                                    new VPSystemException(
                                                        this,
                                                        "EcDeviceNotification",
                                                        VPFieldbusEtherCATLanguageManager.Instance.GetText(61750011))
                                                            .ShowError();
                                                }
                                                return;
                                            }
                                            else
                                            {
                                                /* handling for iom devices */
                                                /* try to find the device and set name + parameter */
                                                /* Otherwise - not in the project tree - no problem */
                                                var moduleProperties = EcCore.EcCustomPropertyList.CreateMdpSlavesHelper(addedSlave.CustomProperties,
                                                                      moduleSlot.Nr);

                                                // The helper gives this slot's view of the slave's
                                                // custom properties. Blanking the three S7 address
                                                // entries clears the addresses that were shown for
                                                // the removed module.
                                                if (null != moduleProperties)
                                                {
                                                    moduleProperties["S7StartAdressInput"] = String.Empty;
                                                    moduleProperties["S7StartAdressOutput"] = String.Empty;
                                                    moduleProperties["S7DiagnosticAdress"] = String.Empty;
                                                 }

                                                // EOnClearAndMoveSlot also passes true here, so
                                                // RemoveModule decrements the slot numbers after the
                                                // removed slot.
                                                RemoveModule(
                                                    moduleSlot,
                                                    addedSlave,
                                                    notificationElem.Code == EcCore.NotificationCode.EOnClearAndMoveSlot);

                                                VPEthercatSlaveElement vpSlaveElement = FindSlaveElement(addedSlave);
                                                IVPDevice vpSlaveDevice = vpSlaveElement.OwnerDevice;

                                                // _isFromSync guards the component moves so project
                                                // callbacks from MoveComponent do not reach
                                                // AddModule.
                                                _isFromSync = true;
                                                foreach (
                                                    IVPComponent vpComponent in
                                                        vpSlaveDevice.Components.Where(c => c.SlotNumber > moduleSlot.Nr)
                                                    )
                                                {
                                                    vpSlaveDevice.MoveComponent(vpComponent, vpComponent.SlotNumber--, 0);
                                                }
                                                _isFromSync = false;

                                                // Only the view refresh is queued here. No address
                                                // recalculation runs, because addressesChanged stays
                                                // false in this case.
                                                UpdateUi();
                                                SignalEthercatConfigurationCompileRequired();
                                            }
                                        }
                                        continue;

                                    // The original slave is found by its unique id, and a missing
                                    // slave skips the element. Its modules and the slave itself
                                    // are removed, and the replacement is created through
                                    // AddSlave(IEnumerable), which adds its modules as well.
                                    case EcCore.NotificationCode.EOnSlaveReplaced:
                                        {
                                            EcCore.VPReplaceSlaveParameter replaceParameter =
                                                (EcCore.VPReplaceSlaveParameter)notificationElem.Data;

                                            VPEthercatSlaveElement slaveToRemove =
                                                this.EthercatSlaves.FirstOrDefault(
                                                    s => s.EcSlave.UniqueId == replaceParameter.OriginalSlaveId);
                                            if (null == slaveToRemove)
                                            {
                                                continue;
                                            }
                                            EcCore.EcSlave oldSlave = replaceParameter.OriginalSlave;
                                            foreach (EcCore.EcSlaveCfgMdp.SlotModule basicModule in oldSlave.MdpData.SlotModulePairs)
                                            {
                                                RemoveModule(basicModule.Slot, oldSlave, false);
                                            }
                                            RemoveSlave(oldSlave);

                                            AddSlave(new List<EcSlave> { replaceParameter.NewSlave });
                                            addressesChanged = true;
                                        }
                                        continue;

                                    // A renamed slave renames its project component. This is
                                    // skipped when no component is found, or when the same batch
                                    // also replaces a slave, so that a replaced device does not
                                    // take the name of its module slice.
                                    case EcCore.NotificationCode.EOnSlaveNameChanged:
                                        {
                                            var slave = (EcSlave)notificationElem.Data;

                                            var vpFieldbusComponent = FindSlavesComponent(slave);
                                            if (null == vpFieldbusComponent)
                                            {
                                                continue;
                                            }

                                            /* when the slice module was categorized as unknown - this fires another element ReplaceSlave
                                            and the suspected device would be named after its unknown module slice */
                                            if (notificationElements.Any(ne => ne.Code == NotificationCode.EOnSlaveReplaced))
                                                continue;

                                            // Local-bus components carry the slave's name
                                            // themselves. For any other component the owning
                                            // device is renamed, and a compile is flagged.
                                            if (vpFieldbusComponent is IVPEthercatSlaveLocalBusComponent)
                                            {
                                                vpFieldbusComponent.Name = slave.Name;
                                            }
                                            else
                                            {
                                                vpFieldbusComponent.ItemOwner.Name = slave.Name;
                                                SignalEthercatConfigurationCompileRequired();
                                            }
                                        }
                                        continue;
                                }

                                // Reached only for element codes without a case, and it renumbers
                                // the ebus module components of every ESI device.
                                UpdateComponentSlotNumbersForEbusSlaves();
                            }
                        }
                        break;
                }

                // All cases that set the flag share one recalculation, which runs through
                // CalcAddressesAndUpdateUi.
                if (addressesChanged)
                {
                    CalcAddressesAndUpdateUi();
                }
            }
            catch (Exception exception)// ignored since this message should never block the main loop and shouldn't get seen by the user
            {
                // A wrapped exception's inner message is the one shown to the user.
                if (exception.InnerException != null)
                {
                    new VPSystemException(
                       this,
                       "EcDeviceGenericNotification",
                       exception.InnerException.Message,
                       exception)
                       .ShowError();
                }
                new VPSystemException(
                       this,
                       "EcDeviceGenericNotification",
                       exception.Message,
                       exception);
            }
            finally
            {
                // Runs for every notification that reached the try block. It unlocks the main
                // window (locked by the disconnect rebuild), hides the wait cursor, records the
                // code and clears _isFromSync in case a case left it set.
                SetEtherCatMainWindowStatus(true);
                EthercatModelInstance.ViewMediator?.Invoke(EVPEventType.ShowWaitCursor, false);

                _lastNotification = args.Code;
                _isFromSync = false;
            }
        }

        /// <summary>
        /// Updates the ebus slave device component slot numbers for all ebus devices
        /// </summary>
        public void UpdateComponentSlotNumbersForEbusSlaves()
        {
            // Only ESI devices can hold ebus module components, so the other slave devices are
            // skipped.
            foreach (var vpSlave in Slaves.OfType<VPEthercatEsiDevice>())
            {
                UpdateEbusSlaveComponentSlotNumberForDevice(vpSlave);
            }
        }

        /// <summary>
        /// Updates the component slot numbers for an ebus slave
        /// </summary>
        /// <param name="slave"></param>
        public void UpdateEbusSlaveComponentSlotNumberForDevice(VPEthercatEsiDevice slave)
        {
            foreach (var ebusModule in slave.Components.OfType<IVPEthercatEbusComponent>())
            {
                // Slot = position on the coupler's ebus chain + 1. The first module after the
                // coupler (index 0) gets slot 1 and the third gets slot 3. A module that cannot be
                // reached on the chain (-2) gets slot -1, and a coupler without an ebus output
                // port (-1) gives slot 0.
                ebusModule.SlotNumber = GetIndexOfEbusSlaveOnCoupler(slave.EcSlave, ebusModule.EBusSlave) + 1;
            }
        }


        /// <summary>
        /// A method which calculates the addresses and makes the addresses and sizes visible in the view
        /// </summary>
        private void UpdateSlavesS7Addresses(EcCore.EcSlave ecSlave)
        {
            // Finds the slave's own component, or the ESI module that carries it as an ebus slave.
            // Nothing happens when neither exists.
            var component = FindSlavesComponent(ecSlave);
            if (null == component)
            {
                return;
            }
            // Every bus component of the owning device is redone, not only the one found. Each
            // one's CPU address entries are removed, its address configuration is rebuilt, its
            // addresses are recalculated and its variables are recreated with refresh.
            foreach (var child in ((IVPDevice)component.ItemOwner).Components.OfType<IVPBusComponent>())
            {
                this.Cpu.S7HardwareConfigurationProject.AddressManager.RemoveAddresses(
                        child,
                        null,
                        true);
                // A failure while rebuilding the address configuration is shown and logged. The
                // calculation and variable creation below still run for that component.
                try
                {
                    this.AdressManager.UpdateBusComponentAddressConfiguration(child);
                }
                catch (Exception e)
                {
                    new VPSystemException(
                        this,
                        "CalcAddress",
                        string.Format(VPFieldbusEtherCATLanguageManager.Instance.GetText(61750015), child.Name),
                        e)
                        .ShowError();
                    VPLoggingFunctions.Error(this, e);
                }
                
                // Runs after the remove and rebuild steps so the CPU address manager assigns fresh
                // addresses to the updated configuration.
                Cpu.S7HardwareConfigurationProject.AddressManager.CalcAddresses(child);
                CreateAndRegisterVariables(child, ecSlave, true);
            }
            
        }

        /// <summary>
        /// Set the main window of the Ethercat configuration view enabled or disabled
        /// </summary>
        /// <param name="enabled">false if main window is to be locked while scanning of the bus-topol</param>
        private void SetEtherCatMainWindowStatus(bool enabled)
        {
            // Without a view mediator (no configurator view) nothing is locked or unlocked.
            EthercatModelInstance.ViewMediator?.Invoke(EVPEventType.UpdateMainDialog, enabled);
        }

        /// <summary>
        /// A method which calculates the addresses and makes the addresses and sizes visible in the view
        /// </summary>
        private void CalcAddressesAndUpdateUi()
        {
            // The calculation and the view refresh run in one action handed to BackgroundAction,
            // so the view is told of new addresses only after they have been recalculated.
            VPApplicationDispatcherContainer.BackgroundAction(
              () =>
              {
                  AdressManager.CalcAddress();
                  EthercatModelInstance.ViewMediator?.Invoke(EVPEventType.SlaveAddressChanged, null);
              });
        }

        /// <summary>
        /// Update all the elements in the Tree-view
        /// </summary>
        private void UpdateUi()
        {
            // Only refreshes the view. Addresses are not recalculated here.
            VPApplicationDispatcherContainer.BackgroundAction(
            () =>
            {
                EthercatModelInstance.ViewMediator?.Invoke(EVPEventType.SlaveAddressChanged, null);
            });
        }

        /// <summary>
        /// Handles the actual adding of slaves to the ui
        /// </summary>
        private void OnNewSlavesAdded(IEnumerable<EcSlave> slaves)
        {
            // The work runs on the UI dispatcher thread. It runs directly when the caller is
            // already on that thread, and otherwise through Dispatcher.Invoke, which waits until
            // it finishes.
            var isDispatcherThread = System.Windows.Application.Current.Dispatcher.CheckAccess();
            Action action = () =>
            {
                // Materialized once so the two Where passes and the AddSlave call see the same
                // snapshot.
                EcSlave[] newItems = (slaves as IList<EcSlave> ?? slaves.ToList()).ToArray();
                // Devices are slaves with exactly one Ethernet input port. Slaves with an ebus
                // input port are modules on a coupler and are added as components instead.
                EcSlave[] deviceList =
                    newItems.Where(
                        slave => 1 == slave.Ports.Count(p => !p.IsOutput && p.Type == EcSlave.SlavePort.PortType.EEthernet)).ToArray(); 
                EcSlave[] deviceCoupler =
                    newItems.Where(slave => slave.Ports.Any(p => p.Type == EcSlave.SlavePort.PortType.EEbus && !p.IsOutput)).ToArray();

                // Project-tree notifications are suspended and a progress indicator is shown for
                // the whole batch, then restored at the end of the action.
                VPBindingManager.Instance.IsNotifyProjectTreeSuspended = true;
                VPDialogProviderFactory.ShowProgress(ProgressAnimationColor.Blue, VPSystemLanguageManager.Instance.GetText(5000047), 16, null);
                if (deviceList.Any())
                {
                    AddSlave(deviceList);
                }
                // Devices were added first, so each ebus slave can now find the slave element of
                // its ebus root. A slave whose root is not in the project is skipped.
                foreach (var deviceCouplerSlave in deviceCoupler)
                {
                    EcSlave deviceCouplerTopParentSlave = FindEBusRootSlave(deviceCouplerSlave);
                    if (deviceCouplerTopParentSlave != null)
                    {
                        VPEthercatSlaveElement vpSlave = this.FindSlaveElement(deviceCouplerTopParentSlave);
                        if (vpSlave != null)
                        {
                            var folderName = VPEsiFileManager.Instance.GetComponentFolderId(deviceCouplerSlave);
                            // Passing null modules makes AddModule create one generic ESI module
                            // component owned by this ebus slave.
                            AddModule(vpSlave, deviceCouplerSlave, null);
                        }
                    }
                }
                VPDialogProviderFactory.HideProgress();
                VPBindingManager.Instance.IsNotifyProjectTreeSuspended = false;
            };

            if (isDispatcherThread)
            {
                action();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(action);
            }
        }

        /// <inheritdoc />
        public bool TestAddSlave(IVPItemDataObject data)
        {
            // True only for device data that has a component child with an element child whose
            // category is slaveElement and whose type is ethercatSlaveElement. ToUpper makes the
            // comparison case-insensitive, and only direct children are searched.
            if (null == data)
            {
                return false;
            }

            // device
            if (data.ItemClass.Value != "device")
            {
                return false;
            }

            // Sub objects that are not components, and elements that are not of class element, are
            // skipped rather than rejected.
            foreach (IVPItemDataObject componentItem in data.SubObjects)
            {
                if (componentItem.ItemClass.Value != "component")
                {
                    continue;
                }

                foreach (IVPItemDataObject elementItem in componentItem.SubObjects)
                {
                    if (elementItem.ItemClass.Value != "element")
                    {
                        continue;
                    }

                    if (elementItem.ItemCategory.Value.ToUpper() == "slaveElement".ToUpper() &&
                        elementItem.ItemType.Value.ToUpper() == "ethercatSlaveElement".ToUpper())
                    {
                        return true;
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Works in two modes. With null modules it adds one generic ESI module component for an
        /// ebus slave. With a module list it first applies slot moves and then adds catalog
        /// components for modules not yet present at their slot. Null slave element or slave, or a
        /// set _isFromSync, returns without changes.
        /// </summary>
        private void AddModule(VPEthercatSlaveElement vpSlave, EcCore.EcSlave ecSlave, IEnumerable<EcEniEngine.EcConfigSlotModulePair> modules = null)
        {
            if (null == vpSlave)
            {
                return;
            }

            if (null == ecSlave)
            {
                return;
            }

            // Its own AddComponent calls set _isFromSync, so a nested call triggered by those
            // additions returns here instead of adding modules twice.
            if (_isFromSync)
            {
                return;
            }

            try
            {
                var vpSlaveDevice = vpSlave.ItemOwner.ItemOwner as VPDevice;

                // The generic module template is configured with the ebus slave as owner and with
                // its revision number and product code. After adding it, every ebus component is
                // renumbered from its chain position.
                if (modules == null)
                {
                    _isFromSync = true;
                    var vpComponentData = VPBindingManager.Instance.CatalogManager.GetComponentByGuid(EsiModuleGuid);
                    vpComponentData.OwnerItem = ecSlave;
                    vpComponentData.Configurations.SetValue("revisionNumber", "value", ecSlave.RevisionNo);
                    vpComponentData.Configurations.SetValue("productCode", "value", ecSlave.ProductCode);

                    vpSlaveDevice.AddComponent(vpComponentData, 0, 0, true);
                    UpdateComponentSlotNumbersForEbusSlaves();
                    return;
                }

                // Materialized so the move pass and the add pass both walk the same list.
                List<EcEniEngine.EcConfigSlotModulePair> orderedModules = modules.ToList();
                // Moves run in descending order of old slot. For moves 2 to 3 and 3 to 4, the
                // component at 3 goes to 4 first, and then the one at 2 goes to 3. In ascending
                // order, both components would sit at slot 3 and MoveModules would then move both
                // to 4.
                foreach (EcEniEngine.EcConfigSlotModulePair slotModulePair in orderedModules.Where(item => item.OldUsedSlotNumber != 0).OrderByDescending(item => item.OldUsedSlotNumber))
                {
                    this.MoveModules(vpSlaveDevice, slotModulePair);
                }

                // Modules with OldUsedSlotNumber 0 were not moved, and they are added only when
                // CheckModules finds no component of the same type already at that slot.
                foreach (EcEniEngine.EcConfigSlotModulePair slotModulePair in orderedModules.Where(item => item.OldUsedSlotNumber == 0))
                {
                    if (!this.CheckModules(vpSlaveDevice, slotModulePair))
                    {
                        string moduleInfo = slotModulePair.Module.Type;
                        // For a module name with a comma, the text after the first comma is used
                        // with its first character (the space) dropped. For example, "X, Digital
                        // input" gives "Digital input", and a name without a comma is kept whole.
                        string[] nameSplit = slotModulePair.Module.Name.Split(',');
                        string name = slotModulePair.Module.Name;
                        if (nameSplit.Length > 1)
                        {
                            name = nameSplit[1].Remove(0, 1);
                        }

                        // Drive devices look up module templates under the drive filter and all
                        // other devices under the SLIO filter.
                        Guid driveFilterId = VPCatalogItemFilterIds.FilterSLIOEC;
                        if (vpSlaveDevice is VPEthercatDriveDevice)
                        {
                            driveFilterId = VPCatalogItemFilterIds.FilterDrives;
                        }

                        // An exact catalog template is looked up by the module's order number, its
                        // Type.
                        IVPItemDataObject catalogItem =
                            VPBindingManager.Instance.CatalogManager.GetComponentTemplateByOrder(
                                moduleInfo, driveFilterId);

                        if (catalogItem == null)
                        {
                            // Without an exact template, the first three characters of the order
                            // number pick a placeholder template from the GUID fields above.
                            // Prefixes not listed leave catalogItem null, and the generic ESI
                            // module is used instead.
                            string shortOrder = moduleInfo.Substring(0, 3);
                            switch (shortOrder)
                            {
                                case "021":
                                    catalogItem =
                                        VPBindingManager.Instance.CatalogManager.GetComponentByGuid(
                                            GUID_021_FFFFFF);
                                    break;
                                case "022":
                                    catalogItem =
                                        VPBindingManager.Instance.CatalogManager.GetComponentByGuid(
                                            GUID_022_FFFFFF);
                                    break;
                                case "031":
                                    catalogItem =
                                        VPBindingManager.Instance.CatalogManager.GetComponentByGuid(
                                            GUID_031_FFFFFF);
                                    break;
                                case "032":
                                    catalogItem =
                                        VPBindingManager.Instance.CatalogManager.GetComponentByGuid(
                                            GUID_032_FFFFFF);
                                    break;
                                case "091":
                                    catalogItem =
                                        VPBindingManager.Instance.CatalogManager.GetComponentByGuid(
                                            GUID_032_FFFFFF);
                                    break;
                                default:
                                    break;
                            }

                            if (catalogItem != null)
                            {
                                // The placeholder is cloned and then takes this module's order
                                // number and name as both template name and short info.
                                catalogItem = catalogItem.Clone();
                                catalogItem.Definitions.SetValue(
                                    "orderNo",
                                    "value",
                                    moduleInfo);
                                catalogItem.Definitions.SetValue(
                                    "templ_name",
                                    "value",
                                    name);
                                catalogItem.Definitions.SetValue(
                                    "shortInfo",
                                    "value",
                                    name);

                                // Analog placeholders get their channel count and bit size from
                                // the first PDO. Inputs use TxPdo and outputs use RxPdo. For
                                // example, a TxPdo with 4 entries of 16 bits sets channelCount 4
                                // and bitSizeInput 16. A module with no PDO of that direction
                                // keeps the template's values.
                                switch (shortOrder)
                                {
                                    case "031":
                                        if (slotModulePair.Module.TxPdo.Count > 0)
                                        {
                                            catalogItem.Definitions.SetValue(
                                                "channelCount",
                                                "value",
                                                slotModulePair.Module.TxPdo[0].PdoEntries.Count);
                                            catalogItem.Definitions.SetValue(
                                                "bitSizeInput",
                                                "value",
                                                slotModulePair.Module.TxPdo[0].PdoEntries[0].BitLen);
                                        }
                                        break;
                                    case "032":
                                        if (slotModulePair.Module.RxPdo.Count > 0)
                                        {
                                            catalogItem.Definitions.SetValue(
                                                "channelCount",
                                                "value",
                                                slotModulePair.Module.RxPdo[0].PdoEntries.Count);
                                            catalogItem.Definitions.SetValue(
                                                "bitSizeOutput",
                                                "value",
                                                slotModulePair.Module.RxPdo[0].PdoEntries[0].BitLen);
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                            else
                            {
                                // The generic ESI module is owned by an ENI module entry that
                                // pairs the module with the slot's module class of the same name.
                                // If even this template is missing, an error is logged and the
                                // method returns, leaving the remaining modules unadded.
                                catalogItem = VPBindingManager.Instance.CatalogManager.GetComponentByGuid(EsiModuleGuid);
                                if (catalogItem == null)
                                {
                                    VPLoggingFunctions.Error(this, string.Format("SLIO Klemme {0} konnte nicht gefunden werden!", moduleInfo));
                                    return;
                                }
                                catalogItem.OwnerItem = new EcEniEngine.EcEniModuleEntry(
                                            slotModulePair.Module,
                                            slotModulePair.Slot.ModuleClasses.FirstOrDefault(
                                                mc => mc.Name == slotModulePair.Module.ModuleClass));
                            }


                            
                        }

                        // _isFromSync is set around AddComponent so the project callbacks it
                        // causes do not re-enter this method.
                        _isFromSync = true;
                        var vpComponent = vpSlaveDevice.AddComponent(
                            catalogItem,
                            (int)slotModulePair.UsedSlotNumber,
                            0,
                            true);

                        if (null != vpComponent)
                        {
                            // A new component's parameter element gets the slave's parameter
                            // configuration for this slot-module pair.
                            var vpElementParameter = vpComponent.SubItems.OfType<VPElementParameter>().FirstOrDefault();
                            if (null != vpElementParameter)
                            {
                                vpElementParameter.ParameterConfiguration = 
                                    VPParameterModelFactory.GetParameterConfiguration(
                                    ecSlave,
                                    slotModulePair);
                            }
                        }
                        _isFromSync = false;
                    }
                }
            }
            catch (InvalidOperationException e)
            {
                // Only InvalidOperationException is caught and logged as info. Other exceptions
                // propagate after the finally block has cleared _isFromSync.
                VPLoggingFunctions.Info(this, "InvalidParameterException at VPS7SEthercatConfiguration::AddModule. Reason: " + e.Message + ". Stack: " + e.StackTrace);
            }
            finally
            {
                _isFromSync = false;
            }
        }


        /// <inheritdoc />
        public void AddSlave(IEnumerable<EcSlave> slaves)
        {
            // Creates project devices for configurator slaves. Command notifications stay
            // suspended for the whole batch and are resumed in finally. An exception is shown and
            // stops the batch, leaving later slaves unadded.
            try
            {
                VPBindingManager.Instance.ModelViewManager.CommandManager.IsCommandNotificationSuspended = true;

                foreach (EcSlave slave in slaves)
                {
                    // A matching catalog device is preferred. Otherwise the generic device
                    // template is created with the slave as owner, and a slave for which neither
                    // exists is skipped.
                    IVPItemDataObject deviceItem = GetDevicesCatalogItem(slave);
                    if (null == deviceItem)
                    {
                        deviceItem = VPBindingManager.Instance.CatalogManager.CreateDeviceTemplate(EsiDeviceGuid);
                        if (null != deviceItem)
                            deviceItem.OwnerItem = slave;
                    }
                    if (deviceItem == null)
                    {
                        continue;
                    }
                    // AddSlave(IVPItem) reads IsFromSync and skips creating a configurator slave
                    // when it is set. Setting it here keeps the project's device creation from
                    // adding the slave to the configurator a second time.
                    _isFromSync = true;
                    VPDevice newSlave = this._studioEthercatMasterElement.OwnerProject.CreateDevice(deviceItem);
                    _isFromSync = false;

                    // The new device's slave element is bound to this configurator slave and to
                    // this configuration before its components get addresses.
                    VPEthercatSlaveElement newSlaveElement = GetEthercatSlaveElementSlave(newSlave);
                    if (null != newSlaveElement)
                    {
                        newSlaveElement.EcSlave = slave;
                        newSlaveElement.FieldbusConfiguration = this;
                        this.ConfigureDeviceAddresses(newSlave, slave);

                        _isFromSync = true;
                        var slaveViewModel = GetSlaveViewModel(slave);
                        // The name shown in the configurator tree wins when it is non-empty.
                        // Otherwise the slave's own name is used.
                        string slaveName = null == slaveViewModel || string.IsNullOrEmpty(slaveViewModel.Slave.Name) ? slave.Name : slaveViewModel.Slave.Name;
                        var slotNumber = -1;

                        // During a bus-scan rebuild the slot stays -1. Otherwise the position
                        // comes from the slave's index in the configurator tree, adjusted by the
                        // branches below.
                        if (!_isBusScanActive)
                        {
                            // -1 means the slave is not in the tree (an ebus slave), and -2 means
                            // a device node in the tree has no children.
                            slotNumber = GetIndexOfSlaveInTree(slave);
                            if (-1 == slotNumber)
                            {
                                // Walks up the ebus roots until one of them is in the tree, and
                                // the slot becomes that root's depth. A root found at the first
                                // step gives slot 1 (offset 0, then ++offset), and one found at
                                // the second step gives slot 2.
                                var ebusRoot = FindEBusRootSlave(slave);
                                int offset = 0;
                                while (null != ebusRoot)
                                {
                                    slotNumber = GetIndexOfSlaveInTree(ebusRoot);
                                    if (-1 != slotNumber)
                                    {
                                        slotNumber = ++offset;
                                        break;
                                    }
                                    ebusRoot = FindEBusRootSlave(ebusRoot);
                                    offset++;
                                }
                            }
                            else if (-2 == slotNumber)
                            {
                                //its an ebus slave (either module, module connected, module disconnected, coupler)
                                slotNumber = -1;
                            }
                            else
                            {
                                // The parent decides the adjustment. A parent reached over
                                // Ethernet starts a new branch, while a parent with an ebus input
                                // means the tree index is shifted by one.
                                EcSlave newSlaveParent = slave.GetParentSlave();
                                if (!newSlaveParent.Ports.Any(p => !p.IsOutput && p.Type == EcSlave.SlavePort.PortType.EEbus))
                                {
                                    //a new bus 
                                    if (!newSlaveParent.IsRootSlave)
                                    {
                                        // The new slave is placed just after its parent in
                                        // EthercatSlaves. With [A, B, C] and parent B, TakeWhile
                                        // counts 1, and the slot becomes 2. A parent not in the
                                        // list counts 3, which equals Count, so the slot stays 3
                                        // and the slave is appended. A root parent keeps the tree
                                        // index.
                                        int addIndex = EthercatSlaves.TakeWhile(element => element.EcSlave != newSlaveParent).Count();
                                        if (addIndex != EthercatSlaves.Count)
                                        {
                                            addIndex++;
                                        }
                                        slotNumber = addIndex;
                                    }
                                }
                                else
                                {
                                    // Under an ebus parent, the slot is the tree index plus one.
                                    slotNumber += 1;
                                }
                            }
                        }

                        // When the project refuses to append the device, RemoveSlave(EcSlave)
                        // takes the slave element back out of EthercatSlaves.
                        if (!_studioEthercatMasterElement.OwnerProject.AppendDevice(newSlave, (IVPElement)_studioEthercatMasterElement, slaveName, slotNumber))
                        {
                            this.RemoveSlave(slave);
                        }

                        // Modules are added after the device is in the tree, using the slave's
                        // current slot-module pairs.
                        var modules = slave.EniSlave.SlaveConfig.Settings.SlotModulePairs.ToList();
                        this.AddModule(newSlaveElement, slave, modules);

                        _isFromSync = false;
                    }
                }

                // The user interface is refreshed once after the whole batch rather than once per
                // slave.
                _studioEthercatMasterElement.OwnerProject.UpdateUserInterface();
            }
            catch (Exception exception)
            {
                new VPSystemException(
                    this,
                    "VPEtherCATConfiguration::AddSlave",
                    exception)
                    .ShowError();
            }
            finally
            {
                // Resumes command notifications even when an exception stopped the batch.
                VPBindingManager.Instance.ModelViewManager.CommandManager.IsCommandNotificationSuspended = false;
            }
        }

        /// <summary>
        /// Finds the catalog template for a configurator slave. Drive and periphery templates, two
        /// levels below each group, are matched by vendor id and product code. An exact revision is
        /// preferred, otherwise the highest revision is used. A single candidate is returned
        /// directly, and several are told apart by reading a product code from the live slave. When
        /// nothing matches, or several candidates remain unconfirmed, the result is null.
        /// </summary>
        private IVPItemDataObject GetDevicesCatalogItem(EcSlave ecSlave)
        {
            var eniSlave = ecSlave.EniSlave.SlaveConfig;
            var revisionNo =    eniSlave.Information.RevisionNo;
            var vendorId =      eniSlave.Id.VendorId;
            var productCode =   eniSlave.Information.ProductCode;

            // Every candidate has the same vendor id and product code as the slave's ENI
            // configuration.
            var matchedSubItemsWithCorrctVendorIdAndProductCodes =
                VPBindingManager.Instance.CatalogManager.TemplateItemsSingleDrive
                .Concat(VPBindingManager.Instance.CatalogManager.TemplateItemsSinglePeriphery)
                .SelectMany(p => p.SubItems)
                .SelectMany(r => r.SubItems)
                .Where(p => p.DataObject.Definitions.GetValue<UInt32>("vendorId", "value") == vendorId && p.DataObject.Definitions.GetValue<UInt32>("productCode", "value") == productCode)
                .ToList();

            List<IVPCatalogItem> filteredSubitemsList = null;
            if (matchedSubItemsWithCorrctVendorIdAndProductCodes.Any())
            {
                // Collects each candidate's revision so the slave's revision can be looked for
                // among them.
                var revisionNumbers = new List<uint?>();
                matchedSubItemsWithCorrctVendorIdAndProductCodes.ForEach(p => revisionNumbers.Add(Convert.ToUInt32(p.DataObject.Definitions.GetValue("revisionNumber", "value"))));
                // For example, with candidate revisions 1 and 3, a slave with revision 3 keeps
                // only the revision-3 templates, while a slave with revision 2 falls through to
                // the highest revision, 3.
                if (revisionNumbers.Contains(revisionNo))
                {
                    filteredSubitemsList = matchedSubItemsWithCorrctVendorIdAndProductCodes.Where(p => p.DataObject.Definitions.GetValue<UInt32>("revisionNumber", "value") == revisionNo).ToList();
                }
                else //take the largest element
                {
                    filteredSubitemsList = matchedSubItemsWithCorrctVendorIdAndProductCodes.Where(p => p.DataObject.Definitions.GetValue<UInt32>("revisionNumber", "value") == revisionNumbers.Max()).ToList();
                }
            }
            /* esi can not find the matching device */
            if (filteredSubitemsList == null)
                return null;

            // Exactly one candidate needs no further check.
            if (filteredSubitemsList.Count() == 1) // there is only one device with certain vendroId, productCode, revision
            {
                return filteredSubitemsList.First().DataObject;
            }            

            // The first candidate whose CoE sequence returns a product code equal to its own
            // deviceProductCode definition is returned. Candidates without a sequence are skipped.
            foreach (var filteredSubitems in filteredSubitemsList)
            {
                var templItem = filteredSubitems.DataObject;
                var pcSequenceCommand = templItem.Definitions.GetValue("checkDeviceProductCodeSequence", "x_value");            
                if (!string.IsNullOrEmpty(pcSequenceCommand))
                {
                    // The sequence runs against the live configurator device, so this path needs
                    // EthercatModelInstance.
                    var vpEthercatCoeInterface = new VPEthercatCoeInterface(EthercatModelInstance.EthercatDevice);

                    var resultParameter = new Dictionary<string, byte[]>();
                    if (vpEthercatCoeInterface.ExecuteSequence(
                            ecSlave,
                            pcSequenceCommand,
                            resultParameter))
                    {
                        // has result, compare productCodes
                        if (resultParameter.Count > 0)
                        {
                            string devicesProductCode = filteredSubitems.DataObject.Definitions.GetValue("deviceProductCode", "value");

                            byte[] byteArray = resultParameter["deviceProductCode"];
                            if (byteArray != null && byteArray.Length > 0)
                            {
                                // The returned bytes are read as ASCII with trailing and leading
                                // NUL characters trimmed before the comparison.
                                string applicativeProductCode =
                                    System.Text.Encoding.ASCII.GetString(byteArray);
                                applicativeProductCode = applicativeProductCode.Trim('\0');

                                if (devicesProductCode == applicativeProductCode)
                                {
                                    return templItem;
                                }
                            }
                        }
                    }
                }
            }

            // Reached only with several candidates and none confirmed. A warning is logged and
            // null returned, so AddSlave uses the generic device template.
            if(filteredSubitemsList.Count() > 1)
                LogManager.GlobalLogger.LogWarn(
                    string.Format(EcResources.Language.EcLanguageManager.Instance.GetText(29175),
                    ecSlave.Name));
            return null;
        }

        /// <summary>
        /// Components that can initialize their own EtherCAT address values do so first, and then
        /// the CPU address manager assigns their S7 addresses.
        /// </summary>
        private void ConfigureDeviceAddresses(IVPDevice device, EcSlave slave)
        {
            foreach (IVPEthercatAddressInitialization componet in device.Components.OfType<IVPBusComponent>().OfType<IVPEthercatAddressInitialization>())
            {
                componet.InitAddressValues();
                Cpu.S7HardwareConfigurationProject.AddressManager.CalcAddresses((IVPBusComponent)componet);
            }

            // A SLIO coupler component additionally gets addresses and the slave-level parameter
            // configuration for this slave.
            VPComponentSlioCoupler couplerComponent = 
                device.Components.OfType<VPComponentSlioCoupler>().FirstOrDefault();
            if (null != couplerComponent)
            {
                Cpu.S7HardwareConfigurationProject.AddressManager.CalcAddresses(couplerComponent);

                var parameterElem = couplerComponent.SubItems.OfType<IElemParameter>().FirstOrDefault();
                if (null != parameterElem)
                {
                    parameterElem.ParameterConfiguration =
                        VPParameterModelFactory.GetSlaveParameterConfiguration(slave);
                }
            }
        }

        /// <inheritdoc />
        public bool AddSlave(IVPItem item)
        {
            // Project-driven addition: a new configurator slave is created and appended at the end
            // (index -1).
            return this.AddSlave(item, true);
        }

        /// <summary>
        /// Project-driven addition with a target position in EthercatSlaves.
        /// </summary>
        public bool AddSlave(IVPItem item, int index)
        {
            return this.AddSlave(item, true, index);
        }

        /// <summary>
        /// Core registration of a project device. With appendNewItem true (and not from sync), a
        /// configurator slave is created and placed by index. With false (the Load path), the
        /// device is only registered and its variables rejoin the S7 project. Early returns inside
        /// try still run finally but skip UpdateObservers, so observers hear only of completed
        /// registrations.
        /// </summary>
        private bool AddSlave(IVPItem item, bool appendNewItem, int index = -1)
        {
            VPEthercatSlaveElement slaveElem;
            try
            {
                // To manage process image correctly it is necessary to switch off automatic rebuild while adding a device to the project.
                if (null != EthercatModelInstance)
                {
                    // Process-image rebuilding is turned off while the slave is placed and turned
                    // back on in finally.
                    EthercatModelInstance.EthercatDevice.ProcessImage.AutoRebuildEnabled = false;
                }

                // Captured at entry because _isFromSync is set further down. The captured value
                // later decides whether addresses are recalculated.
                var isFromSync = IsFromSync;
                // Configurator notifications caused by creating and placing the slave are ignored
                // while this is set, and finally clears it.
                IsFromFramework = true;

                var vpSlave = item as VPDevice;
                if (null == vpSlave)
                {
                    return false;
                }

                slaveElem = GetEthercatSlaveElementSlave(
                    item);
                if (null == slaveElem)
                {
                    return false;
                }

                slaveElem.FieldbusConfiguration = this;

                // The Load path marks itself as a sync so nothing below creates a configurator
                // slave for the device.
                if (!IsFromSync && !appendNewItem)
                {
                    _isFromSync = true;
                }

                // A configurator slave is created from the element's vendor id, product code and
                // revision, and a null result ends the registration with false.
                if (!IsFromSync && appendNewItem)
                {
                    _isFromSync = true;

                    IsFromFramework = true;

                    // The configurator creates the slave, but it is not connected to the bus yet.
                    // The branches below choose its position.
                    slaveElem.EcSlave = EthercatModelInstance.EthercatDevice.CreateSlave(
                            slaveElem.VendorId,
                            slaveElem.ProductCode,
                            slaveElem.RevisionsNumber);
                    if (null == slaveElem.EcSlave)
                    {
                        return false;
                    }

                    slaveElem.EcSlave.Name = item.Name;
                    ((IVPEthercatSlaveComponent)slaveElem.ItemOwner).Slave = slaveElem.EcSlave;

                    // Placement rules: an empty list appends to the master, index 0 inserts before
                    // the first slave, and an index outside 1..count-1 (including -1) appends
                    // after the last slave. Any other index attaches the slave after the slave at
                    // index-1.
                    var numberOfSlaves = EthercatSlaves.Count;

                    bool isAppend;
                    if (0 == numberOfSlaves)
                    {
                        isAppend = EthercatModelInstance.EthercatDevice.AppendSlave(
                            slaveElem.EcSlave,
                            false);
                    }
                    else
                    {
                        int slotIndex = 0;
                        bool isAppendToEnd = false;

                        EcSlave baseSlave;
                        // Index 0 always inserts before the first slave in EthercatSlaves.
                        if (0 == index)
                        {
                            baseSlave = EthercatSlaves[0].EcSlave;
                        }
                        else
                        {
                            // With 3 slaves, index 5 or -1 appends after the last slave (slot
                            // index 2), and index 2 attaches after the slave at slot index 1.
                            isAppendToEnd = (index < 1 || index >= numberOfSlaves);

                            slotIndex = (isAppendToEnd) ? (EthercatSlaves.Count - 1) : (index - 1);
                            baseSlave = EthercatSlaves[slotIndex].EcSlave;
                        }

                        if (null == baseSlave)
                        {
                            return false;
                        }

                        if (isAppendToEnd)
                        {
                            var ecSlave = slaveElem.EcSlave;                            
                            var expectedPortType = ecSlave.Ports.FirstOrDefault(t => !t.IsOutput);
                            // The base slave must have a free output port of the same type as the
                            // new slave's first input port. Otherwise a VPSystemException is
                            // thrown, which propagates after finally.
                            var input = baseSlave.Ports.FirstOrDefault(p => p.IsOutput && null != expectedPortType && p.Type == expectedPortType.Type);
                            if (input == null || expectedPortType == null || null != baseSlave.GetConnectedSlave(input.Name))
                            {
                                throw new VPSystemException(
                                    this,
                                    "VPEthercatConfiguration::AddSlave",
                                    string.Format(
                                        VPFieldbusEtherCATLanguageManager.Instance.GetText(61750008),
                                        slaveElem.EcSlave.Type));
                            }
                            isAppend = baseSlave.AppendSlave3(slaveElem.EcSlave,
                                input.Name, false);
                            if (!isAppend)
                            {
                                // If the port-specific append fails, the search goes back along
                                // the parents for one with a free Ethernet port B and appends
                                // there.
                                baseSlave = this.BackwardSearchForSlaveWithFreeEthernetOutputPortB(baseSlave);
                                if (null == baseSlave)
                                {
                                    return false;
                                }
                                isAppend = baseSlave.AppendSlave3(
                                        slaveElem.EcSlave,
                                        EcCore.EcSlave.SlavePort.PortName.EPortUndef,
                                        false);
                            }
                        }
                        else
                        {
                            // For inner positions the new slave must have an input port A, and the
                            // base slave must have an output port of that port's type.
                            if (0 == index)
                            {
                                isAppend = baseSlave.InsertSlaveBefore(
                                    slaveElem.EcSlave,
                                    false);
                            }
                            else
                            {
                                var newSlave = slaveElem.EcSlave;
                                var newSlaveInputPort = newSlave.Ports.FirstOrDefault(p => p.IsOutput == false && p.Name == EcSlave.SlavePort.PortName.EPortA);
                                if (newSlaveInputPort == null)
                                {
                                    throw new VPSystemException(
                                        this,
                                        "VPEthercatConfiguration::AddSlave",
                                        VPFieldbusEtherCATLanguageManager.Instance.GetText(61750008));
                                }

                                // The slave currently at the target index is inspected. When its
                                // parent's ebus root is the base slave, that parent becomes the
                                // base, so the new slave attaches beside the base's ebus chain
                                // rather than into it.
                                var parentCandidate = EthercatSlaves[slotIndex + 1].EcSlave;
                                if (null != parentCandidate)
                                {
                                    var subsequentSlavesParentSlave = parentCandidate.GetParentSlave();
                                    if (null != subsequentSlavesParentSlave)
                                    {
                                        if (FindEBusRootSlave(subsequentSlavesParentSlave) == baseSlave)
                                        {
                                            baseSlave = parentCandidate.GetParentSlave();
                                        }
                                    }
                                }

                                var masterCandidate = baseSlave.Ports.FirstOrDefault(p => p.Type == newSlaveInputPort.Type && p.IsOutput);
                                if (masterCandidate == null)
                                {
                                    throw new VPSystemException(
                                        this,
                                        "VPEthercatConfiguration::AddSlave",
                                        VPFieldbusEtherCATLanguageManager.Instance.GetText(61750008));
                                }
                                
                                isAppend = baseSlave.AppendSlave3(slaveElem.EcSlave,
                                        masterCandidate.Name, false);
                            }
                        }
                    }

                    if (!isAppend)
                    {
                        return false;
                    }

                    // After a successful placement the configurator slave takes the device's name,
                    // and the device's components get addresses.
                    slaveElem.EcSlave.Name = vpSlave.Name;
                    this.ConfigureDeviceAddresses(vpSlave, slaveElem.EcSlave);

                    // For an ESI device the slave's modules are added as components.
                    VPEthercatEsiDevice esiDevice = item as VPEthercatEsiDevice;
                    if (null != esiDevice)
                    {
                        esiDevice.EcSlave = slaveElem.EcSlave;
                        var modules = slaveElem.EcSlave.EniSlave.SlaveConfig.Settings.SlotModulePairs.ToList();
                        if (modules.Count != 0)
                        {
                            // _isFromSync is cleared only around AddModule, because AddModule
                            // returns at once while it is set, and then restored.
                            var oldValue = _isFromSync;
                            _isFromSync = false;
                            AddModule(GetEthercatSlaveElementSlave(vpSlave), slaveElem.EcSlave, modules);
                            _isFromSync = oldValue;
                        }
                    }
                }

                // -1 appends, and any other index inserts at that position in EthercatSlaves.
                if (-1 != index)
                {
                    EthercatSlaves.Insert(index, slaveElem);
                }
                else
                {
                    EthercatSlaves.Add(slaveElem);
                }

                // slaveGuid is the persistent link between the project device and the configurator
                // slave. It is created once when missing and is never changed afterwards here.
                // Save writes it to the slaves list, and FindSlaveWithGuid matches it against the
                // slave's custom property on reload.
                var slaveGuid = item.ItemData.Configurations.GetValue("slaveGuid", "value");
                if (string.IsNullOrEmpty(slaveGuid))
                {
                    slaveGuid = Guid.NewGuid().ToString();
                    item.ItemData.Configurations.SetValue("slaveGuid", "value", slaveGuid, EVPValueType.String);
                }

                if (null != slaveElem.EcSlave)
                {
                    var viewModel = item as VPEthercatEsiDevice;
                    if (null != viewModel)
                    {
                        viewModel.EcSlave = slaveElem.EcSlave;
                    }
                    if (EthercatModelInstance.ViewMediator != null)
                    {
                        // The view refresh is handed to BackgroundAction so the view shows the new
                        // slave's addresses.
                        VPApplicationDispatcherContainer.BackgroundAction(
            () =>
            {
                            EthercatModelInstance.ViewMediator.Invoke(EVPEventType.SlaveAddressChanged, null);
            });
                    }

                    // The same GUID goes into the configurator slave's custom properties, where it
                    // is saved with the configurator project.
                    slaveElem.EcSlave.CustomProperties[VPEcCustomProperties.SLAVE_GUID] = slaveGuid;

                    if (!IsFromSync)
                    {
                        var vm = GetSlaveViewModel(slaveElem.EcSlave);
                        if (null != vm)
                        {
                            vm.Slave.Name = item.Name;
                        }
                    }

                    // Uses the value captured at entry. A call made during configurator
                    // synchronization skips the full recalculation, because the synchronizing side
                    // handles addresses itself.
                    if (!isFromSync)
                    {
                        this.AdressManager.CalcAddress();
                    }
                }

                // On the Load path the IO components' existing variable configurations are
                // registered with the S7 project again. Components without variables are skipped.
                if (!appendNewItem)
                {
                    foreach (IVPComponent component in vpSlave.Components)
                    {
                        var ioComponent = component as VPComponentIo;
                        if (null == ioComponent)
                        {
                            continue;
                        }
                        var vars = ioComponent.ElemVariables;
                        if (null == vars || null == vars.VariablesConfiguration)
                        {
                            continue;
                        }

                        vars.VariablesConfiguration.RegisterToS7Project(ioComponent);
                    }
                }
            }
            finally
            {
                 // Both flags are cleared on every exit, including the early returns and thrown
                 // exceptions.
                 IsFromFramework = false;
                _isFromSync = false;
 
                // Process-image rebuilding is turned back on once the device has been added.
                if (null != EthercatModelInstance)
                {
                    // Adding of a device to the project is finished so rebuild of process image is neccessary 
                    EthercatModelInstance.EthercatDevice.ProcessImage.AutoRebuildEnabled = true;
                }
            }

            // Reached only when the try block completed without returning, so every observer sees
            // an Added tuple for the registered slave element.
            UpdateObservers(slaveElem, EVPObjectAction.Added, EventArgs.Empty);

            return true;
        }

        /// <summary>
        /// Builds the S7 hardware variables of a component from the slave's PDOs. A null component
        /// or slave falls through to true without doing anything. The method returns false when a
        /// modular component has no slot-module pair at its slot, when the component has no
        /// variables element, or when no variables configuration exists and refresh is false.
        /// </summary>
        public static bool CreateAndRegisterVariables(IVPBusComponent component, EcSlave slave, bool refresh = false)
        {
            if (null != component && null != slave)
            {
                var inputPdos = slave.EniSlave.SlaveConfig.Information.InputPdos;
                var outputPdos = slave.EniSlave.SlaveConfig.Information.OutputPdos;

                // Modular components (IO components, MDP ESI modules, drive axes and non-ebus ESI
                // modules) take their PDOs from the slot-module pair at their slot. Any other
                // component keeps the slave-level PDO lists.
                IVPComponent mdpComponent = component as VPComponentIo;

                if (null == mdpComponent)
                {
                    var parameterizableComponent = component as VPEthercatEsiModule;
                    if (null != parameterizableComponent && parameterizableComponent.IsMdpSlaveModule)
                    {
                        mdpComponent = parameterizableComponent;
                        var parameterModule = parameterizableComponent.MdpModuleEntry;
                    }
                    else if (component is VPEthercatDriveAxis)
                    {
                        var driveAxis = (VPEthercatDriveAxis)component;
                        mdpComponent = driveAxis;
                        var parameterModule = driveAxis.MdpModuleEntry;
                    }
                    else if (null != parameterizableComponent && !parameterizableComponent.IsEbusSlave)
                    {
                        /* e.g. CAP analog components */
                        mdpComponent = parameterizableComponent;
                    }

                }
                if (null != mdpComponent)
                {
                    // Matches the module by slot number. For example, a component in slot 2 uses
                    // the pair whose slot Nr is 2.
                    var module = slave.EniSlave.MdpData.SlotModulePairs.FirstOrDefault(
                        m => m.Slot.Nr == mdpComponent.SlotNumber);

                    if (null != module)
                    {
                        inputPdos = module.EcSlotModulePair.Data.InputPdos;
                        outputPdos = module.EcSlotModulePair.Data.OutputPdos;
                        // Modular components always rebuild their variables configuration,
                        // whatever the caller passed.
                        refresh = true;
                    }
                    else
                    {
                        return false;
                    }
                }

                // Without a variables element there is nowhere to put variables.
                var elemVars = component.SubItems.OfType<VPElementVariables>().FirstOrDefault();
                if (null == elemVars)
                {
                    return false;
                }

                var variablesConfiguration = elemVars.VariablesConfiguration as S7VariablesConfiguration;

                // With refresh, the old configuration is first removed from the S7 project and
                // then replaced by a new, empty one.
                if (refresh)
                {
                    if (null != variablesConfiguration)
                    {
                        variablesConfiguration.RemoveFromS7Project();
                    }

                    variablesConfiguration = new S7VariablesConfiguration(elemVars);
                    elemVars.VariablesConfiguration = variablesConfiguration;
                }

                if (null == variablesConfiguration)
                {
                    return false;
                }

                // The first variable group is named after the slave. The view model carries the
                // node id, names, addresses, image sizes and slot that the variable generation
                // reads.
                variablesConfiguration.VariableGroups[0].Name = slave.Name;
                var slaveViewModel =
                    new VPEcSlaveVm
                    {
                        NodeId = (int)slave.EniSlave.SlaveConfig.Settings.PhysAddr,
                        Name = slave.EniSlave.SlaveConfig.Settings.CustomName,
                        S7VariablesCollection = variablesConfiguration.VariableGroups[0].Variables,
                        S7StartAdressInput = component.InputStartAddress,
                        S7StartAdressOutput = component.OutputStartAddress,
                        InputImageSize = component.ByteSizeInput,
                        OutputImageSize = component.ByteSizeOutput,
                        S7EndAdressInput = component.InputEndAddress,
                        S7EndAdressOutput = component.OutputEndAddress,
                        Slot = component.SlotNumber
                    };

                // Input and output PDOs are handed to BackgroundAction separately, and an empty or
                // null list skips its direction.
                if (null != inputPdos && 0 < inputPdos.Count)
                {
                    VPApplicationDispatcherContainer.BackgroundAction(() =>
                                                                     VPEtherCatHwVariablesManager.GetHwVariables(
                                                                         slaveViewModel, inputPdos,
                                                                         variablesConfiguration));
                }
                if (null != outputPdos && 0 < outputPdos.Count)
                {
                    VPApplicationDispatcherContainer.BackgroundAction(() =>
                                                                     VPEtherCatHwVariablesManager.GetHwVariables(
                                                                         slaveViewModel, outputPdos,
                                                                         variablesConfiguration));
                }
                // Registration happens whether or not any PDOs were present.
                variablesConfiguration.RegisterToS7Project(component);
            }

            return true;
        }

        /// <summary>
        /// The slave element is found two levels down, as the first ICmpFieldbusSlave sub item and
        /// then its first VPEthercatSlaveElement. Null is returned when either level is missing.
        /// </summary>
        private static VPEthercatSlaveElement GetEthercatSlaveElementSlave(IVPItem item)
        {
            VPItem slaveElemIVPItem =
                item.SubItems.FirstOrDefault(subItem => subItem is ICmpFieldbusSlave);
            if (null == slaveElemIVPItem)
            {
                return null;
            }
            return slaveElemIVPItem.SubItems.OfType<VPEthercatSlaveElement>().FirstOrDefault();
        }

        /// <summary>
        /// Unregisters the module from s7 project.
        /// </summary>
        /// <param name="ecModule">The module.</param>
        /// <param name="slave">Ethercat Slave</param>
        /// <param name="moveSubsequentModulesUp">True when subsequent slot numbers have to be decremented</param>
        private void RemoveModule(EcSlaveCfgMdp.Slot ecModule, EcSlave slave, bool moveSubsequentModulesUp)
        {
            // Removes the project component at a configurator slot. It returns early under
            // IsFromFramework or when the slave has no project slave element.
            if (IsFromFramework)
            {
                return;
            }

            var vpSlaveElem = this.FindSlaveElement(slave);
            if (null == vpSlaveElem)
            {
                return;
            }
            
            var vpDevice = vpSlaveElem.ItemOwner.ItemOwner as VPDevice;
            int removedSloNumber = -1;
            // Only the first component with a matching slot number is removed.
            foreach (var component in vpDevice.Components)
            {
                if (component.SlotNumber == ecModule.Nr)
                {
                    // IsFromFramework is set around RemoveComponent so the configurator callbacks
                    // caused by the removal return early.
                    IsFromFramework = true;
                    vpDevice.RemoveComponent(component as VPComponent, true, false);
                    IsFromFramework = false;
                    removedSloNumber = component.SlotNumber;
                    break;
                }
            }
            // The parameter model factory drops the module's parameters as well, using the same
            // move-up choice.
            VPParameterModelFactory.RemoveModule(slave, (uint)removedSloNumber, moveSubsequentModulesUp);

            if (!moveSubsequentModulesUp)
                return;

            // With move-up, later components shift down by one. For example, removing slot 2 from
            // slots 1 to 4 turns 3 and 4 into 2 and 3.
            foreach (var component in vpDevice.Components)
            {
                if (component.SlotNumber > removedSloNumber)
                    component.SlotNumber--;
            }
        }

        /// <summary>
        /// Releases every slave device's addresses first, then clears EthercatSlaves and removes
        /// all devices from the project in one call. It does nothing under IsFromFramework.
        /// </summary>
        private void RemoveAllDevices()
        {
            if (IsFromFramework)
            {
                return;
            }
            var devices = new List<VPDevice>();
            // Slave elements whose grandparent is not a VPDevice stay out of the removal list.
            foreach (var eSlaveElem in EthercatSlaves)
            {
                var slaveElem = eSlaveElem;

                var vpDevice = slaveElem.ItemOwner.ItemOwner as VPDevice;
                if (vpDevice != null)
                {
                    vpDevice.RemoveFromAddressManager();
                    devices.Add(vpDevice);
                }
            }

            // IsFromFramework is set so project callbacks from removing the devices do not touch
            // the configurator.
            IsFromFramework = true;
            EthercatSlaves.Clear();
            _studioEthercatMasterElement.OwnerProject.RemoveItems(devices, false);
            IsFromFramework = false;
        }

        /// <summary>
        /// Removes the project side of a configurator slave. That is the slave's own device when
        /// one is registered, otherwise the ESI module carrying it as an ebus slave. The parameter
        /// model is forgotten in both cases, even when neither is found.
        /// </summary>
        private void RemoveSlave(EcSlave ecSlave)
        {
            if (IsFromFramework)
            {
                return;
            }

            // FindSlaveElement compares references, so only the exact configurator slave instance
            // matches.
            var slave = this.FindSlaveElement(ecSlave);
            if (null != slave)
            {
                var vpDevice = slave.ItemOwner.ItemOwner as VPDevice;

                IsFromFramework = true;
                // The element leaves EthercatSlaves and the device leaves the project under
                // IsFromFramework, and then the device's addresses are released.
                EthercatSlaves.Remove(slave);
                _studioEthercatMasterElement.OwnerProject.RemoveItem(vpDevice, false);
                if (null != vpDevice)
                {
                    vpDevice.RemoveFromAddressManager();
                }
                IsFromFramework = false;
            }
            else
            {
                /* removing an ebus slave */
                VPEthercatEsiModule moduleToRemove = null;
                VPDevice vpDeviceToRemoveFrom = null;

                // The search stops at the first module whose ebus slave is this instance.
                foreach (VPEthercatSlaveElement vpEthercatSlave in EthercatSlaves)
                {
                    foreach (var component in vpEthercatSlave.OwnerDevice.Components)
                    {
                        var module = component as VPEthercatEsiModule;
                        if (null != module && module.EBusSlave == ecSlave)
                        {
                            moduleToRemove = module;
                            vpDeviceToRemoveFrom = vpEthercatSlave.OwnerDevice as VPDevice;
                            break;
                        }
                    }

                    if (null != vpDeviceToRemoveFrom)
                        break;
                }

                if (null != vpDeviceToRemoveFrom)
                {
                    // The module is removed under _isFromSync, the device's ebus components are
                    // renumbered, and its local module count drops by one.
                    _isFromSync = true;
                    vpDeviceToRemoveFrom.RemoveComponent(moduleToRemove, true, false);
                    var esiModule = vpDeviceToRemoveFrom as VPEthercatEsiDevice;
                    if (null != esiModule)
                    {
                        this.UpdateEbusSlaveComponentSlotNumberForDevice(esiModule);
                    }
                    vpDeviceToRemoveFrom.CountOfLocalModuls--;
                    _isFromSync = false;
                }
            }

            // Runs for both paths and also when nothing was found.
            VPParameterModelFactory.RemoveSlave(ecSlave);
        }

        /// <summary>
        /// Removes the configurator slave and releases the device's addresses.
        /// </summary>
        public void RemoveSlave(IVPDevice device)
        {
            RemoveSlave(device, false);
        }

        /// <inheritdoc />
        public void RemoveSlave(IVPDevice device, bool keepDeviceAlive)
        {
            // Project-driven removal. It returns early under IsFromFramework or when the device
            // has no slave component or slave element. A device that still carries ebus modules is
            // refused with an exception, as is a slave that the configurator refuses to remove.
            // Otherwise the element leaves EthercatSlaves, the addresses are released unless
            // keepDeviceAlive is set, and observers are told.
            if (IsFromFramework)
            {
                return;
            }

            var vpSlave = device.SubItems.FirstOrDefault(subItem => subItem is ICmpFieldbusSlave);
            if (null == vpSlave)
            {
                return;
            }

            var vpSlaveElem = vpSlave.SubItems.FirstOrDefault(subItem => subItem is IElemFieldbusSlave);
            if (null == vpSlaveElem)
            {
                return;
            }

            var slaveElem = vpSlaveElem as VPEthercatSlaveElement;
            if (null != slaveElem)
            {
                // A device whose components still hold ebus slaves cannot be removed, and the
                // thrown message names the slave.
                if (device.Components.OfType<VPEthercatEsiModule>().Any(c => c.IsEbusSlave))
                {
                    throw new VPSystemException(
                        this,
                        "RemoveDevice",
                        string.Format(VPFieldbusEtherCATLanguageManager.Instance.GetText(61750012),
                            slaveElem.EcSlave.Name));
                }

                IsFromFramework = true;
                // IsFromFramework is set so the configurator's removal notifications are ignored.
                // It is also cleared before throwing on failure.
                if (!EthercatModelInstance.EthercatDevice.RemoveSlave3(slaveElem.EcSlave, false))
                {
                    IsFromFramework = false;
                    throw new VPSystemException(
                        this,
                        "RemoveDevice",
                        string.Format(VPFieldbusEtherCATLanguageManager.Instance.GetText(61750013),
                            slaveElem.EcSlave.Name));
                }
                if (EthercatSlaves.Contains(slaveElem))
                {
                    EthercatSlaves.Remove(slaveElem);
                }
                IsFromFramework = false;
                // keepDeviceAlive leaves the device's addresses registered, for a device that
                // stays in the project.
                if (!keepDeviceAlive)
                {
                    device.RemoveFromAddressManager();
                }

                VPParameterModelFactory.RemoveSlave(slaveElem.EcSlave);
            }

            UpdateObservers(slaveElem, EVPObjectAction.Removed, EventArgs.Empty);
        }

        /// <summary>
        /// Tests the move slave.
        /// </summary>
        /// <param name="busDevice">The bus device.</param>
        /// <param name="toPosition">To position.</param>
        /// <returns>Returns <c>true</c> if the slave could be moved to this position.</returns>
        public bool TestMoveSlave(IVPDevice busDevice, int toPosition)
        {
            // A move is allowed only for a slave element in EthercatSlaves that has a configurator
            // slave supporting MDP, and only to a position other than 0.
            var vpSlave = busDevice.SubItems.FirstOrDefault(subItem => subItem is ICmpFieldbusSlave);
            if (null == vpSlave)
            {
                return false;
            }

            var vpSlaveElem = vpSlave.SubItems.FirstOrDefault(subItem => subItem is IElemFieldbusSlave);
            if (null == vpSlaveElem)
            {
                return false;
            }

            var slaveElem = vpSlaveElem as VPEthercatSlaveElement;

            if (EthercatSlaves.IndexOf(slaveElem) < 0)
            {
                return false;
            }

            // Position 0 is always refused, whatever the slave.
            return (null != slaveElem && null != slaveElem.EcSlave &&
                        toPosition != 0 &&
                        slaveElem.EcSlave.EniSlave.SlaveConfig.Information.MdpSupported);
        }

        /// <summary>
        /// Follows the first Ethernet output port from the root slave. Index n returns the n-th
        /// slave after the root, or null if the chain ends early. Index 0 or -1 returns the root
        /// slave, and any index below -1 returns null. For example, index 2 steps root, then first,
        /// then second, and returns the second slave.
        /// </summary>
        private EcSlave GetSlaveAtIndexOsMaster(int index)
        {
            // Overwriting of indexes blocked
            if (-1 > index)
            {
                return null;
            }

            // The index isn't really important because the return value has to be a desired slave
            // and the limitation of iteration would create a wrong slave
            var iOMasterPort = EthercatModelInstance.EthercatDevice.RootSlave.Ports.FirstOrDefault(
                                        p => p.IsOutput &&
                                        p.Type == EcEniSlave.SlavePort.PortType.EEthernet);

            // Null when the master has no Ethernet output port or nothing is connected to it.
            if ((null == iOMasterPort) || (null == iOMasterPort.ConnectedSlave))
            {
                return null;
            }

            EcSlave slave = EthercatModelInstance.EthercatDevice.Slaves.FirstOrDefault(s => s.IsRootSlave);
            // With -1, the counter starts at int.MaxValue so the loop does not run.
            var slaveComponentIndex = (-1 == index) ? int.MaxValue : 0;
            var parentSlave = slave;
            // Each pass moves to the slave connected to the current one's Ethernet output and
            // counts one step.
            while (slaveComponentIndex < index)
            {
                slave = null;
                var portObject = parentSlave.Ports.FirstOrDefault(
                                        p => p.IsOutput &&
                                        p.Type == EcSlave.SlavePort.PortType.EEthernet);
                if (null != portObject)
                {
                    slave = parentSlave.GetConnectedSlave(portObject.Name);
                }
                if (null == slave)
                {
                    if (-1 != index)
                    {
                        break;
                    }

                    slave = parentSlave;
                    break;
                }
                parentSlave = slave;
                ++slaveComponentIndex;
            }

            return slave;
        }

        /// <summary>
        /// Gets the index of slave element in the tree view of the esi master view.
        /// </summary>
        /// <param name="slave">The slave.</param>
        /// <returns>The index or -1 if slave could not be found</returns>
        private int GetIndexOfSlaveInTree(EcSlave slave)
        {
            // Returns the zero-based position of the slave among the SlaveViewModel children of
            // the device view models, counted across all of them. The result is -1 when the slave
            // is not found and -2 as soon as a device view model without children is met.
            int index = -1;
            foreach (TreeViewSubItemViewModel item in EthercatModelInstance.EcMainDialogViewModel.TreeViewModelCollection)
            {
                var rootSlave = item as DeviceViewModel;
                if (null != rootSlave)
                {
                    // An empty device node returns -2 at once, before later device nodes are
                    // searched.
                    if (!rootSlave.Children.Any())
                    {
                        return -2;
                    }
                    // For children [S0, S1, S2] and slave S1, the index goes from -1 to 0 after S0
                    // and then S1 returns 0 + 1 = 1.
                    foreach (var k in rootSlave.Children.OfType<SlaveViewModel>())
                    {
                        if (k.Slave == slave)
                        {
                            return index + 1;
                        }
                        index++;
                    }
                }
            }

            return index;
        }

        /// <summary>
        /// Gets the index of an Ebus Slave in an Ebus coupler
        /// </summary>
        /// <param name="coupler"></param>
        /// <param name="ebusSlave"></param>
        /// <returns></returns>
        private int GetIndexOfEbusSlaveOnCoupler(EcSlave coupler, EcSlave ebusSlave)
        {
            // Counts steps along the coupler's ebus output chain. It returns -1 when the coupler
            // has no ebus output port and -2 when the chain ends before the slave is reached. It
            // returns 0 when the slave is directly on the coupler, and also when nothing is
            // connected to the coupler's ebus output.
            var eBusMasterPort = coupler.Ports.FirstOrDefault(
                p => p.IsOutput && p.Type == EcSlave.SlavePort.PortType.EEbus);

            if (null == eBusMasterPort)
            {
                return -1;
            }

            // The first module connected to the coupler's ebus output has index 0.
            var slave = coupler.GetConnectedSlave(eBusMasterPort.Name);

            // For example, coupler, then M0, then M1, then M2 gives M2 index 2.
            var index = 0;
            while (null != slave)
            {
                if (slave == ebusSlave)
                {
                    return index;
                }

                var slavePort = slave.Ports.FirstOrDefault(
                    p => p.IsOutput && p.Type == EcSlave.SlavePort.PortType.EEbus);

                if (null == slavePort)
                {
                    // Does be returned if the ebusSlave parameter isn't reachable through method. This is the case for unconnected modules.
                    return -2;
                }
                var newSlave = slave.GetConnectedSlave(slavePort.Name);
                if (null == newSlave)
                {
                    return -2;
                }

                index++;
                slave = newSlave;
            }
            return index;
        }

        /// <summary>
        /// Finds the slave's EBus root.
        /// </summary>
        /// <param name="childSlave">The child slave.</param>
        /// <returns>Either the child slave itself if its already the root or its
        /// EBus root master</returns>
        private EcSlave FindEBusRootSlave(EcSlave childSlave)
        {
            // Walks upstream through ebus input ports. It stops at a slave without an ebus input,
            // at a null or master-root neighbour, or at a slave with exactly one Ethernet input
            // port (a coupler). For example, M2 goes to M1 and then to coupler C, which returns C.
            // A device without ebus input returns itself.
            EcSlave rootSlave = childSlave;

            while (null != rootSlave)
            {
                // The input-side ebus port leads to the upstream slave.
                var javaMasterPort =
                    rootSlave.Ports.FirstOrDefault(
                        p =>
                            p.Type == EcSlave.SlavePort.PortType.EEbus &&
                            p.IsOutput == false);

                if (null == javaMasterPort)
                {
                    break;
                }

                rootSlave = rootSlave.GetConnectedSlave(javaMasterPort.Name);
                // A null or root neighbour is returned as it is, so callers can receive null or
                // the master's root slave.
                if (rootSlave == null || rootSlave.IsRootSlave)
                {
                    break;
                }
                // A slave with exactly one Ethernet input is the device that heads the ebus chain.
                if (1 ==
                    rootSlave.Ports.Count(
                        port =>
                            port.IsOutput == false && port.Type == EcSlave.SlavePort.PortType.EEthernet))
                {
                    break;
                }
            }

            return rootSlave;
        }

        private IEnumerable<EcSlave> GetRootSlaveEbusSlaves(EcSlave rootSlave)
        {
            return new List<EcSlave>();
        }

        /// <summary>
        /// Finds a slave with a free output port B in the path of a candidate
        /// </summary>
        /// <param name="childSlave">The child slave.</param>
        /// <returns></returns>
        private EcSlave BackwardSearchForSlaveWithFreeEthernetOutputPortB(EcSlave childSlave)
        {
            // Walks up the parents of the candidate. It returns null on reaching the root slave,
            // and otherwise the first parent with exactly one Ethernet port B that has nothing
            // connected.
            EcSlave parentSlave = childSlave;

            while (null != parentSlave)
            {
                parentSlave = parentSlave.GetParentSlave();
                if (parentSlave.IsRootSlave)
                {
                    return null;
                }
                
                // Port B must exist once and be an Ethernet port, and it must be free.
                if (1 ==
                    parentSlave.Ports.Count(
                        port =>
                            port.Name == EcSlave.SlavePort.PortName.EPortB && port.Type == EcSlave.SlavePort.PortType.EEthernet))
                {
                    if(null == parentSlave.GetConnectedSlave(EcSlave.SlavePort.PortName.EPortB))
                        break;
                }
            }

            return parentSlave;
        }

        /// <summary>
        /// Finds the slave with a certain guid. This method is used
        /// to reconnect a slave with an ethercat slave.
        /// </summary>
        /// <param name="slaveGuid">The slave unique ID.</param>
        /// <param name="rootSlave">The root slave if already a subtree was searched but no slave was found</param>
        /// <returns></returns>
        private EcSlave FindSlaveWithGuid(string slaveGuid, EcSlave rootSlave = null)
        {
            // Recursive search for the slave whose SLAVE_GUID custom property equals slaveGuid,
            // the value AddSlave(IVPItem) stores. It walks straight along output ports of one type
            // and recurses into branches on output ports of other types. The first match is
            // returned, or null when there is none.
            var device = EthercatModelInstance.EthercatDevice;

            IEnumerable<EcSlave.SlavePort> outputPorts;
            // The top-level call collects ports of all slaves that have outputs, and a recursive
            // call uses only the given slave's output ports.
            if (null == rootSlave)
            {
                outputPorts = from s in device.Slaves 
                              where s.Ports.Any(p => p.IsOutput)
                              from p in s.Ports
                              select p;
            }
            else
            {
                outputPorts = from p in rootSlave.Ports where p.IsOutput select p;
            }

            var slave = rootSlave;
            // The top-level search picks its starting slave among the device's slaves by the
            // neighbour on its first input port.
            if (null == slave)
            {
                slave = (from s in device.Slaves where s.GetConnectedSlave(s.Ports.First(p => !p.IsOutput).Name).EniSlave == device.RootSlave select s).FirstOrDefault();
            }

            // Every collected port type can restart the walk from wherever the previous type
            // stopped.
            foreach (var port in outputPorts)
            {
                while (null != slave)
                {
                    if (slave.CustomProperties[VPEcCustomProperties.SLAVE_GUID] == slaveGuid)
                    {
                        return slave;
                    }

                    // iterates over all possible output ports of a device, not just the first occurence
                    var oPorts = from p in slave.Ports where p.IsOutput && p.Type != port.Type select p;
                    // Branches on output ports of other types are searched recursively, and a
                    // match there ends the whole search.
                    foreach (var outport in oPorts)
                    {
                        var subSlave = slave.GetConnectedSlave(outport.Name);
                        if (subSlave != null)
                        {
                            var res = FindSlaveWithGuid(slaveGuid, subSlave);
                            if (null != res)
                            {
                                return res;
                            }
                        }
                    }

                    // The walk continues on the output port of the current type and stops when
                    // that port is missing or unconnected.
                    var portx = slave.Ports.FirstOrDefault(p => p.IsOutput && p.Type == port.Type);
                    if (null == portx)
                    {
                        break;
                    }

                    var next = slave.GetConnectedSlave(portx.Name);
                    if (null == next)
                    {
                        break;
                    }
                    slave = next;
                }
            }

            return null;
        }

        /// <summary>
        /// Moves a slave in the ethercat network.
        /// </summary>
        /// <param name="busDevice">The slaves device.</param>
        /// <param name="toPosition">The position to move.</param>
        public void MoveSlave(IVPDevice busDevice, int toPosition)
        {
            // Moves the configurator slave under IsFromFramework and then reorders EthercatSlaves
            // to match. Position 0 passes null as the insertion slave, and position p passes the
            // slave at index p-1 along the master's Ethernet chain.
            if (IsFromFramework)
            {
                return;
            }

            var vpSlave = busDevice.SubItems.FirstOrDefault(subItem => subItem is ICmpFieldbusSlave);
            if (null == vpSlave)
            {
                return;
            }

            var vpSlaveElem = vpSlave.SubItems.FirstOrDefault(subItem => subItem is IElemFieldbusSlave);
            if (null == vpSlaveElem)
            {
                return;
            }

            var slaveElem = vpSlaveElem as VPEthercatSlaveElement;

            if (null != slaveElem)
            {
                // IsFromFramework is set so the configurator's move notifications are ignored.
                IsFromFramework = true;
                if (null != slaveElem.EcSlave)
                {
                    EcSlave insSlave = (0 == toPosition) ? null : this.GetSlaveAtIndexOsMaster(toPosition - 1);
                    slaveElem.EcSlave.MoveSlave(insSlave, true, false);
                }
                IsFromFramework = false;

                // A slave element not in the list leaves the list unchanged, although the
                // configurator move has already happened.
                var index = EthercatSlaves.IndexOf(slaveElem);
                if (index < 0)
                {
                    return;
                }
                var newIndex = toPosition;

                var temp = EthercatSlaves[index];
                EthercatSlaves.RemoveAt(index);
                // Removing the item first shifts the later indices, so a target behind it is
                // reduced by one. For example, in [A, B, C, D], moving A to position 3 gives
                // newIndex 2, and the list becomes [B, C, A, D].
                if (newIndex > index)
                {
                    newIndex--;
                }
                EthercatSlaves.Insert(newIndex, temp);
            }
        }

        /// <summary>
        /// Gets the slave view model.
        /// </summary>
        /// <param name="parentDevice">The model.</param>
        /// <returns>Found the view model or <c>null</c></returns>
        private SlaveViewModel GetSlaveViewModel(EcSlave parentDevice)
        {
            // Returns the first view model that any device view model finds for the slave, or
            // null.
            SlaveViewModel viewModel = null;
            foreach (TreeViewSubItemViewModel item in EthercatModelInstance.EcMainDialogViewModel.TreeViewModelCollection)
            {
                var device = item as DeviceViewModel;
                if (null != device)
                {
                    viewModel = device.FindViewModel(parentDevice);
                    if (null != viewModel)
                    {
                        break;
                    }
                }
            }
            return viewModel;
        }

        /// <inheritdoc />
        public bool Exchange()
        {
            // Exchanging the configuration means saving it into the master element's item data.
            return this.Save();
        }

        /// <summary>
        /// Declared with new, so it runs only when called through this class's type. A call through
        /// the base type runs the base member.
        /// </summary>
        public new void DeregisterSdbManager()
        {
            if (null != SdbManager)
            {
                SdbManager.Deregister();
            }
        }

        /// <inheritdoc />
        public bool SupportedSynchronizeWithOb6X
        {
            // Fixed to true, and assignments are ignored.
            get { return true; }
            set { }
        }

        /// <inheritdoc />
        public bool IsFromFramework { get; set; }

        /// <inheritdoc />
        public bool PrepareReportData(IVPItemDataObject clonedReportData)
        {
            // A virtual master produces no report data but still reports success.
            if (((IVPIElemFieldbusMaster)_studioEthercatMasterElement).IsVirtual)
            {
                return true;
            }

            // The documentation object is filled with the master interface and one entry per slave
            // device, and then saved into the cloned report data.
            var doc = new VPFieldbusDocumentation(Cpu.ItemOwner as IVPCpuDevice, this);

            IVPFieldbusDescription fieldbus = doc.FieldbusDescription;
            fieldbus.NetMask = String.Empty;

            IVPInterfaceDescription masterDescription = doc.MasterDescription.First();
            // The adapter id is the master's field-bus address, and a null id becomes an empty
            // string. Net masks stay empty.
            masterDescription.FieldBusAddress = EthercatModelInstance.EthercatDevice.MasterUnit.Properties.AdapterId ?? "";
            masterDescription.FieldBusMask = fieldbus.NetMask;
            masterDescription.InterfaceDesignation = _studioEthercatMasterElement.OnBoardValues.InterfaceDesignation;
            // Only slave devices that have a slave component get an entry. Each entry's address is
            // the slave element's SlaveId formatted as text.
            foreach (VPDevice device in Slaves.Where(s => s.HasSlaveComponent))
            {
                IVPInterfaceDescription fieldbusDescription = doc.AddSlave(masterDescription, device);
                var slaveElement = device.FieldbusSlaves.First().SlaveElements.OfType<VPEthercatSlaveElement>().First();

                fieldbusDescription.FieldBusAddress = String.Format("{0}", slaveElement.SlaveId);
                fieldbusDescription.FieldBusMask = fieldbus.NetMask;
                fieldbusDescription.InterfaceDesignation = String.Empty;
            }

            // Saving fills the cloned report data passed in by the caller.
            doc.Save(clonedReportData);
            return true;
        }

        /// <inheritdoc />
        public IVPSubnet Subnet { get; set; }

        /// <inheritdoc />
        public bool Load()
        {
            // xml structure
            if (_studioEthercatMasterElement == null || _studioEthercatMasterElement.ItemData == null)
            {
                // Nothing is loaded when there is no master element or item data.
                return false;
            }

            // slaves
            var slaves = _studioEthercatMasterElement.ItemData.Configurations.GetXmlValue("slaves", "x_value");
            // The saved "slaves" value has the shape <slaves><device type="..."
            // guid="..."/></slaves>, as Save writes it.
            if (null != slaves)
            {
                // Devices are registered in the saved order, so EthercatSlaves ends up in the same
                // order Save wrote.
                var slavesPaths = slaves.XPathSelectElements("device");
                foreach (var slavePath in slavesPaths)
                {
                    // A missing or malformed guid attribute throws here and stops the loading.
                    var guid = new Guid(slavePath.Attribute("guid").Value);

                    // The saved GUID is matched against each project device's slaveGuid
                    // configuration value. Devices without one are skipped.
                    foreach (IVPDevice existingSlave in this._studioEthercatMasterElement.OwnerProject.Devices)
                    {
                        VPItem vpItem = existingSlave as VPItem;
                        var guidAsString = vpItem.ItemData.Configurations.GetValue("slaveGuid", "value");
                        if (String.IsNullOrEmpty(guidAsString))
                            continue;

                        if (guid.CompareTo(new Guid(guidAsString)) == 0)
                        {
                            // appendNewItem false registers the existing device without creating a
                            // configurator slave. The slave is linked later through
                            // SynchronizeModells.
                            this.AddSlave(vpItem, false);
                            break;
                        }
                    }
                }
            }

            // Zero-length ENI data is ignored and leaves ActualEniFile unchanged.
            var eniXmlValue = _studioEthercatMasterElement.ItemData.Configurations.GetValue("eni").GetValueInstance("v_value");
            if (null != eniXmlValue)
            {
                var eni = (byte[])eniXmlValue.Value;
                if (null != eni && eni.Length > 0)
                {
                    ActualEniFile = eni;
                }
            }

            // The bus name and bus id are restored only together. The id is parsed only when a
            // name is stored, and Int32.Parse throws on non-numeric text.
            if (!string.IsNullOrEmpty(_studioEthercatMasterElement.ItemData.Configurations.GetValue("busName", "value")))
            {
                this.SetNameOfBussystem(
                    _studioEthercatMasterElement.ItemData.Configurations.GetValue("busName", "value"));
                // Overrides the bus number that the constructor copied or defaulted.
                Subnet.NumberOfBussystem = Int32.Parse(
                    _studioEthercatMasterElement.ItemData.Configurations.GetValue("busId", "value"));
            }

            // A stored diagnostic address replaces the current one, and an empty value leaves it
            // unchanged.
            var diagnosticAddress =  _studioEthercatMasterElement.ItemData.Configurations.GetValue("busDiagnosticAddress", "value");
            if (!String.IsNullOrEmpty(diagnosticAddress))
            {
                DiagnosticAddress = Int32.Parse(diagnosticAddress);
            }

            return true;
        }

        /// <inheritdoc />
        public void SynchronizeModells()
        {
            // Nothing is synchronized when the configurator has no device or no slaves.
            var ecSlaveDevice = EthercatModelInstance.EthercatDevice;
            if (null == ecSlaveDevice)
            {
                return;
            }
            // A configurator without slaves means the stored project held none, so there is
            // nothing to link.
            if (ecSlaveDevice.Slaves.Count == 0)
            {
                return;
            }
            foreach (VPEthercatSlaveElement vpFieldbusSlave in EthercatSlaves)
            {
                SynchronizeSlaveModel(vpFieldbusSlave);
            }
        }

        /// <inheritdoc />
        public void SynchronizeSlaveModel(VPEthercatSlaveElement fieldBusSlave)
        {
            // Links one registered slave element and its device components to configurator slaves
            // through the stored GUIDs. It then initializes addresses and parameters.
            if (null == fieldBusSlave)
            {
                return; 
            }

            var vpSlaveDevice = fieldBusSlave.ItemOwner.ItemOwner as IVPDevice;
            if (null == vpSlaveDevice)
            {
                return;
            }

            // Ebus ESI modules carry their own slaveGuid, which is re-linked to the matching
            // configurator slave before the image size is updated from it.
            foreach (var component in vpSlaveDevice.Components.Where(c => c is VPEthercatEsiModule))
            {
                var esiModule = component as VPEthercatEsiModule;
                if (null != esiModule)
                {
                    var ebusSlaveGuid = esiModule.ItemData.Configurations.GetValue("slaveGuid", "value");
                    if (!string.IsNullOrEmpty(ebusSlaveGuid))
                    {
                        var ebusSlave = FindSlaveWithGuid(ebusSlaveGuid);
                        if (null != ebusSlave)
                        {
                            esiModule.EBusSlave = ebusSlave;

                            AdressManager.UpdateComponentsImageSize(ebusSlave, esiModule);
                        }
                    }
                }
            }

            // The device itself is linked after its ebus modules, using the device's slaveGuid.
            SyncronizeSlaveInstances(vpSlaveDevice, fieldBusSlave);

            // Each address-initializing component resets its values. External slave components
            // without an ESI slave get the element's slave, and then parameters are applied per
            // slot.
            foreach (IVPEthercatAddressInitialization componet in vpSlaveDevice.Components.OfType<IVPBusComponent>().OfType<IVPEthercatAddressInitialization>())
            {
                componet.InitAddressValues();
                // Only external slave components that lack an ESI slave receive the element's
                // configurator slave.
                var externalComponent = componet as IVPEthercatSlaveExternalSlaveComponent;
                if (null != externalComponent && null == externalComponent.EsiSlave)
                {
                    ((IVPEthercatSlaveComponent)externalComponent).Slave = fieldBusSlave.EcSlave;
                }
                // The configurator slave comes from the element, so this needs
                // SyncronizeSlaveInstances to have linked it first.
                SetComponentsParameters((IVPBusComponent)componet, fieldBusSlave.EcSlave);
            }
        }

        public void SignalEthercatConfigurationCompileRequired()
        {
            // Without system data blocks there is nothing to recompile, and the CPU's compile flag
            // is left alone.
            if (null == SdbManager.SystemDataBlocks || !SdbManager.SystemDataBlocks.Any())
                return;

            // The CPU project is told which system data block types need recompiling.
            Cpu.S7HardwareConfigurationProject.SetIsCompileRequired(true, SdbManager.SystemDataBlocks?.Select(s => s.TypeIdentifier)?.ToList());
        }

        /// <summary>
        /// Applies the slave's parameter configuration for the slot-module pair at the component's
        /// slot. Null inputs or a component without a parameter element are ignored.
        /// </summary>
        private void SetComponentsParameters(IVPComponent component, EcSlave slave)
        {
            if (null == component || null == slave)
            {
                return;
            }

            var parameterElem = component.SubItems.OfType<VPElementParameter>().FirstOrDefault();
            if (null != parameterElem)
            {
                // Matches by UsedSlotNumber, so components in unmodelled slots get a null pair.
                var configPair =
                    slave.EniSlave.SlaveConfig.Settings.SlotModulePairs.FirstOrDefault(
                        m => m.UsedSlotNumber == component.SlotNumber);
                try
                {
                    parameterElem.ParameterConfiguration =
                        VPParameterModelFactory.GetParameterConfiguration(slave, configPair);
                }
                catch (Exception e)
                {
                    // A failure is written to the log output controller instead of being thrown.
                    // The info text has the form "name - Slot 3 : order ".
                    var info = string.Format("{0} - Slot {2:d} : {1} ", slave.Name, component.ModulOrderInfo, component.SlotNumber);
                    IVPOutputEntry infoOutputEntry = VPBindingManager.Instance.OutputManager.CreateDefaultOutputEntry(SVPOutputControllerIds.LogOutputController);
                    infoOutputEntry.ErrorType = VPBindingManager.Instance.OutputManager.CreateErrorType(EVPErrorTypes.vpError);
                    infoOutputEntry.Message = string.Format(EcResources.Language.EcLanguageManager.Instance.GetText(29149), info);
                    infoOutputEntry.Source = EcResources.Language.EcLanguageManager.Instance.GetText(29150);
                    VPBindingManager.Instance.OutputManager.RaiseEvent(infoOutputEntry, SVPOutputControllerIds.LogOutputController);
                }
            }
        }

        private void SyncronizeSlaveInstances(IVPDevice vpSlaveDevice, VPEthercatSlaveElement vpSlaveElement)
        {
            // Nothing is linked when the device's slaveGuid matches no configurator slave.
            string slaveGuid = vpSlaveDevice.ItemData.Configurations.GetValue("slaveGuid", "value");
            var ecSlave = this.FindSlaveWithGuid(slaveGuid);
            if (null == ecSlave)
            {
                return;
            }

            vpSlaveElement.EcSlave = ecSlave;

            // The slave element's owner is treated as a bus component and gets its image size from
            // the configurator slave.
            var slaveComponent = (VPBusComponent)vpSlaveElement.ItemOwner;
            
            AdressManager.UpdateComponentsImageSize(ecSlave, slaveComponent);

            // For ESI devices, the device and every local-bus component that is not an ebus slave
            // are pointed at the same MDP slave.
            var emdSlave = (vpSlaveDevice as VPEthercatEsiDevice);
            if (null != emdSlave)
            {
                emdSlave.EcSlave = ecSlave;

                // Ebus local-bus components keep their own ebus slaves, which
                // SynchronizeSlaveModel linked earlier.
                var localBusComponents = emdSlave.Components.OfType<IVPEthercatSlaveLocalBusComponent>().Where(c => false == c.IsEbusSlave);
                foreach (IVPEthercatSlaveLocalBusComponent localBusComponent in localBusComponents)
                {
                    ((IVPEthercatMdpComponent)localBusComponent).MdpSlave = ecSlave;
                }
            }

            // Every component with a parameter element gets the configuration for its slot.
            foreach (var deviceComponent in vpSlaveDevice.Components)
            {
                var parameterElem = deviceComponent.Elements.OfType<IElemParameter>().FirstOrDefault();
                if (null != parameterElem)
                {
                    var configPair =
                        ecSlave.EniSlave.SlaveConfig.Settings.SlotModulePairs.FirstOrDefault(
                            m => m.UsedSlotNumber == deviceComponent.SlotNumber);

                    parameterElem.ParameterConfiguration =
                        VPParameterModelFactory.GetParameterConfiguration(ecSlave, configPair);
                }
            }
        }

        /// <inheritdoc />
        public bool Save()
        {
            // The ENI file is generated first and the configurator project second. A null project
            // returns false before anything is written to item data.
            GenerateEniFile();
            var eccFile = this.GenerateEccFile();
            // The freshly generated ENI stays in memory even when this returns false.
            if (null == eccFile)
            {
                return false;
            }


            // Only the device type and slaveGuid are stored per slave. Load uses the GUID alone to
            // find the project device again.
            var instanceSelections = new XElement("slaves");
            foreach (VPDevice slave in Slaves)
            {
                XElement device = new XElement("device");
                device.Add(new XAttribute("type", slave.GetType()));
                var slaveGuid = slave.ItemData.Configurations.GetValue("slaveGuid", "value"); 
                device.Add(new XAttribute("guid", slaveGuid));

                instanceSelections.Add(device);
            }

            // The slave list, ENI, configurator project and bus name, id and diagnostic address
            // are each written into the master element's configuration values.
            _studioEthercatMasterElement.ItemData.Configurations.SetValue("slaves", "x_value", instanceSelections);
            _studioEthercatMasterElement.ItemData.Configurations.SetValue("eni", "value", ActualEniFile, EVPValueType.BinaryLarge);
            _studioEthercatMasterElement.ItemData.Configurations.SetValue("ecc", "value", eccFile, EVPValueType.BinaryLarge);
            _studioEthercatMasterElement.ItemData.Configurations.SetValue("busName", "value", Subnet.NameOfBussystem);
            _studioEthercatMasterElement.ItemData.Configurations.SetValue("busId", "value", Subnet.NumberOfBussystem);
            _studioEthercatMasterElement.ItemData.Configurations.SetValue("busDiagnosticAddress", "value", DiagnosticAddress);
            // The status is set to Modify only when it already differs from NoChange.
            if (_studioEthercatMasterElement.ItemData.Status != EVPItemStatus.NoChange)
            {
                _studioEthercatMasterElement.ItemData.Status = EVPItemStatus.Modify;
            }

            return true;
        }

        public bool SaveConfiguratorProjectAs(string fileName)
        {
            // Generates a fresh configurator project. Null or empty output returns false.
            var eccFile = this.GenerateEccFile();
            if (eccFile != null && eccFile.Length > 0)
            {
                // With a null file name nothing is written, but true is still returned.
                if (fileName != null)
                    System.IO.File.WriteAllBytes(fileName, eccFile);
                return true;
            }
            return false;
        }

        /// <inheritdoc />
        public bool Compile()
        {
            // System data blocks are cleared first so nothing from a previous compile remains.
            SdbManager.Clear();

            // Addresses are recalculated before the configuration check, which sees the current
            // addresses.
            AdressManager.CalcAddress();

            // A failed check returns false before any binary stream is built.
            if (!SdbManager.CheckConfiguration(false))
            {
                return false;
            }

            // Each system data block builds its binary stream from the checked configuration.
            foreach (var sdb in SdbManager.SystemDataBlocks)
            {
                sdb.CreateBinaryStream();
            }

            return true;
        }

        /// <summary>
        /// Finds the slave component where this slave instance belongs to.
        /// </summary>
        /// <param name="ecSlave">The ethercat slave instance.</param>
        /// <returns>Found slave instance or <c>null</c></returns>
        private VPEthercatSlaveElement FindSlaveElement(EcSlave ecSlave)
        {
            // Compares references. A null slave matches the first element whose EcSlave is also
            // null.
            return EthercatSlaves.FirstOrDefault(slave => slave.EcSlave == ecSlave);
        }


        /// <summary>
        /// Returns the slave element's component when the slave is a main slave, otherwise the ESI
        /// module whose EBusSlave is this slave. Null input or no match returns null.
        /// </summary>
        public VPBusComponent FindSlavesComponent(EcSlave ecSlave)
        {
            if (ecSlave == null)
            {
                return null;
            }

            VPBusComponent component = null;
            foreach (var slave in EthercatSlaves)
            {
                if (ecSlave == slave.EcSlave)
                {
                    component = slave.ItemOwner as VPBusComponent;
                    break;
                }
                // Modules of each device are searched only after the device's own slave did not
                // match.
                foreach (var m in slave.OwnerDevice.Components.OfType<VPEthercatEsiModule>())
                {
                    if (m.EBusSlave == ecSlave)
                    {
                        component = m;
                        break;
                    }
                }
            }
            return component;
        }

        /// <summary>
        /// A method that check if the module is already configured in the project
        /// </summary>
        private bool CheckModules(VPDevice device, EcEniEngine.EcConfigSlotModulePair slotModulePair)
        {
            // True when a component already sits at the module's slot and its order info or short
            // info equals the module's Type.
            foreach (var component in device.Components)
            {
                if (component.SlotNumber == slotModulePair.UsedSlotNumber)
                {
                    var eniOrderInfo = ((VPComponent)component).ModulOrderInfo;
                    var eniShortInfo = ((VPComponent)component).ModulShortInfo;
                    var esiOrderInfo = slotModulePair.Module.Type;
                    // Both the order info and the short info are accepted, because placeholder
                    // templates store the module's name as short info.
                    if (esiOrderInfo == eniOrderInfo || esiOrderInfo == eniShortInfo)
                    {
                        return true;
                    }                    
                }
            }

            return false;
        }

        /// <summary>
        /// A method that move a module if its already configured in the project
        /// </summary>
        private void MoveModules(VPDevice device, EcEniEngine.EcConfigSlotModulePair slotModulePair)
        {
            // Every component at the old slot takes the new slot number. The callers' descending
            // order keeps moved components from being matched again.
            foreach (var component in device.Components.Where(cmp => cmp.SlotNumber == slotModulePair.OldUsedSlotNumber))
            {
                component.SlotNumber = Convert.ToInt32(slotModulePair.UsedSlotNumber);
            }
        }

        /// <summary>Sets the name of bussystem.</summary>
        /// <param name="value">The value.</param>
        private void SetNameOfBussystem(String value)
            {
            // The subnet holds the name. The property-change notification goes out for this object
            // and, when a master element exists, for its "Configuration".
            Subnet.NameOfBussystem = value;
            OnPropertyChanged("NameOfBussystem");

            // EthercatMasterElement returns _studioEthercatMasterElement, so the check and the
            // cast refer to the same object.
            if (null != EthercatMasterElement)
            {
                ((IVPObject)_studioEthercatMasterElement).OnPropertyChanged("Configuration");
            }
        }

        /// <summary>
        /// Generates the variables for component.
        /// </summary>
        /// <param name="component">The component where the variables should be added.</param>
        /// <param name="variablesConfiguration">The variables configuration.</param>
        /// <returns>Returns <c>true</c> if the elements could be added.</returns>
        public bool GenerateVariablesForComponent(
            IVPBusComponent component,
            IElemVariablesConfiguration variablesConfiguration)
        {
            // Picks the configurator slave that feeds the component's variables and delegates to
            // CreateAndRegisterVariables. It returns false for a null component, a missing slave
            // element or a null slave.
            if (null == component)
            {
                return false;
            }

            EcSlave slave;
            var slaveCandidate = component as VPEthercatEsiModule;
            if (null != slaveCandidate)
            {
                // An ESI module uses its ebus slave when it is one, and otherwise its MDP slave.
                slave = slaveCandidate.IsEbusSlave ? slaveCandidate.EBusSlave : slaveCandidate.MdpSlave;
            }
            else if (component is VPEthercatDriveAxis)
            {
                slave = ((VPEthercatDriveAxis)component).Slave;
            }
            else
            {
                // Other components take the slave of their own EtherCAT slave element.
                var slaveElement = component.Elements.FirstOrDefault(e => e is VPEthercatSlaveElement) as VPEthercatSlaveElement;
                if (null == slaveElement)
                {
                    return false;
                }
                slave = slaveElement.EcSlave;
            }

            // Refresh is left false, so an existing variables configuration is reused unless the
            // component is modular.
            return null != slave && CreateAndRegisterVariables(component, slave);
        }

        /// <summary>
        /// assigns new addresses to the hardware variables of a component.I.e. when dropping a slave/device into the bus.
        /// </summary>
        /// <param name="component">the component</param>
        /// <returns>true when success.</returns>
        public bool UpdateComponentsVariables(IVPBusComponent component)
        {
            // Inputs are laid out first. The && skips outputs when the input pass returns false.
            return UpdateVariablesForAnalogIoComponents(component.InputStartAddress, EVPAccessType.Input, component) &&
                UpdateVariablesForAnalogIoComponents(component.OutputStartAddress, EVPAccessType.Output, component);
        }

        private bool UpdateVariablesForAnalogIoComponents(int startAddress,EVPAccessType addressType, IVPBusComponent component)
        {
            // A component without variables counts as done. A variables configuration that is not
            // an S7 one fails.
            var variables = component.Elements.FirstOrDefault(e => e is VPElementVariables) as IElemVariables;
            if( null == variables || null == variables.VariablesConfiguration )
            {
                return true; 
            }
            var configuration = variables.VariablesConfiguration as S7VariablesConfiguration;
            if (null == configuration)
            {
                return false;
            }
            // Only variables of the requested direction are laid out, in their list order.
            var hwVars= configuration.Variables.Where(s => addressType == EVPAccessType.Input ? s.OperandType == Pelnolia.S7System.Enumeration.EVPS7VariableOperandType.Input : s.OperandType == Pelnolia.S7System.Enumeration.EVPS7VariableOperandType.Output).ToList();
            if (hwVars.Any())
            {
                // Variables are packed back to back from the start address. For example, start 100
                // with variables of 2, 4 and 1 bytes gives 100, 102 and 106.
                for (int i = 0, byteOffset = 0; i < hwVars.Count; i++)
                {
                    var variable = hwVars.ElementAt(i);
                    // The existing offset is copied and only its byte address is replaced, and the
                    // result is written back to the variable.
                    var offsetInfo = new VPS7AddressInfoBase(variable.AddressOffset) { ByteAddress = startAddress + byteOffset };
                    variable.AddressOffset = offsetInfo.Offset;
                    byteOffset += (int)variable.DataType.TotalSizeInByte;
                }
            }
            return true;
        }

        /// <summary>
        /// An element's variables are laid out again through its owning component.
        /// </summary>
        public bool UpdateElementsVariables(IVPElementIo element)
        {
            // A null element, or one whose owner is not a bus component, returns false.
            return element?.ItemOwner is IVPBusComponent component && UpdateComponentsVariables(component);
        }

        /// <summary>
        /// The configuration goes to and comes from the device only as system data blocks (see
        /// SdbManager), never on its own.
        /// </summary>
        public bool Download() => false;

        /// <summary>
        /// Upload, Export and Import likewise return false without doing anything.
        /// </summary>
        public bool Upload() => false;

        public bool Export() => false;

        public bool Import() => false;

        /// <summary>
        /// Two EtherCAT configurations are equal when they generated the same ENI file.
        /// </summary>
        public bool Compare(IElementConfiguration config)
        {
            // The same instance is equal even without an ENI file. Otherwise both files must exist
            // and match byte for byte, and a missing file on either side makes them unequal.
            return ReferenceEquals(config, this) || (config is IVPEthercatConfiguration other && ActualEniFile != null
                && other.ActualEniFile != null && ActualEniFile.SequenceEqual(other.ActualEniFile));
        }
    }
}
