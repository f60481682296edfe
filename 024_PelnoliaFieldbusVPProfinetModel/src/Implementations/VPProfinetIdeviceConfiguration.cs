/*
 * Manages the transfer regions of a PROFINET I-device. Each region is a component on the CPU
 * device that owns the I-device element, and has four parts: an address range in that CPU's
 * address manager, a module entry in the I-device's module list, a GSDML submodule cloned for its
 * length and direction, and a mirror region on the controller-side slave element. Adding builds
 * the component from data templates and removes the component and module entry again if a step
 * fails. Editing either swaps a region's direction or resizes and re-addresses it on both sides.
 * Removing deletes the component and closes the gap in slot numbers. The CPU device and its
 * address manager are reached through the owner of PnIdeviceDevice's owner, so that element must
 * be placed under a CPU device before any method here runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.Fieldbus.VPProfinet.Languages;
using Pelnolia.Fieldbus.VPProfinet.Model.IDevice;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPObjects.VPElements;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations
{
    /// <summary>
    /// View model for the transfer regions of one I-device slave element; the element is handed in
    /// by the internal constructor and used as the entry point for every lookup.
    /// </summary>
    public class VPProfinetIdeviceConfiguration : VPViewModelBase
    {
        /// <summary>
        /// Backing field for Transferregions, created on first read.
        /// </summary>
        private List<IVPPnIdeviceTransferregion> _transferregions;
        public IVPProfinetIdeviceSlaveElement PnIdeviceDevice { get; set; }
        public uint SlotNo { get; set; }
        /// <summary>
        /// Read through the element's IVPPnDevice view, so PnIdeviceDevice must implement that
        /// interface.
        /// </summary>
        public uint DiagnosticAdress { get { return ((IVPPnDevice) PnIdeviceDevice).DiagnosticAddress; } }
        /// <summary>
        /// Lazily creates the list on first access, so callers always receive the same list
        /// instance.
        /// </summary>
        public List<IVPPnIdeviceTransferregion> Transferregions { get { return _transferregions ?? (_transferregions = new List<IVPPnIdeviceTransferregion>()); } }
        public int CountTransferregions { get { return Transferregions?.Count ?? 0; } }

        /// <summary>
        /// Resolved again on every access by walking two owner levels up from the I-device element
        /// to the CPU device, then taking that CPU's address manager.
        /// </summary>
        private IVPAddressManager IDeviceAdressManager { get { return ((IVPCpuDevice) ((IVPItem) PnIdeviceDevice).ItemOwner.ItemOwner).AddressManager; } }

        internal VPProfinetIdeviceConfiguration(VPProfinetIdeviceSlaveElement pnSlaveElement)
        {
            PnIdeviceDevice = pnSlaveElement;
        }

        /// <summary>
        /// Returns true only on success and signals every failure by throwing. slotNo is the slot
        /// for the new component on the CPU device and is also passed to the controller side.
        /// transferRegionsData.SlotNumber is the region's own slot number, stored on the module and
        /// the component.
        /// </summary>
        public bool AddTransferregionAndInsertInModel(VPTransferRegionsData transferRegionsData, uint slotNo)
        {
            // Declared outside the try block so both catch blocks can remove whatever component
            // was created before the failure.
            VPProfinetIdeviceComponent ideviceTransferRegionComponent = null;
            try
            {
                // A device output region occupies the process output image of the I-device CPU;
                // otherwise it occupies the process input image.
                EVPAccessType inputOutputType = transferRegionsData.IsDeviceOutput ? EVPAccessType.PROCESS_OUTPUT : EVPAccessType.PROCESS_INPUT;
                // The requested range is checked before any model object is created, so a rejected
                // address leaves the model unchanged apart from the cleanup in the catch block.
                var valid = IDeviceAdressManager.ValidateAddressRange(transferRegionsData.DeviceStartAdress, transferRegionsData.Length, inputOutputType);
                if (!valid.IsValid)
                {
                    // Only used to tell the user a free start address of the same length; that
                    // address is not applied.
                    var newStartAddress = IDeviceAdressManager.GetNextFreeStartAddress(inputOutputType,
                                                                                       transferRegionsData.Length);
                    throw new VPSystemException(this, "AddTransferregionAndInsertInModel",
                                                string.Format(
                                                              VPProfinetLanguageManager.Instance.GetText(
                                                                                                         VPProfinetLanguageKeys.
                                                                                                             FREE_ADDRESS_ERROR_IDEVICE),
                                                              newStartAddress));
                }

                // The IO element that becomes the single sub-object of the transfer region
                // component.
                var ideviceTransferRegionElement =
                    VPProfinetHelper
                        .GetElementItemDataObjectFromTemplate<IVPDataElement>(new VPDataAccessorReadArguments { Class = "element", Basetype = "elementIDevice", Group = "IO" },
                                                                              Pelnolia.VPSystem.VPManagement.VPAccessorDataContext.EVPDataSourceBaseContext.IoElements);
                // The element's slotNo configuration is written as the constant 1, matching the
                // ChildSlot value set on the IO subitem further down.
                ideviceTransferRegionElement.Configurations.SetValue("slotNo", "value", 1);
                ideviceTransferRegionElement.Configurations.SetValue("Comment", "value", transferRegionsData.Comment);
                // Every new region gets the same localized display name.
                ideviceTransferRegionElement.Name = VPProfinetLanguageManager.Instance.GetText(VPProfinetLanguageKeys.TRANSFER_REGION);

                // Component template taken from the PROFINET component templates; it is filled in
                // before being added to the device.
                var ideviceTransferRegionComponentTemplate = VPProfinetHelper
                    .GetElementItemDataObjectFromTemplate<IVPDataComponent>(
                                                                            new VPDataAccessorReadArguments
                                                                            {
                                                                                Basetype = "profinetComponent",
                                                                                Type = "profinetIDeviceComponent",
                                                                                Group = "PROFINET"
                                                                            },
                                                                            Pelnolia.VPSystem.VPManagement.VPAccessorDataContext.EVPDataSourceBaseContext.ProfinetComponents);
                // Attaching the element here makes it a sub-item of the created component, which
                // the later lookup of the IO sub-item depends on.
                ideviceTransferRegionComponentTemplate.SubObjects.Add(ideviceTransferRegionElement);
                // Marks the component definition as an I-device transfer region component.
                ideviceTransferRegionComponentTemplate.Definitions.SetValue("IDEVICE_COMPONENT_TYPE", "value", "ProfinetIDeviceTransferRegionComponent");
                // Only the sizes for the region's direction are written; for example, an output
                // region of length 4 gets byteSizeOutput 4 and bitSizeOutput 32, and its input
                // sizes keep their template values.
                if (transferRegionsData.IsDeviceOutput)
                {
                    ideviceTransferRegionComponentTemplate.Definitions.SetValue("byteSizeOutput", "value", transferRegionsData.Length);
                    ideviceTransferRegionComponentTemplate.Definitions.SetValue("bitSizeOutput", "value", transferRegionsData.Length*8);
                }
                else
                {
                    ideviceTransferRegionComponentTemplate.Definitions.SetValue("byteSizeInput", "value", transferRegionsData.Length);
                    ideviceTransferRegionComponentTemplate.Definitions.SetValue("bitSizeInput", "value", transferRegionsData.Length*8);
                }

                // The template is turned into a live component at slotNo on the CPU device; the
                // cast requires the created component to be a VPProfinetIdeviceComponent.
                ideviceTransferRegionComponent = (VPProfinetIdeviceComponent) ((IVPDevice) ((IVPItem) PnIdeviceDevice).ItemOwner.ItemOwner).AddComponent(ideviceTransferRegionComponentTemplate, (int) slotNo, 0, true);

                // Applied only after the component exists, because the address manager binds the
                // validated start address to that component.
                IDeviceAdressManager.ApplyAddress(transferRegionsData.DeviceStartAdress, transferRegionsData.IsDeviceOutput ? EVPAccessType.PROCESS_OUTPUT : EVPAccessType.PROCESS_INPUT,
                                                  ideviceTransferRegionComponent);

                // Single throws unless exactly one IO sub-item exists; that exception reaches the
                // generic catch, which removes the component again. After this lookup, the region
                // is registered as a module of the I-device under transferRegionsData.SlotNumber.
                var ideviceTransferRegionIo =
                    ((VPItem) ideviceTransferRegionComponent).SubItems.OfType<VPProfinetIdeviceElementIo>().Single();

                ((IVPPnDevice) PnIdeviceDevice).Modules.Add(new VPProfinetIdeviceModule(ideviceTransferRegionComponent, ideviceTransferRegionComponent.ModuleItem, transferRegionsData.SlotNumber));
                // The GSDML submodule is cloned from the I-device's GSDML file, and its name is
                // built from the component's slot number; for example, slot 3 gives
                // "TID_Name_IDevice_SubMod_3". The length is narrowed to ushort.
                ideviceTransferRegionIo.GsdmlSubModule = VPProfinetIdeviceElementIo.CloneAndEditSubModuleItem(((IVPPnDevice) PnIdeviceDevice).GsdmlFile,
                                                                                                               string.Format("TID_Name_IDevice_SubMod_{0}",
                                                                                                                             ideviceTransferRegionComponent.SlotNumber),
                                                                                                               (ushort) transferRegionsData.Length,
                                                                                                               transferRegionsData.IsDeviceOutput);
                ideviceTransferRegionIo.ChildSlot = 1;

                // Creates the mirror region on the controller side. The returned controller slot
                // is stored on the component so that editing and removing can find the controller
                // component again.
                var controllerTransferregionSlot = PnIdeviceDevice.ControllerPlcSlaveElement.AddTransferRegion(transferRegionsData, (int) slotNo);

                ideviceTransferRegionComponent.SlotNumberController = controllerTransferregionSlot;
                // Kept on the component so removal can renumber it together with SlotNumber.
                ideviceTransferRegionComponent.TransferRegionSlotNumber = transferRegionsData.SlotNumber;
                return true;
            }
            catch (VPSystemException)
            {
                ((IVPDevice) ((IVPItem)PnIdeviceDevice).ItemOwner.ItemOwner).RemoveComponent(ideviceTransferRegionComponent, true, false);
                ((IVPPnDevice)PnIdeviceDevice).Modules.Remove(((IVPPnDevice)PnIdeviceDevice).Modules.FirstOrDefault(m => m.Component == ideviceTransferRegionComponent));
                // Removes the component and its module entry, then rethrows the original exception
                // unchanged.
                throw;
            }
            catch (Exception ex)
            {
                ((IVPDevice) ((IVPItem)PnIdeviceDevice).ItemOwner.ItemOwner).RemoveComponent(ideviceTransferRegionComponent, true, false);
                ((IVPPnDevice)PnIdeviceDevice).Modules.Remove(((IVPPnDevice)PnIdeviceDevice).Modules.FirstOrDefault(m => m.Component == ideviceTransferRegionComponent));
                // Any other exception gets the same cleanup and is then wrapped in a
                // VPSystemException.
                throw new VPSystemException(this, "AddTransferRegionAndInsertInModel", ex);
            }
        }

        /// <summary>
        /// Applies edited region data to an existing region on the I-device side and, when a
        /// controller CPU can be reached, to its mirror on the controller side.
        /// </summary>
        public void EditTransferRegion(IVPPnIdeviceTransferregion transferRegion, VPTransferRegionsData regionData)
        {
            try
            {
                // The CPU device that owns the I-device, taken from its address manager.
                var masterModul = IDeviceAdressManager.CpuDevice;
                // Stays null when the controller slave element, its fieldbus configuration or its
                // master element is missing; in that case every controller-side step below is
                // skipped.
                var controllerModul = (IVPCpuDevice) ((IElemFieldbusSlave) PnIdeviceDevice.ControllerPlcSlaveElement)?.FieldbusConfiguration?.MasterElement?.ItemOwner.ItemOwner;
                // Find slave transferregions component
                var ideviceTransferRegionComponent =
                    masterModul.Components.OfType<VPProfinetIdeviceComponent>()
                        .Single(c => c.SlotNumber == transferRegion.SlotNumber && c.IsIDeviceComponent);

                // Find controller transferregions component
                var controllerTransferRegioComponent = controllerModul != null
                                          ? controllerModul.Components.OfType<VPProfinetIdeviceComponent>().Single(
                                                                                            c =>
                                                                                            c.SlotNumber == transferRegion.SlotNumberController &&
                                                                                            c.IsControllerDeviceComponent)
                                          : null;

                // The direction counts as changed when the new data asks for output while the
                // component still has input bytes, or the other way round. For example,
                // ByteSizeInput 8 with IsDeviceOutput true gives true.
                var isDirectionChanged = (regionData.IsDeviceOutput && ideviceTransferRegionComponent.ByteSizeInput != 0) ||
                                         (!regionData.IsDeviceOutput && ideviceTransferRegionComponent.ByteSizeOutput != 0);
                var deviceAccessType = regionData.IsDeviceOutput ? EVPAccessType.PROCESS_OUTPUT : EVPAccessType.PROCESS_INPUT;
                // The controller always uses the opposite image: device output is controller
                // input.
                var controllerAccessType = deviceAccessType == EVPAccessType.PROCESS_OUTPUT ? EVPAccessType.PROCESS_INPUT : EVPAccessType.PROCESS_OUTPUT;

                // should the direction of the transferregions be changed
                if (isDirectionChanged)
                {
                    // remove old addresses of device transferregions
                    IDeviceAdressManager.RemoveAddresses(ideviceTransferRegionComponent);
                    // reset all components size settings
                    ResetComponent(ideviceTransferRegionComponent);
                    // The old addresses are released while the component still has its old sizes
                    // and start addresses. Only after that are both directions zeroed and the new
                    // direction filled in.
                    UpdateComponent(ideviceTransferRegionComponent, deviceAccessType, regionData.Length, regionData.DeviceStartAdress);

                    // Registers the component again with the start address just set by
                    // UpdateComponent, instead of calling ApplyAddress as the add path does.
                    IDeviceAdressManager.AppendNewItem(ideviceTransferRegionComponent);
                    // The GSDML submodule must be rebuilt because its direction is part of the
                    // clone.
                    UpdateTranferRegionAfterDirctionSwitch(ideviceTransferRegionComponent, regionData, deviceAccessType);

                    // update controller transferregion
                    if (controllerTransferRegioComponent != null)
                    {
                        // The same release, reset, refill and re-register sequence runs on the
                        // controller CPU's own address manager.
                        controllerModul.AddressManager.RemoveAddresses(controllerTransferRegioComponent);
                        ResetComponent(controllerTransferRegioComponent);
                        UpdateComponent(controllerTransferRegioComponent, controllerAccessType, regionData.Length, regionData.ControllerStartAdress);
                        controllerModul.AddressManager.AppendNewItem(controllerTransferRegioComponent);
                        UpdateTranferRegionAfterDirctionSwitch(controllerTransferRegioComponent, regionData, controllerAccessType);
                    }
                }
                else
                {
                    // update size and start address of component in device and controller

                    var deviceTransferRegionSizeInByte = (int) regionData.Length*8;
                    // Despite its name, this flag is set only when the length differs. A length
                    // change forces both sides to re-address even when the start addresses are
                    // unchanged.
                    var deviceStartAddressChanged = false;
                    bool deviceStartAddressChangehasToBeReset;
                    bool controllerStartAddressChangehasToBeReset;

                    // Device input region: the device's input sizes and the controller's output
                    // sizes are compared and updated.
                    if (deviceAccessType == EVPAccessType.PROCESS_INPUT)
                    {
                        // For example, ByteSizeInput 4 with a new Length of 8 sets the device
                        // input sizes and the controller output sizes to 8 bytes and 64 bits.
                        if (ideviceTransferRegionComponent.ByteSizeInput != regionData.Length)
                        {
                            deviceStartAddressChanged = true;
                            ideviceTransferRegionComponent.ByteSizeInput = (int)regionData.Length;
                            ideviceTransferRegionComponent.BitSizeInput = deviceTransferRegionSizeInByte;

                            if (controllerTransferRegioComponent != null)
                            {
                                controllerTransferRegioComponent.ByteSizeOutput = (int)regionData.Length;
                                controllerTransferRegioComponent.BitSizeOutput = deviceTransferRegionSizeInByte;
                            }
                        }

                        // The device side is re-addressed if the length changed or the requested
                        // start differs from the current input start.
                        deviceStartAddressChangehasToBeReset = deviceStartAddressChanged ||
                                                               (ideviceTransferRegionComponent.InputStartAddress != regionData.DeviceStartAdress);
                        // The controller side is re-addressed only when a controller component
                        // exists and either the length changed or its output start differs.
                        controllerStartAddressChangehasToBeReset = controllerTransferRegioComponent != null &&
                                                                   (deviceStartAddressChanged ||
                                                                    (controllerTransferRegioComponent.OutputStartAddress !=
                                                                     regionData.ControllerStartAdress));
                    }
                    else
                    {
                        // Device output region: this mirrors the input branch, with the device's
                        // output sizes paired with the controller's input sizes.
                        if (ideviceTransferRegionComponent.ByteSizeOutput != regionData.Length)
                        {
                            deviceStartAddressChanged = true;
                            ideviceTransferRegionComponent.ByteSizeOutput = (int)regionData.Length;
                            ideviceTransferRegionComponent.BitSizeOutput = deviceTransferRegionSizeInByte;
                            if (controllerTransferRegioComponent != null)
                            {
                                controllerTransferRegioComponent.ByteSizeInput = (int)regionData.Length;
                                controllerTransferRegioComponent.BitSizeInput = deviceTransferRegionSizeInByte;
                            }
                        }

                        // Same rule as the input branch, compared against the output start
                        // address.
                        deviceStartAddressChangehasToBeReset = deviceStartAddressChanged ||
                                                               (ideviceTransferRegionComponent.OutputStartAddress != regionData.DeviceStartAdress);
                        controllerStartAddressChangehasToBeReset = controllerTransferRegioComponent != null &&
                                                                   (deviceStartAddressChanged ||
                                                                    (controllerTransferRegioComponent.InputStartAddress !=
                                                                     regionData.ControllerStartAdress));
                    }
                    // RemoveAddresses runs only when the length changed; a change of start address
                    // alone goes straight to ApplyAddress.
                    if (deviceStartAddressChangehasToBeReset)
                    {
                        if (deviceStartAddressChanged)
                            // remove old addresses of device transferregions
                            IDeviceAdressManager.RemoveAddresses(ideviceTransferRegionComponent);
                        IDeviceAdressManager.ApplyAddress(regionData.DeviceStartAdress,
                                                          deviceAccessType,
                                                          ideviceTransferRegionComponent);
                    }

                    // update controller transferregion
                    if (controllerStartAddressChangehasToBeReset)
                    {
                        // controllerModul is not null here, because this flag can only be true
                        // when a controller component was found on it.
                        if (deviceStartAddressChanged)
                            // remove old addresses of controller transferregions
                            controllerModul.AddressManager.RemoveAddresses(controllerTransferRegioComponent);
                        controllerModul.AddressManager.ApplyAddress(regionData.ControllerStartAdress,
                                                                controllerAccessType, controllerTransferRegioComponent);
                    }
                }
            }
            catch (VPSystemException)
            {
                // VPSystemException passes through unchanged; any other exception is wrapped with
                // the localized reload-module error text.
                throw;
            }
            catch (Exception ex)
            {
                throw new VPSystemException(this, "AddTransferRegionAndInsertInModel",
                                            VPProfinetLanguageManager.Instance.GetText(
                                                                                       VPProfinetLanguageKeys.
                                                                                           RELOAD_MODULE_ERROR), ex);
            }
        }

        /// <summary>
        /// Rebuilds the GSDML submodule of the component's main submodule after a direction switch;
        /// the main submodule must be a VPProfinetIdeviceElementIo.
        /// </summary>
        private void UpdateTranferRegionAfterDirctionSwitch(IVPProfinetIdeviceComponent transferRegion, VPTransferRegionsData regionData, EVPAccessType accessType)
        {
            ((VPProfinetIdeviceElementIo) transferRegion.MainSubModule).GsdmlSubModule = VPProfinetIdeviceElementIo.CloneAndEditSubModuleItem(((IVPPnDevice) PnIdeviceDevice).GsdmlFile,
                                                                                                               string.Format("TID_Name_IDevice_SubMod_{0}",
                                                                                                                             transferRegion.SlotNumber),
                                                                                                               (ushort) regionData.Length,
                                                                                                               accessType == EVPAccessType.PROCESS_OUTPUT);
        }

        /// <summary>
        /// Zeroes the byte and bit sizes and the start addresses of both directions, so that
        /// UpdateComponent can then fill in only one direction.
        /// </summary>
        private void ResetComponent(IVPBusComponent component)
        {
            component.ByteSizeOutput = component.BitSizeOutput = 0;
            component.OutputStartAddress = 0;
            component.InputStartAddress = 0;
            component.ByteSizeInput = component.BitSizeInput = 0;
            component.InputStartAddress = 0;
        }

        /// <summary>
        /// Sets the sizes and the start address for one direction only. For example, length 2 as
        /// output with start 10 gives ByteSizeOutput 2, BitSizeOutput 16 and OutputStartAddress 10.
        /// </summary>
        private void UpdateComponent(IVPBusComponent component, EVPAccessType accessType, uint length, uint startAddress)
        {
            var deviceTransferRegionSizeInByte = length *8;
            if (accessType == EVPAccessType.PROCESS_OUTPUT)
            {
                component.ByteSizeOutput = (int)length;
                component.BitSizeOutput = (int)deviceTransferRegionSizeInByte;
                component.OutputStartAddress = (int) startAddress;
            }
            else
            {
                component.ByteSizeInput = (int)length;
                component.BitSizeInput = (int)deviceTransferRegionSizeInByte;
                component.InputStartAddress = (int) startAddress;
            }
        }
        
        /// <summary>
        /// Deletes a region from the I-device CPU and then from the controller side, renumbering
        /// the regions and modules that follow it.
        /// </summary>
        public void RemoveTransferregionAndFromModel(IVPPnIdeviceTransferregion transferRegion)
        {
            try
            {
                var masterModul = IDeviceAdressManager.CpuDevice;
                var controllerModul = (IVPCpuDevice) ((IElemFieldbusSlave) PnIdeviceDevice.ControllerPlcSlaveElement)?.FieldbusConfiguration?.MasterElement?.ItemOwner.ItemOwner;
                // Single throws when no matching I-device component exists, while the controller
                // lookup uses SingleOrDefault, so a missing controller component is tolerated.
                var ideviceTransferRegionComponent = masterModul.Components.OfType<VPProfinetIdeviceComponent>().Single(c => c.SlotNumber == transferRegion.SlotNumber && c.IsIDeviceComponent);
                var controllerDeviceComponent = controllerModul != null ? controllerModul.Components.OfType<VPProfinetIdeviceComponent>().SingleOrDefault(c => c.SlotNumber == transferRegion.SlotNumberController && c.IsControllerDeviceComponent) : null;
                if (ideviceTransferRegionComponent != null)
                {
                    // Captured before the component is removed, so that its Slot is still
                    // available for renumbering the modules.
                    var componentsModuleEntry =
                        ((IVPPnDevice) PnIdeviceDevice).Modules.Find(m => m.Component == ideviceTransferRegionComponent);

                    // The component is removed first, so the renumbering below only visits the
                    // remaining components.
                    masterModul.RemoveComponent(ideviceTransferRegionComponent, true, false);
                    // correct the slot numbers of the following components
                    foreach (var ideviceTransferRegionL2Component in masterModul.Components.OfType<IVPProfinetIdeviceComponent>().Where(c => c.SlotNumber > transferRegion.SlotNumber))
                    {
                        // Every remaining component after the removed slot moves down by one. For
                        // example, removing slot 3 from 3, 4 and 5 turns 4 into 3 and 5 into 4.
                        // The controller slot moves down only if a controller component exists and
                        // the slot lay after the removed one.
                        ideviceTransferRegionL2Component.SlotNumber--;
                        ideviceTransferRegionL2Component.TransferRegionSlotNumber--;
                        if (controllerDeviceComponent != null && ideviceTransferRegionL2Component.SlotNumberController > transferRegion.SlotNumberController)
                            ideviceTransferRegionL2Component.SlotNumberController--;
                    }

                    // Module slots are closed up by comparing against the removed module's own
                    // Slot, which may differ from the component slot because of the module's slot
                    // mapping.
                    foreach (var module in ((IVPPnDevice)PnIdeviceDevice).Modules.Where(m => m.Slot > componentsModuleEntry.Slot))
                        module.Slot--;

                    ((IVPPnDevice) PnIdeviceDevice).Modules.Remove(
                                                                   ((IVPPnDevice) PnIdeviceDevice).Modules.Find(
                                                                                                                m =>
                                                                                                                m.Component ==
                                                                                                                ideviceTransferRegionComponent));
                }

                // The controller-side region is removed last, through the controller slave
                // element.
                if (controllerDeviceComponent != null)
                    // Remove transferregion in controller
                    PnIdeviceDevice.ControllerPlcSlaveElement.RemoveTransferRegion(controllerDeviceComponent);
            }
            catch (VPSystemException)
            {
                // VPSystemException passes through unchanged; other exceptions are wrapped with
                // the localized clear-from-cycle error text.
                throw;
            }
            catch (Exception ex)
            {
                throw new VPSystemException(this, "RemoveTransferRegion",
                                            VPProfinetLanguageManager.Instance.GetText(
                                                                                       VPProfinetLanguageKeys.
                                                                                           CLEAR_FROM_CYCLE_ERROR), ex);
            }
        }
       
    }
}
