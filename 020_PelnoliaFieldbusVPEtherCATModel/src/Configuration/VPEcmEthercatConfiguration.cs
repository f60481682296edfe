/*
 * Holds the settings of a stand-alone EtherCAT master configuration and keeps its S7 address
 * assignment in step with edits made in the EtherCAT configurator. The IP address goes to the
 * master element when there is one, and otherwise to a local field. Init builds on the base Init,
 * then creates the model instance and an address manager. After that, configurator notifications
 * arriving in configuration mode can set a shared flag. When the flag is set, one address
 * recalculation and a view update are queued on the application dispatcher. A wait cursor is shown
 * while a notification is handled.
 */
namespace Pelnolia.Fieldbus.VPEtherCAT.Model.Configuration
{
    using Masters;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using EcCore;
    using EcEniEngine;
    using Pelnolia.Fieldbus.VPEtherCAT.Data;
    using Pelnolia.Fieldbus.VPEtherCAT.Model.AddressManager;
    using Pelnolia.Fieldbus.VPEtherCAT.Model.Slaves;
    using Pelnolia.VPSystem.VPManagement;
    using Pelnolia.VPSystem.VPManagement.Attributes;
    using Pelnolia.VPSystem.VPManagement.Logging;
    using Pelnolia.VPSystem.VPObjects;
    using Pelnolia.VPSystem.VPObjects.Bus;
    using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
    using Pelnolia.VPSystem.VPObjects.VPConnections;
    using Pelnolia.VPSystem.VPTypes;
    using Pelnolia.VPSystem.VPTypes.BaseTypes;
    using Pelnolia.VPSystem.VPObjects.VPModuls;
    using EcResources.Logger;
    using EcResources.Language;
    using Pelnolia.Fieldbus.Base.Subnet;
    using System.Windows.Input;
    using System.IO;
    using EcViewModel.TreeVM;
    using EcViewModel;
    using Pelnolia.VPSystem.VPObjects.VPComponents;

    public class VPEcmEthercatConfiguration : VPEthercatConfigurationBase, IVPEcmEthercatConfiguration
    {
        #region private fields 

        /// <summary>
        /// Set by the notification cases that change slaves, slots or modules, and cleared after
        /// the recalculation at the end of the handler. If handling throws before that check, the
        /// flag stays set, and the next notification that reaches the check triggers the
        /// recalculation.
        /// </summary>
        private bool _isAdressRecalNecessaryForStandalone;

        /// <summary>
        /// Used only while no master element is present; otherwise IpAddress reads and writes the
        /// master's address string.
        /// </summary>
        private string _defaultIpAddress = "192.168.0.1";

        /// <summary>
        /// Static, so one cursor state is shared by every instance. The flag changes only inside
        /// the queued dispatcher action, not when the action is queued.
        /// </summary>
        private static bool _isWaitCursorActive;
        #endregion

        #region Member 

        [Persistent(0x02)]
        public override string NameOfBussystem { get; set; }

        [Persistent(0x03)]
        public string PlcType { get; set; }

        private readonly IVPEcmEthercatMasterElement _masterElement;

        /// <summary>
        /// Set when the topology changes and used up when the next scan finishes. A finished scan
        /// clears EthercatSlaves only if a topology change came before it.
        /// </summary>
        private bool _isBusScanPerformed;

        public override IVPEthercatMasterElement EthercatMasterElement => _masterElement;

        /// <summary>
        /// For example, a PlcType of "X" gives "X_EtherCATManager"; with the default empty PlcType
        /// the result is "_EtherCATManager".
        /// </summary>
        public override string MasterEmiName => PlcType + "_EtherCATManager";

        /// <summary>
        /// Gets or sets the ip addess.
        /// </summary>
        /// <value>The ip addess.</value>
        [FieldConfiguration]
        public override string IpAddress
        {
            // Reads through to the master element so the value always matches what the master
            // holds; the local default applies only when there is no master.
            get
            {
                if (_masterElement != null)
                {
                    return _masterElement.IpAddressAsString;
                }
                return _defaultIpAddress;
            }
            set
            {
                if (_masterElement != null)
                {
                    _masterElement.IpAddressAsString = value;
                }
                else
                {
                    _defaultIpAddress = value;
                }
            }
        }

        #endregion

        #region IVPConfiguration Members 

        /// <summary>
        /// Only sets defaults (bus system 100, master instance 0) and stores the master element.
        /// The model instance and address manager do not exist until Init has succeeded.
        /// </summary>
        public VPEcmEthercatConfiguration(IVPEcmEthercatMasterElement masterElement) : base(masterElement)
        {
            NameOfBussystem = "EC-Mastersystem";
            PlcType = string.Empty;
            NumberOfBussystem = 100;
            MasterInstance = 0;
            EthercatSlaves = new Collection<VPEthercatSlaveElement>();
            _masterElement = masterElement;
            Is7004Enabled = true;
            EthercatSlaves = new Collection<VPEthercatSlaveElement>();
        }

