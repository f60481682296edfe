/*
 * Represents a PROFINET GSDML module as a bus component whose I/O sizes and addresses are
 * delegated to its lowest-slot submodule. The module resolves its GSDML description by matching
 * the stored moduleId against the owning device's access point, falling back to caption and order
 * number. It then builds default submodules through VPProfinetHelper and restores stored
 * addresses, in that order. It does this at construction, in Init or on a change-product message,
 * whichever first finds no main submodule. The nested creator fills definition values from the
 * GSDML module before constructing, and TestAddItem and AddItem check and insert extra submodules
 * by subslot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Pelnolia.Fieldbus.Base.Contracts;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlManagement;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.External
{
    /// <summary>
    /// Defines an component with instance properties.
    /// </summary>
    internal class VPProfinetGsdmlModule : VPBusComponent, IVPProfinetGsdmlModule
    {
        /// <summary>
        /// Message id handled locally by SendMessageToAllSubItems instead of being passed to the
        /// base class.
        /// </summary>
        private const uint MessageChangeDeviceProduct = 3u;

        /// <summary>
        /// Owner passed to the constructor, kept so Initialize can reach the device's address
        /// manager.
        /// </summary>
        private IVPItemOwner _owner;
        public static bool RegisterCreator()
        {
            // Registers the nested creator, so the component factory can build this class from
            // item data.
            return VPComponentFactory.Instance.RegisterCreator(new VPProfibusGsdModuleCreator());
        }

        /// <summary>
        /// Gets the bus type of this component.
        /// </summary>
        public override EVPBusType BusType
        {
            get { return EVPBusType.Profinet; }
        }

        /// <summary>
        /// Gets the parameter element.
        /// </summary>
        /// <value>The parameter.</value>
        public IElemParameter ElemParameter
        {
            // First parameter element among the sub-items, or null when none exists.
            get { return SubItems.OfType<IElemParameter>().FirstOrDefault(); }
        }

        /// <summary>
        /// Gets the user variables
        /// </summary>
        /// <returns></returns>
        public IElemVariables ElemVariables
        {
            get { return SubItems.OfType<IElemVariables>().FirstOrDefault(); }
        }
        /// <summary>
        /// Determines whether external variable exchange is possible.
        /// </summary>
        /// <returns>
        /// TRUE if an external variable table is available.
        /// </returns>
        public bool HasExternalVariablesDefinition
        {
            // Always reports true, regardless of configuration.
            get { return true; }
        }

        public VPModuleItemRef GsdmlModuleRef
        {
            get
            {
                // Resolution only works when the owner is a GSDML device; any other owner yields
                // null.
                var gsdmlDevice = ItemOwner as VPProfinetGsdmlDevice;
                if (gsdmlDevice == null)
                {
                    return null;
                }

                var moduleId = ItemData.Definitions.GetValue("moduleId", "value");
                // First match is by the moduleId stored in the item definitions, compared against
                // each module reference of the access point.
                var moduleItemRef = gsdmlDevice.AccessPointItem?.ModuleItemReferences?.FirstOrDefault(
                    moduleRef => moduleRef.ModuleReference.ModuleId == moduleId);
                // older projects may have the moduleId not correctly set
                if (moduleItemRef == null)
                {
                    // Returns null when neither match succeeds.
                    return gsdmlDevice.AccessPointItem?.ModuleItemReferences?.FirstOrDefault(
                        moduleRef => moduleRef.ModuleReference.ModulInfo.Name == Caption && moduleRef.ModuleReference.ModulInfo.OrderNumber == ModulOrderInfo);
                }

                return moduleItemRef;
            }
        }

        /// <summary>
        /// Null whenever GsdmlModuleRef cannot be resolved.
        /// </summary>
        public VPModuleItem GsdmlModuleItem
        {
            // ReSharper disable once PossibleNullReferenceException
            get { return GsdmlModuleRef?.ModuleReference; }
        }

        /// <summary>
        /// Picks the submodule with the smallest ChildSlot, e.g. slots 3, 1, 2 give the slot-1
        /// submodule. With no submodules the predicate never runs, so Min is not evaluated on an
        /// empty sequence and the result is null.
        /// </summary>
        public VPProfinetGsdmlElementIo MainSubModule
        {
            get { return SubItems.OfType<VPProfinetGsdmlElementIo>().FirstOrDefault(m => m.ChildSlot == SubItems.OfType<VPProfinetGsdmlElementIo>().Min(r => r.ChildSlot)); }
        }


        /// <summary>
        /// All size and address properties below delegate to MainSubModule; they read 0 when it is
        /// null.
        /// </summary>
        public override int ByteSizeInput
        {
            get
            {
                return MainSubModule?.ByteSizeInput ?? 0;
            }
            // Writes are silently dropped while no main submodule exists.
            set
            {
                if (MainSubModule != null)
                    MainSubModule.ByteSizeInput = value;
            }
        }

        public override int BitSizeInput
        {
            get
            {
                return MainSubModule?.BitSizeInput ?? 0;
            }
            set
            {
                if (MainSubModule != null)
                    MainSubModule.BitSizeInput = value;
            }
        }

        public override int ByteSizeOutput
        {
            get
            {
                return MainSubModule?.ByteSizeOutput ?? 0;
            }
            set
            {
                if (MainSubModule != null)
                    MainSubModule.ByteSizeOutput = value;
            }
        }

        public override int BitSizeOutput
        {
            get
            {
                return MainSubModule?.BitSizeOutput ?? 0;
            }
            set
            {
                if (MainSubModule != null)
                    MainSubModule.BitSizeOutput = value;
            }
        }

        public override int InputStartAddress
        {
            get
            {
                return MainSubModule?.InputStartAdress ?? 0;
            }
            // Setting the current value returns early, so no change flag, notification or address
            // update is raised.
            set
            {
                if (MainSubModule != null)
                {
                    if (MainSubModule.InputStartAdress == value)
                        return;

                    MainSubModule.InputStartAdress = value;
                    // After the submodule value is written, the object is marked changed, the
                    // property change is raised, then observers and the address change are
                    // notified.
                    this.SetObjectAsChanged();
                    this.RaisePropertyChanged(p => p.InputStartAddress, false);
                    UpdateObservers(EVPObjectAction.ChangeAddress);
                    SetAddressChange(this);
                }
            }
        }

        /// <summary>
        /// Gets or sets the output start address.
        /// </summary>
        /// <returns>The output start address.</returns>
        public override int OutputStartAddress
        {
            get
            {
                return MainSubModule?.OutputStartAdress ?? 0;
            }
            set
            {
                if (MainSubModule != null)
                {
                    if (MainSubModule.OutputStartAdress == value)
                        return;

                    MainSubModule.OutputStartAdress = value;
                    this.SetObjectAsChanged();
                    this.RaisePropertyChanged(p => p.OutputStartAddress, false);
                    UpdateObservers(EVPObjectAction.ChangeAddress);
                    SetAddressChange(this);
                }
            }
        }

        public override int DiagnosticAddress
        {
            get
            {
                return MainSubModule?.DiagnosticAddress ?? 0;
            }
            set
            {
                if (MainSubModule != null)
                {
                    if (MainSubModule.DiagnosticAddress == value)
                        return;

                    MainSubModule.DiagnosticAddress = value;
                    this.SetObjectAsChanged();
                    this.RaisePropertyChanged(p => p.DiagnosticAddress, false);
                    UpdateObservers(EVPObjectAction.ChangeAddress);
                    SetAddressChange(this);
                }
            }
        }

        public override bool IsMandatory
        {
            get
            {
                // Convert.ToBoolean accepts "true" or "false" in any case; any other text throws
                // FormatException, which is caught and reported as false, as is a missing value.
                var mandatory = ItemData.Definitions.GetValue(@"isMandatory", "value");

                if(!string.IsNullOrEmpty(mandatory))
                {
                    try
                    {
                        return Convert.ToBoolean(mandatory);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPProfinetGsdmlModule"/> class.
        /// </summary>
        /// <param name="owner">The owner item of the component.</param>
        /// <param name="data">The data object with instance properties.</param>
        /// <param name="ownerProject">The owner project of this item.</param>
        /// <exception cref="ArgumentNullException">owner</exception>
        protected VPProfinetGsdmlModule(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
            // Same icon used for the collapsed and expanded states.
            ItemUI.ImageSource = ItemUI.ExpandedImageSource = "/Pelnolia.Icons;component/Basic/GSDML16.png";

            _owner = owner;
            // Addresses are read after Initialize, so the submodules created there receive the
            // stored addresses. SendMessageToAllSubItems repeats both steps in the same order
            // once the submodules exist.
            Initialize();
            ReadStartAndDiagnosticAddressFromDb();
        }


        public override void Init()
        {
            // Builds default submodules only when none exist, so items that already have them do
            // not get duplicates.
            if (MainSubModule == null)
            {
                Initialize();
            }

            base.Init();
        }

        private void Initialize()
        {
            var gsdmlModuleItem = GsdmlModuleRef?.ModuleReference;
            // Without a resolvable GSDML module nothing is created, and MainSubModule stays null.
            if (gsdmlModuleItem == null) return;

            // Submodules are only created when the owner is a device with an address manager.
            var device = _owner as IVPDevice;

            if (device?.AddressManager != null)
            {
                VPProfinetHelper.CreateDefaultSubModules(this, gsdmlModuleItem, device.AddressManager);
            }
        }

        /// <inheritdoc />
        public override void SendMessageToAllSubItems(uint messageId)
        {
            // Only creates submodules and restores addresses when none exist yet; the message is
            // then consumed here and not passed on to the base class.
            if (MessageChangeDeviceProduct == messageId)
            {
                if (MainSubModule == null)
                {
                    Initialize();
                    // Addresses are restored after Initialize, so they apply to the newly created
                    // main submodule before it is added to the device's address manager.
                    ReadStartAndDiagnosticAddressFromDb();
                    (ItemOwner as IVPDevice)?.AddressManager?.AppendNewItem(this);
                }
            }
            else
            {
                // Every other message id is handled by the base implementation.
                base.SendMessageToAllSubItems(messageId);
            }
        }

        private void ReadStartAndDiagnosticAddressFromDb()
        {
            if (MainSubModule == null)
                return;

            // Resets the diagnostic flag before the stored values are applied.
            IsDiagnosticAddress = false;
            int address;
            // Unparsable or missing start addresses leave the value set during submodule creation
            // unchanged.
            if (int.TryParse(ItemData.Configurations.GetValue("inputStartAddress", "value"), out address))
                MainSubModule.InputStartAdress = address;
            if (int.TryParse(ItemData.Configurations.GetValue("outputStartAddress", "value"), out address))
                MainSubModule.OutputStartAdress = address;
            // With no stored diagnostic address, a negative current value is clamped to 0 and any
            // non-negative one is kept.
            if (!int.TryParse(ItemData.Configurations.GetValue("diagnosticAddress", "value"), out address))
            {
                if (MainSubModule.DiagnosticAddress < 0)
                    MainSubModule.DiagnosticAddress = 0;
            }
            else
            {
                MainSubModule.DiagnosticAddress = address;
            }
        }

        /// <summary>
        /// Builds definition values from the GSDML module matching the stored moduleId, else the
        /// stored orderNo. Returns the passed data unchanged when the device, access point or
        /// module cannot be found.
        /// </summary>
        internal static IVPItemDataObject SetAttributesForDefaultModules(IVPItemOwner owner, IVPItemDataObject data)
        {
            var gsdmlDevice = owner as VPProfinetGsdmlDevice;
            if (gsdmlDevice?.AccessPointItem == null)
            {
                return data;
            }

            var moduleId = data.Definitions.GetValue(@"moduleId", "value");
            var orderNo = data.Definitions.GetValue(@"orderNo", "value");
            var moduleItemRef = gsdmlDevice.AccessPointItem.ModuleItemReferences.FirstOrDefault(
                                moduleRef => moduleRef.ModuleReference.ModuleId == moduleId) ??
                            gsdmlDevice.AccessPointItem.ModuleItemReferences.FirstOrDefault(
                                moduleRef => moduleRef.ModuleReference.ModulInfo.OrderNumber == orderNo);
            if (moduleItemRef == null)
            {
                return data;
            }

            var gsdmlModule = moduleItemRef.ModuleReference;
            if (gsdmlModule == null)
            {
                return data;
            }

            data = SetDefinitionValues(data, gsdmlModule);
            return data;
        }

        /// <summary>
        /// Same lookup as SetAttributesForDefaultModules, but the moduleId and order number come
        /// from the catalog cache entry instead of the stored definitions.
        /// </summary>
        internal static IVPItemDataObject CloneAndSetAttributes(IVPItemOwner owner, IVPItemDataObject data, IVPGsdmlCacheEntry gsdmlCacheEntry)
        {
            var gsdmlDevice = owner as VPProfinetGsdmlDevice;
            if (gsdmlDevice?.AccessPointItem == null)
            {
                return data;
            }

            // Only VPGsdmlCacheItem entries carry module id and order number; other entries leave
            // data unchanged.
            if (!(gsdmlCacheEntry is VPGsdmlCacheItem gsdmlModuleCacheItem))
            {
                return data;
            }

            var moduleItemRef = gsdmlDevice.AccessPointItem.ModuleItemReferences.FirstOrDefault(
                                moduleRef => moduleRef.ModuleReference.ModuleId == gsdmlModuleCacheItem.ModuleId) ??
                            gsdmlDevice.AccessPointItem.ModuleItemReferences.FirstOrDefault(
                                moduleRef => moduleRef.ModuleReference.ModulInfo.OrderNumber == gsdmlModuleCacheItem.OrderNumber);
            if (moduleItemRef == null)
            {
                return data;
            }

            var gsdmlModule = moduleItemRef.ModuleReference;
            if (gsdmlModule == null)
            {
                return data;
            }

            data = SetDefinitionValues(data, gsdmlModule);
            return data;
        }

        private static IVPItemDataObject SetDefinitionValues(IVPItemDataObject data, VPModuleItem gsdmlModule)
        {
            // Values are written to the object returned by Clone, and that object is returned, so
            // callers must use the return value.
            data = data.Clone();

            data.Definitions.SetValue(@"orderNo", @"value", gsdmlModule.ModulInfo.OrderNumber);
            data.Definitions.SetValue(@"templ_name", @"value", gsdmlModule.ModulInfo.Name);
            // shortInfo is filled with the order number, the same as orderNo.
            data.Definitions.SetValue(@"shortInfo", @"value", gsdmlModule.ModulInfo.OrderNumber);
            data.Definitions.SetValue(@"moduleId", @"value", gsdmlModule.ModuleId);

            // Bit sizes come from the byte lengths, e.g. IoLengthInput 4 gives bitSizeInput 32.
            // Input or output modules set only their own direction; Both and any other type set
            // both.
            switch (gsdmlModule.ModulType)
            {
                case EVPModulType.Input:
                    data.Definitions.SetValue(@"gsdModuleType", @"value", @"componentDI");
                    data.Definitions.SetValue(@"bitSizeInput", @"value", gsdmlModule.IoLengthInput * 8);
                    break;
                case EVPModulType.Output:
                    data.Definitions.SetValue(@"gsdModuleType", @"value", @"componentDO");
                    data.Definitions.SetValue(@"bitSizeOutput", @"value", gsdmlModule.IoLengthOutput * 8);
                    break;
                case EVPModulType.Both:
                    data.Definitions.SetValue(@"gsdModuleType", @"value", @"componentDIO");
                    data.Definitions.SetValue(@"bitSizeInput", @"value", gsdmlModule.IoLengthInput * 8);
                    data.Definitions.SetValue(@"bitSizeOutput", @"value", gsdmlModule.IoLengthOutput * 8);
                    break;
                default:
                    data.Definitions.SetValue(@"gsdModuleType", @"value", @"componentIM");
                    data.Definitions.SetValue("bitSizeInput", "value", gsdmlModule.IoLengthInput * 8);
                    data.Definitions.SetValue("bitSizeOutput", "value", gsdmlModule.IoLengthOutput * 8);
                    break;
            }

            // New modules start without a diagnostic address.
            data.Definitions.SetValue(@"isDiagnosticAddress", @"value", 0);

            return data;
        }

        /// <summary>
        /// Remove a subslot module
        /// </summary>
        /// <param name="vpProfinetGsdmlElementIo">Submodule to be removed</param>
        public void RemoveSubSlot(VPProfinetGsdmlElementIo vpProfinetGsdmlElementIo)
        {
            // Owner is cast directly, so a non-device owner throws InvalidCastException.
            IVPDevice device = (IVPDevice)ItemOwner;

            // Each address area the submodule uses is released separately, e.g. an input-only
            // submodule with a diagnostic address triggers two RemoveSubmodule calls.
            if (vpProfinetGsdmlElementIo.BitSizeInput > 0)
                device.HardwareConfiguration.RemoveSubmodule(vpProfinetGsdmlElementIo, EVPAccessType.Input);
            if (vpProfinetGsdmlElementIo.BitSizeOutput > 0)
                device.HardwareConfiguration.RemoveSubmodule(vpProfinetGsdmlElementIo, EVPAccessType.Output);
            if (vpProfinetGsdmlElementIo.IsDiagnosticAddress)
                device.HardwareConfiguration.RemoveSubmodule(vpProfinetGsdmlElementIo, EVPAccessType.Diagnostic);

            // Removed from the sub-items only after the hardware configuration is cleared, then
            // marked for deletion in its item data.
            SubItems.Remove(vpProfinetGsdmlElementIo);
            vpProfinetGsdmlElementIo.ItemData.Status = EVPItemStatus.Delete;
        }
        /// <summary>
        /// Test if an item can be added to the item.
        /// </summary>
        /// <param name="data">Data with item properties.</param>
        /// <returns>
        /// TRUE if item can be added, FALSE if item cannot be added.
        /// </returns>
        public override bool TestAddItem(IVPItemDataObject data)
        {
            // Only GSDML submodules can be added; any other item or an unparsable subslot number
            // gives false.
            if (data.Name == @"gsdmlSubModule")
            {
                // actual added sub-module already in module? (Submodule can be existent multiple times, but only once per slot)
                ulong slotNumber;
                if (ulong.TryParse(data.Definitions.GetValue("interfaceSubSlotNumber", "value"), out slotNumber))
                {
                    // A subslot already occupied by an I/O element rejects the new submodule.
                    if (Elements.OfType<IVPElementIo>().Any((e) => e.ChildSlot == (int) slotNumber))
                    {
                        return false;
                    }

                    // get gsdml module (note: there should only be one module of one type, but it is also possible that there are more than one !!)
                    var module = GsdmlModuleRef?.OwnerGsdmlFile.Modules.FirstOrDefault(m =>
                        m.ModuleIdentNumber == GsdmlModuleItem.ModuleIdentNumber);

                    if (module != null)
                    {
                        // Accepted when any submodule reference allows the slot within an
                        // inclusive range, e.g. ranges (1,3) and (5,5) accept slot 5 but reject
                        // slot 4.
                        return module.SubModuleItemRefs.Any(sm =>
                            sm.AllowedInSubSlots.Ranges.Any(r => r.Item1 <= slotNumber && r.Item2 >= slotNumber));
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Add an Item to the item
        /// </summary>
        /// <param name="data">Data with item properties</param>
        /// <param name="subSlotNumberAsString"></param>
        /// <returns>
        /// Added Item; NULL if no Item was added.
        /// </returns>
        public override IVPItem AddItem(IVPItemDataObject data, string subSlotNumberAsString)
        {
            int subSlotNumber;
            // A non-numeric subslot yields null without touching the module.
            if (!int.TryParse(subSlotNumberAsString, out subSlotNumber))
                return null;

            var moduleId = string.Empty;

            // The submodule ident number is taken from the catalog cache item the data came from.
            if (data.OwnerItem is VPGsdmlCatalogItem ownerItem)
            {
                if (ownerItem.CacheEntry is VPGsdmlCacheItem item)
                {
                    moduleId = item.ModuleIdentNumber;
                }
            }

            // Finds the GSDML submodule whose ident number matches; no match, or no resolved
            // module reference, returns null.
            var item2 = GsdmlModuleRef?.ModuleReference.SubModuleItems.FirstOrDefault(sm =>
                sm.Item2.SubmoduleIdentNumber == moduleId);
            if (item2 != null)
            {
                var device = (IVPDevice)ItemOwner;
                // The helper creates the submodule at the requested subslot using the device's
                // address manager; observers are notified only after that succeeds.
                var result = VPProfinetHelper.AddSubModules(item2.Item2, subSlotNumber, device.AddressManager, this);

                UpdateObservers(EVPObjectAction.Add);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Creates GSDML module components from item data.
        /// </summary>
        private sealed class VPProfibusGsdModuleCreator : VPComponentFactoryCreator
        {
            /// <summary>
            /// Returns null for missing data or for data that is not a component of type
            /// moduleGsdml.
            /// </summary>
            public override VPComponent Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data == null)
                {
                    return null;
                }

                if (((VPItemAttribute)data.ItemClass).Value != @"component" || ((VPItemAttribute)data.ItemType).Value != @"moduleGsdml")
                {
                    return null;
                }

                // Submodules are removed from the data before construction; the constructor then
                // creates defaults from the GSDML module.
                VPProfinetHelper.RemoveSubmodulesFromCopy(data);

                var catalogItem = data.OwnerItem as VPGsdmlCatalogItem;
                if (catalogItem == null)
                {
                    // Without a catalog item, values are resolved from the moduleId and orderNo
                    // already stored in the data.
                    data = SetAttributesForDefaultModules(owner, data);
                    return new VPProfinetGsdmlModule(owner, data, ownerProject);
                }

                var cacheEntry = catalogItem.CacheEntry;
                if (cacheEntry == null)
                {
                    // A catalog item without a cache entry is constructed from the data as given.
                    return new VPProfinetGsdmlModule(owner, data, ownerProject);
                }

                // With a cache entry, the module is matched by the entry's module id or order
                // number.
                data = CloneAndSetAttributes(owner, data, cacheEntry);
                return new VPProfinetGsdmlModule(owner, data, ownerProject);
            }
        }
    }
}
