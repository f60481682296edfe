/*
 * Switches a CPU's Profinet interface between plain controller mode and I-Device mode, and reports
 * which switches are allowed. The element factory builds the element through the nested creator
 * from item data with three matching attributes. The constructor then reads the owner slot, the
 * sub-slot and the I-Device support flag. Init, which runs lazily from Switch or CanSwitchModeTo
 * while no owner component is cached, finds the owner component and sets the mode to I-Device if
 * that component already holds an I-Device slave. Switch then either adds the slave and
 * controller-slave elements and registers the CPU with the Profinet configuration, or strips those
 * elements, their sub-items, their addresses and every I-Device component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.Fieldbus.VPProfinet.Languages;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPElements.HwConfig;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.FieldbusSubnet;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Fieldbus.VPProfinet.Model.IDevice
{
    /// <summary>
    /// Keeps the CPU device, its owning component and the supported modes, so that each switch
    /// works against the same CPU.
    /// </summary>
    internal class VPSwitchProfinetIdeviceOperationModeElement : VPElement, IVPSwitchProfinetIdeviceOperationModeElement
    {
        /// <summary>
        /// Taken from three levels up the owner chain in the constructor; all address and component
        /// changes go through it.
        /// </summary>
        private readonly IVPCpuDevice _ownerCpuDevice;
        private readonly List<EVPCpMode> _supportedCpModes;
        /// <summary>
        /// Null until Init finds a component at OwnerItemSlot; while it stays null, Switch and
        /// CanSwitchModeTo call Init again.
        /// </summary>
        private IVPComponent _ownerComponent;

        /// <summary>
        /// Has to run before the element factory can build this element type from item data.
        /// </summary>
        public static void RegisterCreator()
        {
            VPElementFactory.Instance.RegisterCreator(new VPSwitchProfinetCpModeCreator());
        }


        private class VPSwitchProfinetCpModeCreator : VPElementFactoryCreator
        {
            public override VPElement Create(IVPItemOwner owner, VPSystem.VPObjects.VPData.IVPItemDataObject data,
                IVPProject ownerProject)
            {
                // Builds the element only when group, base type and type all match; any other data
                // gets null.
                if (((VPItemAttribute)data.ItemGroup).Value == "hardwareConfigurationElement" &&
                    ((VPItemAttribute)data.ItemBaseType).Value == "updateComponentElements" &&
                    ((VPItemAttribute)data.ItemType).Value == "switchProfinetCpMode")
                {
                    return new VPSwitchProfinetIdeviceOperationModeElement(owner, data, ownerProject);
                }

                return null;
            }
        }

        private VPSwitchProfinetIdeviceOperationModeElement(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
            FieldbusType = EVPFieldbusType.ftPNETIO;
            // The cast throws InvalidCastException if the owner three levels up is not a CPU
            // device.
            _ownerCpuDevice = (IVPCpuDevice)ItemOwner.ItemOwner.ItemOwner;
            _supportedCpModes = new List<EVPCpMode>();
            
            // Runs after the mode list exists, because Load adds the supported modes to it.
            Load();
        }

        #region Properties

        public VPProfinetLanguageManager LanguageManager
        {
            get
            {
                return VPProfinetLanguageManager.Instance;
            }
        }

        /// <summary>
        /// Switches the master mode from controller to I-Device and vice versa.
        /// </summary>
        /// <param name="selectedMode"></param>
        /// <returns></returns>
        public bool Switch(EVPCpMode selectedMode)
        {
            // Init also picks up the mode stored in the project, so ActualMode is correct before
            // the switch.
            if (_ownerComponent == null)
            {
                Init();
            }

            // The Profinet master comes from the fieldbus master whose slot equals OwnerItemSlot;
            // a missing master or missing Profinet element both end in the same logged failure.
            var ownerComponent = _ownerCpuDevice.FieldbusMasters.FirstOrDefault(p => p.SlotNumber == OwnerItemSlot);
            var pnMaster = ownerComponent?.MasterElements.OfType<IVPProfinetMasterElement>().FirstOrDefault();

            if (pnMaster == null)
            {
                VPLoggingFunctions.Write(this,
                    LanguageManager.GetText(62000306,
                        "Could not create PN I-Device: Cpu master element not found."), VPLogCategory.Error);
                return false;
            }

            // Only ControllerIDeviceMode activates; any other value takes the deactivation branch.
            // Activation needs at least one free slave place on the master and a CPU that is not
            // yet an I-Device.
            if (selectedMode == EVPCpMode.ControllerIDeviceMode)
            {
                // Set as IDevice

                if (pnMaster.NumberOfAppendableSlaves <= 0)
                {
                    VPLoggingFunctions.Write(this,
                        string.Format(
                            LanguageManager.GetText(
                                62000312,
                                "Could not create PN I-Device: Maximum number of appendable slaves already used. One PN-Slave has to be deleted in order to activate I-Device modus."),
                            _ownerCpuDevice.TreeCaption), VPLogCategory.Error);
                    return false;
                }

                if (_ownerCpuDevice.IsIdevice)
                {
                    VPLoggingFunctions.Write(this,
                        string.Format(
                            LanguageManager.GetText(62000303,
                                "Could not create PN I-Device: Inconsistent project status, device '{0}' is already set as I-Device."),
                            _ownerCpuDevice.TreeCaption), VPLogCategory.Error);
                    return false;
                }

                // Both elements are created from templates in the system database; only the
                // I-Device template is checked for null.
                var iDeviceElement =
                    VPProfinetHelper.GetElementItemDataObjectFromTemplate<IVPDataElement>(new VPDataAccessorReadArguments()
                    {
                        Basetype = "cpElement",
                        Type = "profinetSlaveElement",
                        Group = "PROFINET"
                    }, VPAccessorDataContext.EVPDataSourceBaseContext.SystemDataBase);

                var controllerSlaveElement =
                    VPProfinetHelper.GetElementItemDataObjectFromTemplate<IVPDataElement>(new VPDataAccessorReadArguments()
                    {
                        Basetype = "cpElement",
                        Type = "ProfinetControllerSlaveElement",
                        Group = "PROFINET"
                    }, VPAccessorDataContext.EVPDataSourceBaseContext.SystemDataBase);

                if (iDeviceElement == null)
                {
                    VPLoggingFunctions.Write(this,
                        LanguageManager.GetText(62000305,
                            "Could not create PN I-Device: Item data object for PN I-Devices not found."), VPLogCategory.Error);
                    return false;
                }

                // Sets the flag on the template before creation, so the created element carries
                // it.
                iDeviceElement.Definitions.SetValue("isIDeviceFlag", "value", true);


                // Both elements go into the fieldbus master component and into the CPU address
                // images through AddElementToComponent.
                var addedIDeviceElement = AddElementToComponent((IVPItemOwner)ownerComponent, iDeviceElement);
                var addedControllerSlaveElement = AddElementToComponent((IVPItemOwner)ownerComponent, controllerSlaveElement);


                VPProfinetConfiguration profinetCfg = (VPProfinetConfiguration)pnMaster.FieldbusConfiguration;
                IVPProfinetControllerSlaveElement ideviceElement = (IVPProfinetControllerSlaveElement)addedControllerSlaveElement;

                // The controller slave is prepared for I-Device mode before the CPU is registered
                // as an I-Device in the master's configuration.
                ideviceElement.SetupElementForIDeviceMode();
                profinetCfg.AddIDevice(_ownerCpuDevice);

                // ActualMode is set in either case; the return value tells whether both elements
                // were created.
                ActualMode = EVPCpMode.ControllerIDeviceMode;
                return addedIDeviceElement != null && addedControllerSlaveElement != null;
            }
            else
            {
                // Set as normal controller

                if (!_ownerCpuDevice.IsIdevice)
                {
                    // Deactivation requires a CPU that is marked as an I-Device; otherwise nothing
                    // is changed.
                    VPLoggingFunctions.Write(this,
                        string.Format(
                            LanguageManager.GetText(
                                62000309,
                                "Could not deactivate PN I-Device: Inconsistent project status, device '{0}' is not set as I-Device."),
                            _ownerCpuDevice.TreeCaption), VPLogCategory.Error);
                    return false;
                }

                // Takes the first component that holds an intelligent slave and, from it, the
                // first I-Device slave; First throws InvalidOperationException if none exists.
                var iDeviceElement = _ownerCpuDevice.Components
                    .First(c => c.SubItems.OfType<IVPIntelligentSlaveElement>().Any()).SubItems
                    .OfType<IVPProfinetIdeviceSlaveElement>().First();

                var controllerConfigElement = _ownerCpuDevice.Components
                    .First(c => c.SubItems.OfType<IVPProfinetControllerSlaveElement>().Any()).SubItems
                    .OfType<IVPProfinetControllerSlaveElement>().First();

                // ToList takes a snapshot, so removing sub-items does not disturb the loop; each
                // sub-item loses its input and output addresses and is marked Deleted.
                foreach (var subItem in iDeviceElement.SubItems.ToList())
                {
                    _ownerCpuDevice.AddressManager.RemoveAddressesByType(subItem as IVPElement, EVPAccessType.Input);
                    _ownerCpuDevice.AddressManager.RemoveAddressesByType(subItem as IVPElement, EVPAccessType.Output);
                    subItem.ItemData.Status = EVPItemStatus.Deleted;
                    iDeviceElement.SubItems.Remove(subItem);
                }

                // Takes the CPU off the slave list of the I-Device's fieldbus configuration once
                // its sub-items are gone.
                iDeviceElement.FieldbusConfiguration.RemoveSlave(_ownerCpuDevice, true);

                foreach (var subItem in controllerConfigElement.SubItems.ToList())
                {
                    _ownerCpuDevice.AddressManager.RemoveAddressesByType(subItem as IVPElement, EVPAccessType.Input);
                    _ownerCpuDevice.AddressManager.RemoveAddressesByType(subItem as IVPElement, EVPAccessType.Output);
                    subItem.ItemData.Status = EVPItemStatus.Deleted;
                    controllerConfigElement.SubItems.Remove(subItem);
                }


                // The non-short-circuit & makes the second removal run even when the first returns
                // false.
                var managementResult = RemoveElementFromComponent(ownerComponent, iDeviceElement);
                managementResult = managementResult
                                   & RemoveElementFromComponent(ownerComponent, controllerConfigElement);

                // Stays true when no I-Device component exists; otherwise it holds the result of
                // the last RemoveComponent call only.
                var functionResult = true;

                foreach (var component in _ownerCpuDevice.Components.OfType<VPProfinetIdeviceComponent>().ToList())
                {
                    functionResult = _ownerCpuDevice.RemoveComponent(component, true);

                    // Each removed component's sub-items are released from the address manager and
                    // marked Deleted after the component is removed from the CPU.
                    foreach (var subItem in component.SubItems.ToList())
                    {
                        _ownerCpuDevice.AddressManager.RemoveAddressesByType(subItem as IVPElement, EVPAccessType.Input);
                        _ownerCpuDevice.AddressManager.RemoveAddressesByType(subItem as IVPElement, EVPAccessType.Output);
                        subItem.ItemData.Status = EVPItemStatus.Deleted;
                        component.SubItems.Remove(subItem);
                    }
                }

                // Logs the failure, but the mode still changes to NormalMode below.
                if (!(functionResult && managementResult))
                {
                    VPLoggingFunctions.Write(this,
                        LanguageManager.GetText(62000311,
                            "Could not deactivate PN I-Device: Deleting I-Device representation failed."), VPLogCategory.Error);
                }

                ActualMode = EVPCpMode.NormalMode;
                return functionResult && managementResult;
            }
        }

        /// <summary>
        /// Does nothing and always reports success.
        /// </summary>
        public bool Exchange()
        {
            return true;
        }

        #endregion

        #region Interface IVPSwitchCpModeElement
        /// <summary>
        /// Slot of the owning CPU component.
        /// </summary>
        public int OwnerItemSlot { get; private set; }

        /// <summary>
        /// Empty unless the support flag was set at load time, and then CanSwitchModeTo rejects
        /// every mode.
        /// </summary>
        public IEnumerable<EVPCpMode> SupportedCpModes
        {
            get
            {
                return _supportedCpModes;
            }
        }

        /// <summary>
        /// Current operation mode, Controller mode, I-Device...
        /// </summary>
        public EVPCpMode ActualMode { get; private set; }

        public EVPFieldbusType FieldbusType { get; }
        /// <summary>
        /// Filled by Load from the childModulNo configuration value; stays 0 when that value is
        /// empty.
        /// </summary>
        public int SubSlotNumber { get; private set; }

        /// <summary>
        /// checks wether switching to the selected mode would work.
        /// </summary>
        /// <param name="selectedMode"></param>
        /// <returns></returns>
        public bool CanSwitchModeTo(EVPCpMode selectedMode)
        {
            if (_ownerComponent == null)
            {
                Init();
            }

            // Example: supported modes {ControllerIDeviceMode, ControllerMode} with ActualMode
            // ControllerIDeviceMode give true for ControllerMode and false for
            // ControllerIDeviceMode.
            return SupportedCpModes.Contains(selectedMode) && selectedMode != ActualMode;
        }
        #endregion


        /// <summary>
        /// Reads the values from the item data; int.Parse throws FormatException on a non-numeric
        /// value, and an empty value leaves the default.
        /// </summary>
        private void Load()
        {
            string value = ItemData.Definitions.GetValue("OwnerItemSlot", "value");

            if (!string.IsNullOrEmpty(value))
                OwnerItemSlot = int.Parse(value);

            string value1 = ItemData.Configurations.GetValue("childModulNo", "value");

            if (!string.IsNullOrEmpty(value1))
                SubSlotNumber = int.Parse(value1);

            string value2 = ItemData.Definitions.GetValue(VPDefinitionAttributIdentifier.SUPPORT_PN_IDEVICE_MODE,
                "value");

            // Any non-zero value, for example "1", adds both modes; "0" or an empty value adds
            // none.
            if (!string.IsNullOrEmpty(value2) && int.Parse(value2) != 0)
            {
                _supportedCpModes.Add(EVPCpMode.ControllerIDeviceMode);
                _supportedCpModes.Add(EVPCpMode.ControllerMode);
            }
        }

        /// <summary>
        /// Finds the owner component among all CPU components by slot. ActualMode is only ever
        /// raised to I-Device mode here and never reset.
        /// </summary>
        public override void Init()
        {
            _ownerComponent = _ownerCpuDevice.Components.FirstOrDefault(c => c.SlotNumber == OwnerItemSlot);

            if (_ownerComponent != null &&
                _ownerComponent.SubItems.OfType<IVPProfinetIdeviceSlaveElement>().Any())
            {
                ActualMode = EVPCpMode.ControllerIDeviceMode;
            }
        }

        /// <summary>
        /// Adds the given element to the selected component.
        /// </summary>
        /// <param name="ownerComponent"></param>
        /// <param name="element"></param>
        /// <returns></returns>
        public IVPElement AddElementToComponent(IVPItemOwner ownerComponent, IVPItemDataObject element)
        {
            // The new item belongs to the project of this element's owner; the casts below need
            // ownerComponent to be a bus component.
            var newElement = (IVPElement)VPItemFactory.Instance.CreateItem(ownerComponent, element, ItemOwner.OwnerProject);
            var newOwnerComponent = (IVPBusComponent)ownerComponent;

            newElement.Init();
            newElement.SetObjectAsNew();
            // Added to the component before AppendToImages, so the address images are built with
            // the element already in place.
            newOwnerComponent.SubItems.Add((VPItem)newElement);

            _ownerCpuDevice.AddressManager.AppendToImages(newOwnerComponent, newElement);

            return newElement;
        }

        /// <summary>
        /// Removes the given element from the selected component.
        /// </summary>
        /// <param name="ownerComponent"></param>
        /// <param name="element"></param>
        /// <returns>True if the element was removed else false.</returns>
        public bool RemoveElementFromComponent(IVPBusComponent ownerComponent, IVPElement element)
        {
            // Returns false for a null element or one the component does not hold, with nothing
            // changed.
            if (element != null && ownerComponent.SubItems.Contains((VPItem)element))
            {
                // CP elements release their addresses while they are still attached to the
                // component.
                if (element is VPElementCp)
                {
                    _ownerCpuDevice.AddressManager.RemoveAddressesByType((VPElementCp)element, true);
                }

                // Removes the element, marks it Deleted and then tells its UI owner.
                ownerComponent.SubItems.Remove((VPItem)element);
                element.ItemData.Status = EVPItemStatus.Deleted;
                ((IVPItemUIOwner)element).SetObjectAsDeleted();
                return true;
            }

            return false;
        }
    }
}