        public override bool IsStandAlone => true;

        public EcLanguageItem CurrentLanguage { get; set; }

        /// <summary>
        /// The base Init returns false when the configuration is already initialized or has no
        /// master element. IsInitialize is set only after the model instance and the address
        /// manager both exist, so a failed model creation leaves the object uninitialized.
        /// </summary>
        public override bool Init()
        {
            if (!base.Init())
            {
                return false;
            }

            EthercatModelInstance = VPEthercatModelManager.Instance.CreateNewInstance(this, EthercatMasterElement);
            if (EthercatModelInstance == null)
            {
                return false;
            }

            AdressManager = new VPEcmEthercatAdressManager(this);
            IsInitialize = true;

            return true;
        }

        /// <value>This function is called if an event occurs in emi device model</value>
        public override void EcDeviceGenericNotificationEvent(object sender, GenericNotificationEventArgs args)
        {
            // These checks sit outside the try block, so ignored notifications neither change the
            // cursor nor update ft.
            if (EthercatMasterElement == null) return;
            if (EthercatModelInstance.EcMainDialogViewModel.CurrOpMode != OperationMode.EConfig) return;

            try
            {
                ShowWaitCursor();

                switch (args.Code)
                {
                    // A topology change only marks the next finished scan; the slave elements are
                    // not cleared yet.
                    case NotificationCode.EBusTopologyChanged:
                        {
                            _isBusScanPerformed = true;
                            break;
                        }
                    case NotificationCode.EBusScanFinished:
                        {
                            if (_isBusScanPerformed)
                            {
                                _isBusScanPerformed = false;
                                // After a rescan that followed a topology change, the old slave
                                // elements are dropped and an address recalculation is requested.
                                EthercatSlaves.Clear();
                                _isAdressRecalNecessaryForStandalone = true;
                            }
                            break;
                        }
                    case NotificationCode.EOnUpdateTree:
                        {
                            // Data is cast to a NotificationElem array, and each element in the
                            // batch is checked on its own.
                            if (args.Data != null)
                            {
                                foreach (NotificationElem settingsChangedPair in (NotificationElem[])args.Data)
                                {
                                    switch (settingsChangedPair.Code)
                                    {
                                        // Every slot and module edit in this group does nothing
                                        // but request an address recalculation.
                                        case NotificationCode.EOnAssignSlot: // new module for slot selected
                                        case NotificationCode.SelectedModuleMinCntChanged: // min module cnt for slot validated
                                        case NotificationCode.SelectedModuleMaxCntChanged: // max module cnt for slot validated
                                        case NotificationCode.EOnMdpTabChanged: // settings for module recalculated
                                        case NotificationCode.EOnAssignAndMoveSlot: // module in position changed or added
                                        case NotificationCode.SelectedModulesDeleted: // modules deleted from position
                                        case NotificationCode.EOnClearAndMoveSlot: // modules deselected from position (in one edit line above new position)
                                        case NotificationCode.EOnMoveModule: // module moved on one edit line
                                            {
                                                _isAdressRecalNecessaryForStandalone = true;
                                                break;
                                            }
                                        case NotificationCode.EOnClearSlot: // configuration for module cleared (e.g. because of already existing or min/max cnt not reached)
                                            {
                                                // The payload must hold exactly one Slot and one
                                                // EcSlave; Single throws otherwise, and the outer
                                                // catch ends handling of this notification.
                                                object[] slotData = (object[])settingsChangedPair.Data;
                                                EcSlaveCfgMdp.Slot slot = slotData.OfType<EcSlaveCfgMdp.Slot>().Single();
                                                IEcCustomPropertyList slotProperties = EcCustomPropertyList.CreateMdpSlavesHelper(slotData.OfType<EcCore.EcSlave>().Single().CustomProperties, slot.Nr);
                                                if (slotProperties != null)
                                                {
                                                    // Blanks the three S7 addresses stored for the
                                                    // cleared slot. A recalculation is requested only
                                                    // when the slot's property helper could be created.
                                                    slotProperties["S7StartAdressInput"] = string.Empty;
                                                    slotProperties["S7StartAdressOutput"] = string.Empty;
                                                    slotProperties["S7DiagnosticAdress"] = string.Empty;
                                                    _isAdressRecalNecessaryForStandalone = true;
                                                }
                                                break;
                                            }
                                        case NotificationCode.EOnXmlSlaveChanged: // slave selected
                                            {
                                                _isAdressRecalNecessaryForStandalone = true;

                                                EcCore.EcSlave slave = (EcCore.EcSlave)settingsChangedPair.Data;

                                                // reset custom properties, as not equal to old slave
                                                if (slave != null)
                                                {
                                                    // Both checks only log warnings: one for slaves with
                                                    // safety parameter mapping, one for slaves with more
                                                    // than one FMMU tied to a sync manager. The message
                                                    // texts come from the language manager.
                                                    if (slave.IsSupportedByEniSlave(EcEniSlave.EFeature.EMdpSafetyParaMapping))
                                                    {
                                                        LogManager.GlobalLogger.LogWarn(string.Format(EcLanguageManager.Instance.GetText(29174), slave.Name));
                                                    }
                                                    if (slave.EniSlave.PdosData.Fmmus.Count(f => f.Sm != null) > 1)
                                                    {
                                                        LogManager.GlobalLogger.LogWarn(string.Format(EcLanguageManager.Instance.GetText(29177), slave.Name));
                                                    }
                                                    if (slave.CustomProperties.Keys.Any())
                                                    {
                                                        // Child slaves have their properties cleared too.
                                                        // The flag is passed on through the recursion.
                                                        DeleteSlavesCustomProperties(slave, true);
                                                    }
                                                }
                                                break;
                                            }
                                        case NotificationCode.EOnAddDevice:
                                            {
                                                // The ESI backup path is logged only when the global
                                                // IO manager is a VPEthercatDataManager; no other IO
                                                // manager produces a message.
                                                if (EcAppInstance.GlobalIoManager is VPEthercatDataManager vpEthercatDataManager)
                                                {
                                                    LogManager.GlobalLogger.LogInfo(string.Format(EcLanguageManager.Instance.GetText(29140), vpEthercatDataManager.EsiBackupPath));
                                                }
                                                break;
                                            }
                                        default:
                                            break;
                                    }
                                }
                            }
                            break;
                        }
                    case NotificationCode.EOnAddSlave:
                        {
                            // A newly added slave has only its own custom properties cleared; its
                            // child slaves are left unchanged.
                            if (args.Data is EcCore.EcSlave slave)
                            {
                                // reset custom properties, as not equal to old slave
                                DeleteSlavesCustomProperties(slave, false);

                                _isAdressRecalNecessaryForStandalone = true;
                            }
                            break;
                        }
                }

                // However many elements in the batch set the flag, one notification leads to at
                // most one recalculation.
                if (_isAdressRecalNecessaryForStandalone)
                {
                    CalcAddressesAndUpdateUi();
                    _isAdressRecalNecessaryForStandalone = false;
                }
            }
            catch
            { }
            finally
            {
                // Runs in finally, so ft records the code of every notification that passed the
                // two entry checks, including ones whose handling threw.
                ft = args.Code;
                ShowNormalCursor();
            }
        }

