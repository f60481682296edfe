/*
 * Provides an IO component that stands for a module under a device and takes its layout from GSDML
 * data. A nested creator decides from the item data whether to build one at all. Construction sets
 * the icons and then runs Initialize. Initialize picks a cache file name by the kind of owner
 * device, finds the cache entry that matches the order number, reads the GSDML file, selects a
 * module item and creates default submodules through the owner's address manager. The size and
 * address properties pass through to MainSubModule, the submodule with the lowest child slot. A
 * ReadDeviceSpecificData message can initialize late, restore addresses from the configuration and
 * register the module with the address manager.
 */
using System;
using System.Linq;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlManagement;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.External;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement.CompatibilityManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Commands;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations
{
    public class VPProfinetSlioModule : VPComponentIo
    {
        /// <summary>
        /// Owner passed to the constructor. Initialize casts it to IVPDevice without checking, so
        /// an owner that is not a device makes that cast throw.
        /// </summary>
        private readonly IVPItemOwner _owner;
        #region VP-Events

        /// <summary>
        /// Adds the nested creator to the component factory singleton and returns the factory's
        /// result.
        /// </summary>
        public static bool RegisterCreator()
        {
            return VPComponentFactory.Instance.RegisterCreator(new VPProfinetSlioModuleCreator());
        }

        private class VPProfinetSlioModuleCreator : VPComponentFactoryCreator
        {
            /// <summary>
            /// Returns null for null data. It also returns null when the owner is a device with no
            /// profinetDeviceIdentifier definition and none of its components holds an
            /// IVPProfinetSlaveElement. Owners that are not devices skip that check.
            /// </summary>
            public override VPComponent Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data == null) return null;

                var deviceOwner = owner as IVPDevice;
                var device = deviceOwner;
                    
                if (deviceOwner != null && string.IsNullOrEmpty(device.ItemData.Definitions.GetValue("profinetDeviceIdentifier", "value")))
                {
                    var containsProfinetController = ((IVPDevice) owner).Components.Any(p => p.Elements.OfType<IVPProfinetSlaveElement>().Any());

                    if (!containsProfinetController)
                    {
                        return null;
                    }
                }
                
                // Only the item class "component" qualifies, with the listed category and base
                // type pairs. For example, base type componentCP is accepted only with category
                // componentSLIO or componentSLIOCoating, while componentSM, componentFM and
                // componentMotion are accepted with any category.
                if (data.ItemClass.Value == "component")
                {
                    if (data.ItemCategory.Value == "ioComponent" ||
                        data.ItemBaseType.Value == "componentSM" ||
                        (data.ItemBaseType.Value == "componentCP" && (data.ItemCategory.Value == "componentSLIO" || data.ItemCategory.Value == "componentSLIOCoating")) ||
                        (data.ItemBaseType.Value == "componentFM" || data.ItemBaseType.Value == "componentMotion"))
                    {
                        // The data is passed to this helper before the module is constructed, and
                        // the constructor then runs Initialize, which creates the default
                        // submodules.
                        VPProfinetHelper.RemoveSubmodulesFromCopy(data);

                        return new VPProfinetSlioModule(owner, data, ownerProject);
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// _owner must be assigned before Initialize runs, because Initialize reads it to choose
        /// the cache file and to reach the device definitions.
        /// </summary>
        protected VPProfinetSlioModule(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
            // Both the normal and the expanded image use the "icon" definition behind the icon
            // prefix; the coalesce applies only when that definition is null.
            ItemUI.ImageSource = ItemUI.ExpandedImageSource = "/Pelnolia.Icons;component/" +
                                                              (ItemData.Definitions.GetValue("icon", "value") ??
                                                               "/Pelnolia.Icons;component/Basic/GSDML16.png");

            _owner = owner;

            #region Drag image
            var dragPic = ItemData.Definitions.GetValue("picture", "value");
            // A null or empty "picture" definition falls back to the generic IO component drag
            // image.
            ItemUI.DragImageSource = string.IsNullOrEmpty(dragPic) ? "/Pelnolia.Icons;component/Basic/IoComponent_48.png" : "/Pelnolia.Icons;component/" + dragPic;
            #endregion

            Initialize();
        }

        #endregion

        /// <summary>
        /// Initialize runs again only while there is no VPProfinetGsdmlElementIo sub item, so a
        /// module that already has submodules does not get a second set of default submodules.
        /// </summary>
        public override void Init()
        {
            if (MainSubModule == null)
            {
                Initialize();
            }

            base.Init();
        }

        private void Initialize()
        {
            var cacheName = string.Empty;
            var orderNo = ItemData.Definitions.GetValue("orderNo", "value");
            var moduleId = ItemData.Definitions.GetValue("profinetModuleId", "value");

            // Owner types are tested in this order. Any other owner type leaves the cache name as
            // an empty string.
            if (_owner is IVPCpuSlioDevice)
            {
                cacheName = "GsdmlSlioCpu.xml";
            }
            else if (_owner is IVPCouplerSlioDevice)
            {
                cacheName = "GsdmlSlioCoupler.xml";
            }
            else if (_owner is IVPCpuMicroDevice)
            {
                cacheName = "GsdmlMicroCpu.xml";
            }

            var device = (IVPDevice) _owner;

            var deviceId = device.ItemData.Definitions.GetValue("profinetDeviceIdentifier", "value");
            var moduleIdNr = device.ItemData.Definitions.GetValue("profinetModuleIdentNumber", "value");

            // If either identifier is missing, the device data goes through the compatibility
            // update and both values are read again.
            if (string.IsNullOrEmpty(deviceId) || string.IsNullOrEmpty(moduleIdNr))
            {
                VPHardwareCompatibilityManagement.UpdateItem(device.ItemData);

                deviceId = device.ItemData.Definitions.GetValue("profinetDeviceIdentifier", "value");
                moduleIdNr = device.ItemData.Definitions.GetValue("profinetModuleIdentNumber", "value");
            }

            var cacheEntry = VPGsdmlFileManager.Instance.GetInternalCacheEntry(cacheName, device.ShortInfo, deviceId, moduleIdNr);
            // Takes the first sub entry whose order number appears, ignoring case, inside this
            // module's order number. For example, "ABC-123X" contains "abc-123", so that entry
            // matches.
            var subCacheEntry = cacheEntry.SubCacheItems.FirstOrDefault(s => orderNo.ToLower().Contains(s.OrderNumber.ToLower()));

            // The fallback walks every cache entry two levels down and compares order numbers
            // exactly and case-sensitively. The loop keeps overwriting, so the last match wins.
            if (subCacheEntry == null)
            {
                foreach (var cashItem in VPGsdmlFileManager.Instance.CacheEntries)
                {
                    foreach (var subCashItem in cashItem.SubCacheItems)
                    {
                        foreach (var subSubCacheItem in subCashItem.SubCacheItems.Where(subSubCacheItem => subSubCacheItem.OrderNumber == orderNo))
                        {
                            subCacheEntry = subSubCacheItem;
                        }
                    }
                }
            }

            var gsdmlFile = VPGsdmlFileManager.Instance.ReadGsdmlFile(subCacheEntry);
            
            // An empty or missing module id means matching by order number alone.
            var moduleList = !string.IsNullOrEmpty(moduleId) ? gsdmlFile.Modules.Where(m => m.ModuleId == moduleId && orderNo.ToLower().Contains(m.ModulInfo.OrderNumber.ToLower())).ToList()
                                                    : gsdmlFile.Modules.Where(m => orderNo.ToLower().Contains(m.ModulInfo.OrderNumber.ToLower())).ToList();

            // With no candidates, GsdmlModuleItem is not assigned and keeps whatever value it had
            // before.
            if (moduleList.Count == 1)
            {
                GsdmlModuleItem = moduleList.First();
            }
            else if (moduleList.Count > 1)
            {
                // This is the same definition read into moduleId. When it is set, the list was
                // already filtered to that id, so First returns the first candidate.
                var profinetModuleIdAsString = ItemData.Definitions.GetValue("profinetModuleId", "value");

                if (string.IsNullOrEmpty(profinetModuleIdAsString))
                {
                    var shortInfo = ItemData.Definitions.GetValue("shortInfo", "value");

                    // Several candidates without a module id are told apart by name, compared
                    // against order number plus short info with spaces removed; with none
                    // matching, no module is chosen and no submodules are created.
                    GsdmlModuleItem = moduleList.FirstOrDefault(m => m.ModulInfo.Name.ToLower().Replace(" ", string.Empty) == (orderNo + shortInfo).ToLower().Replace(" ", string.Empty));
                }
                else
                {
                    GsdmlModuleItem = moduleList.First(moduleItem => moduleItem.ModuleId == profinetModuleIdAsString);
                }
            }

            // Default submodules are created only when a module item was found and the owner is a
            // device with an address manager.
            if (GsdmlModuleItem != null)
            {
                var ownerDevice = _owner as IVPDevice;

                if (ownerDevice?.AddressManager != null)
                {
                    VPProfinetHelper.CreateDefaultSubModules(this, GsdmlModuleItem, ownerDevice.AddressManager);
                }
            }
        }

        /// <summary>
        /// ReadDeviceSpecificData is handled here and not passed to the base class, and it acts
        /// only while no main submodule exists. Initialize must come first so that
        /// ReadStartAndDiagnosticAddressFromDb has a submodule to write into; registration with the
        /// address manager follows. All other messages go to the base class.
        /// </summary>
        public override void SendMessageToAllSubItems(uint messageId)
        {
            if ((EVPObjectCommand.ReadDeviceSpecificData == (EVPObjectCommand)messageId))
            {
                if (MainSubModule == null)
                {
                    Initialize();
                    ReadStartAndDiagnosticAddressFromDb();

                    var ownerDevice = ItemOwner as IVPDevice;

                    if (ownerDevice == null) return;

                    var addressManager = ownerDevice.AddressManager;

                    if (addressManager == null) return;

                    addressManager.AppendNewItem(this);
                }
            }
            else
            {
                base.SendMessageToAllSubItems(messageId);
            }
        }

        /// <summary>
        /// Copies the stored start and diagnostic addresses straight into the main submodule,
        /// without going through this class's setters, so no change notifications are raised. A
        /// value that does not parse as an int leaves the current one unchanged.
        /// </summary>
        private void ReadStartAndDiagnosticAddressFromDb()
        {
            if (MainSubModule == null) return;

            int value;
            if (int.TryParse(ItemData.Configurations.GetValue("inputStartAddress", "value"), out value))
            {
                MainSubModule.InputStartAdress = value;
            }

            if (int.TryParse(ItemData.Configurations.GetValue("outputStartAddress", "value"), out value))
            {
                MainSubModule.OutputStartAdress = value;
            }

            if (int.TryParse(ItemData.Configurations.GetValue("diagnosticAddress", "value"), out value))
            {
                MainSubModule.DiagnosticAddress = value;
            }
            else if (MainSubModule.DiagnosticAddress < 0)
            {
                MainSubModule.DiagnosticAddress = 0;
            }
        }

        /// <summary>
        /// Set by Initialize from the GSDML modules; null until a match is found.
        /// </summary>
        public VPModuleItem GsdmlModuleItem { get; set; }

        /// <summary>
        /// Recomputed on every access. With children in slots 2, 1 and 3, the child in slot 1 is
        /// returned. With no such children the lambda never runs, so the result is null and Min is
        /// never called on an empty sequence.
        /// </summary>
        public VPProfinetGsdmlElementIo MainSubModule => SubItems.OfType<VPProfinetGsdmlElementIo>().FirstOrDefault(m => m.ChildSlot == SubItems.OfType<VPProfinetGsdmlElementIo>().Min(r => r.ChildSlot));

        /// <summary>
        /// The size properties read 0 and ignore writes while there is no main submodule; otherwise
        /// they pass straight through to it.
        /// </summary>
        public override int ByteSizeInput
        {
            get { return MainSubModule?.ByteSizeInput ?? 0; }
            set
            {
                if (MainSubModule != null) MainSubModule.ByteSizeInput = value;
            }
        }

        public override int BitSizeInput
        {
            get { return MainSubModule?.BitSizeInput ?? 0; }
            set
            {
                if (MainSubModule != null) MainSubModule.BitSizeInput = value;
            }
        }

        /// <summary>
        /// Same pass-through rule as the input sizes, applied to the output side.
        /// </summary>
        public override int ByteSizeOutput
        {
            get { return MainSubModule?.ByteSizeOutput ?? 0; }
            set
            {
                if (MainSubModule != null) MainSubModule.ByteSizeOutput = value;
            }
        }

        public override int BitSizeOutput
        {
            get { return MainSubModule?.BitSizeOutput ?? 0; }
            set
            {
                if (MainSubModule != null) MainSubModule.BitSizeOutput = value;
            }
        }

        /// <summary>
        /// Ignores the write when there is no main submodule or the value is unchanged. Otherwise
        /// it stores the value, then notifies observers, marks the object changed, raises
        /// PropertyChanged and reports the address change.
        /// </summary>
        public override int InputStartAddress
        {
            get { return MainSubModule?.InputStartAdress ?? 0; }
            set
            {
                if (MainSubModule == null || MainSubModule.InputStartAdress == value) return;
                
                MainSubModule.InputStartAdress = value;
                UpdateObservers(EVPObjectAction.Change);
                this.SetObjectAsChanged();
                OnPropertyChanged(nameof(InputStartAddress));
                SetAddressChange(this);
            }
        }

        /// <summary>
        /// Same guard and notification order as InputStartAddress, applied to the output start
        /// address.
        /// </summary>
        public override int OutputStartAddress
        {
            get { return MainSubModule?.OutputStartAdress ?? 0; }
            set
            {
                if (MainSubModule == null || MainSubModule.OutputStartAdress == value) return;
                
                MainSubModule.OutputStartAdress = value;
                UpdateObservers(EVPObjectAction.Change);
                this.SetObjectAsChanged();
                OnPropertyChanged(nameof(OutputStartAddress));
                SetAddressChange(this);
            }
        }

        /// <summary>
        /// Same guard and notification order as the start addresses, applied to the diagnostic
        /// address.
        /// </summary>
        public override int DiagnosticAddress
        {
            get { return MainSubModule?.DiagnosticAddress ?? 0; }
            set
            {
                if (MainSubModule == null || MainSubModule.DiagnosticAddress == value) return;
                
                MainSubModule.DiagnosticAddress = value;
                UpdateObservers(EVPObjectAction.Change);
                this.SetObjectAsChanged();
                OnPropertyChanged(nameof(DiagnosticAddress));
                SetAddressChange(this);
            }
        }
    }
}
