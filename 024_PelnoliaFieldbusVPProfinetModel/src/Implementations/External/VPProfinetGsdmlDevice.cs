/*
 * Builds a device item for a PROFINET device described by a GSDML file, created through a nested
 * factory creator that finds the device's access point either from a catalog entry or from
 * configuration values saved earlier. The constructor turns the access point's physical slot and
 * subslot ranges into the base class's local module lists. ExchangeData writes the file name, file
 * content, order number and access point id into the configuration, and these are the keys the
 * creator's restore path reads back. The tree items, caption, component filter and slot check all
 * depend on the access point set at construction.
 */
using System;
using System.Collections.Generic;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using System.Linq;
using System.Xml.Linq;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.External
{
    internal class VPProfinetGsdmlDevice : VPExternalDevice
    {
        #region class VPProfinetGsdmlDeviceCreator

        /// <summary>
        /// Registered with the item factory by RegisterCreator and asked to build an item for each
        /// item data object it is handed.
        /// </summary>
        internal class VPProfinetGsdmlDeviceCreator : VPItemFactoryCreator 
        {
            /// <summary>
            /// Shared by all calls: after each Create it holds the access point that call matched,
            /// or null.
            /// </summary>
            public static VPDeviceAccessPointItem AccessPointItem;

            public override VPItem Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                // Reset first so that any path that returns null leaves no access point from an
                // earlier call.
                AccessPointItem = null;

                if (data == null) 
                    return null;

                // Only data whose class is "device" and category is "GsdmlDevice" is handled;
                // everything else falls through to the null at the end.
                if (((VPItemAttribute)data.ItemClass).Value == "device" && ((VPItemAttribute)data.ItemCategory).Value == "GsdmlDevice")
                {
                    // A catalog owner means a new device dragged from the catalog; any other owner
                    // takes the else branch, which rebuilds the device from stored configuration.
                    VPGsdmlCatalogItem catalogItem = data.OwnerItem as VPGsdmlCatalogItem;
                    if (catalogItem != null)
                    {
                        IVPGsdmlCacheEntry catalogEntry = catalogItem.CacheEntry;
                        if (catalogEntry != null)
                        {
                            var gsdmlFile = VPGsdmlFileManager.Instance.ReadGsdmlFile(catalogEntry);
                            if (gsdmlFile != null)
                            {
                                VPGsdmlCacheItem gsdmlDeviceItem;
                                if ((gsdmlDeviceItem = catalogEntry as VPGsdmlCacheItem) != null)
                                {
                                    // First tries an exact match of the module ident number,
                                    // compared as text against the cache item's value.
                                    var accessPointItem = gsdmlFile.Devices.FirstOrDefault(accPointItem =>
                                        accPointItem.ModuleIdentNumber.ToString() == gsdmlDeviceItem.ModuleIdentNumber);

                                    if (accessPointItem == null)
                                    {
                                        // Fallback match: equal order number and the cache item's
                                        // name containing the access point's module name, so a
                                        // cache name "IM 155 HF" would match a module named "IM
                                        // 155".
                                        accessPointItem = gsdmlFile.Devices.FirstOrDefault(accPointItem =>
                                            accPointItem.ModulInfo.OrderNumber == gsdmlDeviceItem.OrderNumber 
                                            && gsdmlDeviceItem.Name.Contains(accPointItem.ModulInfo.Name));
                                    }

                                    if (accessPointItem != null)
                                    {
                                        AccessPointItem = accessPointItem;

                                        var device = new VPProfinetGsdmlDevice(owner, data, ownerProject, accessPointItem);

                                        // The bitmap is only replaced when the cache entry carries
                                        // an image.
                                        if (gsdmlDeviceItem.GsdmlCacheEntry.Image != null)
                                            device.ItemUI.BitmapImage = gsdmlDeviceItem.GsdmlCacheEntry.CreateNewImage();

                                        return device;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // An item without configuration data cannot be restored and returns null.
                        if (data.Configurations.Data.Count > 0)
                        {
                            var gsdmlFileName = data.Configurations.GetValue("GsdmlFileName", "value");

                            // Reuses a GSDML file already known to the manager by that name before
                            // trying to parse stored content.
                            VPGsdmlFile gsdmlFile = VPGsdmlFileManager.Instance.ExistsGsdmlFile(gsdmlFileName);

                            if (gsdmlFile == null)
                            {
                                // The content is looked up under "x_value" first, which is where
                                // ExchangeData writes it, with "value" as the second choice.
                                string gsdmlFileContent = data.Configurations.GetValue("GsdmlFileContent", "x_value");
                                if (string.IsNullOrEmpty(gsdmlFileContent))
                                    gsdmlFileContent = data.Configurations.GetValue("GsdmlFileContent", "value");

                                if (gsdmlFileContent != string.Empty)
                                {
                                    // XDocument.Parse throws on malformed XML, and nothing here
                                    // catches it, so the exception leaves Create.
                                    var xmlDocument = XDocument.Parse(gsdmlFileContent);
                                    gsdmlFile = VPGsdmlFileManager.Instance.LoadGsdmlFile(xmlDocument, gsdmlFileName);
                                }
                            }

                            if (gsdmlFile != null)
                            {
                                var pnDeviceOrderNumber = data.Configurations.GetValue("PnDeviceOrderNumber", "value");
                                var pnDeviceName = data.Configurations.GetValue("PnDeviceName", "value");

                                // Order number must match, and the stored name may equal either
                                // the access point id, which ExchangeData saves, or its module
                                // name.
                                var accessPointItem = gsdmlFile.Devices.FirstOrDefault(accPointItem =>
                                    accPointItem.ModulInfo.OrderNumber == pnDeviceOrderNumber
                                    && (accPointItem.Id == pnDeviceName || accPointItem.ModulInfo.Name == pnDeviceName));

                                AccessPointItem = accessPointItem;

                                // accessPointItem can be null here, and the constructor reads
                                // AccessPointItem.OwnerGsdmlFile without checking it, so no
                                // device is built without an access point.
                                if (accessPointItem == null)
                                    return null;

                                // The object initializer sets the bitmap on the new device's
                                // ItemUI from the manager's image for this file.
                                return new VPProfinetGsdmlDevice(owner, data, ownerProject, accessPointItem)
                                    { ItemUI = { BitmapImage = VPGsdmlFileManager.Instance.GetGsdmlDeviceImage(gsdmlFile) } };

                            }
                        }
                    }
                }
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Created lazily by the TreeItems getter the first time it is enumerated.
        /// </summary>
        private VPCpuLocalComponents _localComponents;

        /// <summary>
        /// Returns whatever the factory reports for the registration.
        /// </summary>
        public static bool RegisterCreator()
        {
            return VPItemFactory.Instance.RegisterCreator(new VPProfinetGsdmlDeviceCreator());
        }

        public VPGsdmlFile GsdmlFile { get; set; }

        public VPDeviceAccessPointItem AccessPointItem { get; set; }

        public VPCpuLocalComponents LocalComponents
        {
            get { return _localComponents; }
            set { _localComponents = value; }
        }

        /// <summary>
        /// The access point must be non-null, since its owner file and slot ranges are read
        /// straight away.
        /// </summary>
        protected VPProfinetGsdmlDevice(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject,
                                        VPDeviceAccessPointItem accessPointDevice)
            : base(owner, data, ownerProject)
        {
            AccessPointItem = accessPointDevice;
            GsdmlFile = AccessPointItem.OwnerGsdmlFile;

            HardwareStructur.CountOfComponentStructurs = 1;
            ComponentRackType = EVPDeviceRackType.VIPAGSDMLDEVICE;

            ListOfLocalModuls = new List<int>();

            // Each range is inclusive at both ends, so a range (1, 3) adds slots 1, 2 and 3; the
            // ulong values are cast to int.
            foreach (var range in AccessPointItem.PhysicalSlots.Ranges)
            {
                for (ulong slot = range.Item1; slot <= range.Item2; slot++)
                    ListOfLocalModuls.Add((int)slot);
            }

            CountOfLocalModuls = ListOfLocalModuls.Count;

            // add module submodules
            int fixedIinSlot = (int)AccessPointItem.FixedInSlot;
            ListOfLocalSubmodules = new List<double>();

            // Subslots are only listed when the access point defines subslot ranges; each subslot
            // in a range is converted through ReturnSubslotValue with the fixed-in slot, and
            // subslots for which it returns null are left out.
            if (AccessPointItem.PhysicalSubSlots != null && AccessPointItem.PhysicalSubSlots.Ranges.Any())
            {
                foreach (var range in AccessPointItem.PhysicalSubSlots.Ranges)
                {
                    for (ulong subSlot = range.Item1; subSlot <= range.Item2; subSlot++)
                    {
                        var submodulValue = AccessPointItem.ReturnSubslotValue(fixedIinSlot, (int)subSlot);
                        if (submodulValue != null)
                            ListOfLocalSubmodules.Add(submodulValue.Value);
                    }
                }
            }

            // set item UI
            var path = "/Pelnolia.Icons;component/Basic/GSDML16.png";
            // The same GSDML icon is used for both the expanded and the collapsed state.
            ItemUI.ExpandedImageSource = path;
            ItemUI.ImageSource = path;
        }

        /// <summary>
        /// Fails when the base exchange fails or no access point is set, and otherwise stores the
        /// four values the creator's restore branch needs to find the GSDML file and access point
        /// again.
        /// </summary>
        protected override bool ExchangeData()
        {
            if (!base.ExchangeData())
                return false;

            if (AccessPointItem == null)
                return false;

            ItemData.Configurations.SetValue(VPDefinitionAttributIdentifier.GSDMLFILENAME, "value", AccessPointItem.OwnerGsdmlFile.FileName);
            // The root element of the whole GSDML document is stored, so a restored project can
            // parse the file again when the manager does not have it.
            ItemData.Configurations.SetValue("GsdmlFileContent", "x_value", AccessPointItem.OwnerGsdmlFile.GsdmlDocument.Root);
            ItemData.Configurations.SetValue("PnDeviceOrderNumber", "value", AccessPointItem.ModulInfo.OrderNumber);
            // The access point id is saved as the device name, which the restore match compares
            // against Id.
            ItemData.Configurations.SetValue("PnDeviceName", "value", AccessPointItem.Id);

            return true;
        }

        public override System.Collections.Generic.IEnumerable<object> TreeItems
        {
            get
            {
                // Commands marked for tree placement are yielded first, then the local components
                // node, always as the last entry.
                foreach (IVPCommand command in Commands)
                {
                    if (command.UiPlacement.IsTree)
                        yield return command;
                }

                if (_localComponents == null)
                    _localComponents = new VPCpuLocalComponents(this);

                yield return _localComponents.ItemUI.ItemTree;
            }
        }

        public override string TreeCaption
        {
            get
            {
                if (AccessPointItem != null)
                {
                    // For configuration name "Station1" and module name "IM 155" the caption is
                    // "Station1 [IM 155]".
                    return ItemData.Configurations.Name + " [" + AccessPointItem.ModulInfo.Name + "]";
                }
                else
                    return base.TreeCaption;
            }
        }

        public override Guid[] ComponentFilter
        {
            get
            {
                if (AccessPointItem != null)
                {
                    // With an access point set, the filter is a single station id from the file
                    // manager and ignores any value given to the setter.
                    return new[] { VPGsdmlFileManager.Instance.GetGsdmlStationId(AccessPointItem) };
                }
                else
                    return base.ComponentFilter;
            }
            set
            {
                // A set value is kept by the base, but the getter only returns it when no access
                // point is set.
                base.ComponentFilter = value;
            }
        }
        /// <summary>
        /// A module may only be placed in slot modulNumber if the base check passes and the access
        /// point lists the module with that slot allowed.
        /// </summary>
        public override bool TestAddItem(IVPItemDataObject data, int modulNumber, int rackNumber = 0)
        {
            //test - Steckplatz
            bool testOk = false;
            string moduleId = string.Empty;
            string orderNo = string.Empty;

            // Module id and order number come from the catalog cache item, or from the definitions
            // of a copied item (ISCOPY "1"); in any other case both stay empty.
            VPGsdmlCatalogItem catalogItem = data.OwnerItem as VPGsdmlCatalogItem;
            if (catalogItem != null)
            {
                VPGsdmlCacheItem gsdmlModuleItem = catalogItem.CacheEntry as VPGsdmlCacheItem;
                if (gsdmlModuleItem != null)
                {
                    moduleId = gsdmlModuleItem.ModuleId;
                    orderNo = gsdmlModuleItem.OrderNumber;
                }
            }
            else
            {
                if (data.Configurations.GetValue("ISCOPY", "value") == "1")
                {
                    moduleId = data.Definitions.GetValue("moduleId", "value");
                    orderNo = data.Definitions.GetValue("orderNo", "value");
                }
            }

            if (AccessPointItem != null)
            {
                // Matching by module id comes first, and the order number is only used when no id
                // matches.
                var module = AccessPointItem.ModuleItemReferences.FirstOrDefault(moduleRef => moduleRef.ModuleReference.ModuleId == moduleId) ??
                             AccessPointItem.ModuleItemReferences.FirstOrDefault(moduleRef => moduleRef.ModuleReference.ModulInfo.OrderNumber == orderNo);

                if (module != null)
                {
                    VPGsdmlValueList allowedInSlots = module.AllowedInSlots;
                    // An invalid allowed-slot list allows any slot; otherwise the slot must fall
                    // in an inclusive range, so a range (2, 4) accepts slot 3 and rejects slot 5.
                    testOk = !allowedInSlots.IsValid || allowedInSlots.Ranges.Any(range =>
                                                                                  range.Item1 <= (ulong)modulNumber
                                                                                  && range.Item2 >= (ulong)modulNumber);

                }
            }
            // With no access point or no matching module reference, testOk stays false and the
            // item is refused whatever the base check says.
            return base.TestAddItem(data, modulNumber, rackNumber) && testOk;
        }
    }
}