        /// <summary>
        /// Queues the work on the application dispatcher, so addresses may still be unchanged when
        /// the notification handler returns. Views are told SlaveAddressChanged only when a view
        /// mediator is present.
        /// </summary>
        private void CalcAddressesAndUpdateUi()
        {
            VPApplicationDispatcherContainer.BackgroundAction(() =>
                {
                    AdressManager.CalcAddress();
                    EthercatModelInstance.ViewMediator?.Invoke(EVPEventType.SlaveAddressChanged, null);
                });
        }

        /// <summary>
        /// Queues the cursor change only when the flag shows no override is active. The flag is set
        /// inside the queued action.
        /// </summary>
        public static void ShowWaitCursor()
        {
            if (!_isWaitCursorActive)
            {
                VPApplicationDispatcherContainer.BackgroundAction(() =>
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    _isWaitCursorActive = true;
                });
            }
        }

        /// <summary>
        /// Removes the cursor override only when the flag shows it is active, and clears the flag
        /// in the same queued action.
        /// </summary>
        public static void ShowNormalCursor()
        {
            if (_isWaitCursorActive)
            {
                VPApplicationDispatcherContainer.BackgroundAction(() =>
                {
                    Mouse.OverrideCursor = null;
                    _isWaitCursorActive = false;
                });
            }
        }

        #endregion

        /// <summary>
        /// Returns false when the ECC bytes are null (the save failed) or empty. With a null
        /// fileName nothing is written, but the result is still true. Exceptions from
        /// File.WriteAllBytes reach the caller.
        /// </summary>
        public bool SaveConfiguratorProjectAs(string fileName)
        {
            byte[] buffer = GenerateEccFile();
            if (buffer != null && buffer.Length > 0)
            {
                if (fileName != null)
                {
                    File.WriteAllBytes(fileName, buffer);
                }
                return true;
            }
            return false;
        }
    }

}
