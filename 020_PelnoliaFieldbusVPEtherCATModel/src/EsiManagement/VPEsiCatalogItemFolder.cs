/*
 * Builds a lazily filled catalog tree of EtherCAT devices and modules from the ESI cache for a
 * tree view. The SubItems getter does all the work: until the node is expanded or marked loaded it
 * returns a throwaway one-element placeholder. After that it fills InternalSubItems once, picking
 * the branch by ItemType and then CatalogType, and returns the cached collection on later calls.
 * Each child is either a new folder of this type carrying a VendorSource, GroupSource or EcSlave,
 * or a leaf VPEsiCatalogItem, so every level builds the next only when it is opened. A Device
 * catalog runs Folder, Vendor, Group, then Slave items. A Component catalog starts from EcSlave
 * and runs through EBus module folders, or through Allocation and Module folders.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EcCore;
using EcEniEngine;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.EsiManagement
{
    public class VPEsiCatalogItemFolder : VPBaseCatalogItemFolder, IVPFieldbusCatalogItemFolder
    {
        /// <summary>
        /// Cached children of this node. Null means not built yet, and every branch of SubItems
        /// checks for null first. Once a collection exists, its content is never rebuilt, even if
        /// the sources below change.
        /// </summary>
        private ObservableCollection<IVPCatalogItem> InternalSubItems
        {
            get;
            set;
        }

        /// <summary>
        /// Explicit interface implementation that forwards to base.ItemType, the value the SubItems
        /// switch reads. Setting it here does not call SetImage, so the icons keep whatever the
        /// constructor chose.
        /// </summary>
        VPBaseCatalogItem.EVPCatalogItemType IVPFieldbusCatalogItemFolder.ItemType
        {
            get { return base.ItemType; }
            set { base.ItemType = value; }
        }

        /// <summary>
        /// The tree shows Templatename, which the constructors fill with the vendor, group,
        /// description or module name.
        /// </summary>
        public override string TreeCaption { get { return Templatename; } }

        /// <summary>
        /// Chooses between the Device and Component branches inside SubItems. Every child folder is
        /// created with the same value, so one catalog type holds for a whole subtree.
        /// </summary>
        public VPEsiCatalogItem.EVPCatalogType CatalogType
        {
            get;
            set;
        }

        /// <summary>
        /// Read only when ItemType is Vendor; its Groups are built on the first expansion if they
        /// are still null.
        /// </summary>
        public VPEsiVendor VendorSource
        {
            get;
            set;
        }

        /// <summary>
        /// the item to be browsed
        /// </summary>
        /// <remarks>This method is not multithreat save, because the InternalSubItems in not initialized multithreat save.
        /// But the GUI needs <code>SubItems</code> to be initialized every time any item is collapsed or expanded. So the start
        /// of the GUI will crash randomly, which seems realy bad for a first time user.<br />
        /// With this modification the GUI does not start to expand the tree view item, when it is not expanded, and it is not
        /// completely loaded, at the beginning. After the GUI is up an running, the user can expand the item and it will work.
        /// This minimizes the crash probability. When the ESI/SII file cache is up to date, it will not crash any more.</remarks>
        public override ObservableCollection<IVPCatalogItem> SubItems
        {
            get
            {
                // Both flags false means the node has not been opened. A new collection holding
                // one dummy folder is returned on every such call, so the tree can draw an
                // expander without touching the ESI cache, and InternalSubItems stays null. The
                // dummy folder has both flags set, so asking it for SubItems skips this branch.
                if (!this.IsExpanded && !this.IsCompleteLoaded)
                {
                    return new ObservableCollection<IVPCatalogItem> { new VPEsiCatalogItemFolder() { Templatename = Templatename, IsExpanded = true, IsCompleteLoaded=true } };
                }
                // The branches below read EcEsiCache and VPEsiFileManager, so the EtherCAT
                // configuration must be initialized before any of them runs.
                if(!VPEthercatInitializer.IsInitialize)
                {
                    VPEthercatInitializer.InitializeEtherCatConfiguration();
                }
                switch (ItemType)
                {
                    case VPBaseCatalogItem.EVPCatalogItemType.Folder:
                        switch (CatalogType)
                        {
                            case VPEsiCatalogItem.EVPCatalogType.Component:
                                if (InternalSubItems == null)
                                {
                                    InternalSubItems = new ObservableCollection<IVPCatalogItem>();

                                    // With no EcSlave, the empty collection is cached and
                                    // returned. Because it is no longer null, later calls return
                                    // it unchanged even if EcSlave is set afterwards.
                                    if (EcSlave == null)
                                    {
                                        return InternalSubItems;
                                    }
                                    // A slave with an outgoing EBus port lists its own MDP
                                    // modules. Otherwise, a slave with an outgoing Ethernet port
                                    // lists matching devices from the ESI cache.
                                    if (EcSlave.Ports.Any(p => p.Type == EcSlave.SlavePort.PortType.EEbus && p.IsOutput))
                                    {
                                        // The ESI definition is looked up once and shared by every
                                        // module entry added below.
                                        VPEsiSlave esiDefinitionSlave = VPEsiFileManager.Instance.GetEsiDefinition(EcSlave, true);

                                        #region add EBus modules
                                        foreach (var item in EcSlave.MdpData.Modules)
                                        {
                                            // The name-only constructor creates InternalSubItems
                                            // up front, so this folder's own SubItems skips every
                                            // build branch and returns the entries appended here.
                                            // That constructor sets neither ItemType nor icons.
                                            VPEsiCatalogItemFolder moduleFolder = new VPEsiCatalogItemFolder(item.Name
                                                , CatalogType);

                                            // Entries whose ModuleClass equals the folder name are
                                            // skipped, because the module itself already stands
                                            // for them. Example: module "AI4" with entries of
                                            // class "AI4", "AO2" and null adds only the "AO2"
                                            // entry and the null one.
                                            foreach (var modItem in item.ModuleEntries)
                                            {
                                                //the current one of item modules will already be added
                                                if (modItem.ModuleClass == null || moduleFolder.Templatename != modItem.ModuleClass)
                                                {
                                                    moduleFolder.AppendItem(new VPEsiCatalogItem(VPBaseCatalogItem.EVPCatalogItemType.Slave
                                                        , CatalogType, esiDefinitionSlave, modItem, VPEsiFileManager.EsiModuleTemplate));
                                                }
                                            }
                                            InternalSubItems.Add(moduleFolder);
                                        }
                                        #endregion
                                    }
                                    else if (EcSlave.Ports.Any(p => p.Type == EcSlave.SlavePort.PortType.EEthernet && p.IsOutput))
                                    {
                                        #region add XML Devices
                                        // Every cache vendor row with the slave's VendorId gets
                                        // its own VPEsiVendor holding just that row.
                                        foreach (var vendorItem in EcEsiCache.Instance.Devices.Vendor)
                                        {
                                            if (vendorItem.VendorId == EcSlave.VendorId)
                                            {
                                                VPEsiVendor vendor = new VPEsiVendor();
                                                vendor.VendorSource = new List<EcEsiCacheDb.VendorRow>() { vendorItem };
                                                // BuildGroups gets the EBus filter here, unlike the
                                                // Ethernet filter in the Vendor branch.
                                                vendor.BuildGroups(EBusPortFilter);

                                                if (vendor.Groups != null)
                                                {
                                                    // A group is kept if at least one of its devices has
                                                    // port physics that parse to EBus as the input side.
                                                    // Such a group becomes an Allocation folder, which
                                                    // the Allocation branch splits by device name.
                                                    vendor.Groups.Where(group => group.Devices.Any(device =>
                                                    {
                                                        EcEniPortInfo info = new EcEniPortInfo();
                                                        info.Parse(device.PortPhysics);
                                                        return info.InPhysics == EcEniPortPhysics.EEbus;
                                                    })).ForEach((group) =>
                                                    {
                                                        InternalSubItems.Add(new VPEsiCatalogItemFolder(VPBaseCatalogItem.EVPCatalogItemType.Allocation, group.Name
                                                            , CatalogType, group));
                                                    });
                                                }
                                            }
                                        }
                                        #endregion
                                    }
                                }
                                break;
                            case VPEsiCatalogItem.EVPCatalogType.Device:
                                #region create a folder for each DCG, Other, ... group
                                if (InternalSubItems == null)
                                {
                                    InternalSubItems = new ObservableCollection<IVPCatalogItem>();

                                    // One folder per vendor name, sorted by name. Distinct with
                                    // VendorComparer merges rows that share a name, and names
                                    // starting with "[" are left out.
                                    EcEsiCache.Instance.Devices.Vendor.Distinct(new VendorComparer())
                                        .Where(item => !item.VendorName.StartsWith("["))
                                        .OrderBy(item => item.VendorName)
                                        .ForEach((vendor) =>
                                        {
                                            // Collects every cache row with this vendor name, not
                                            // only the one row Distinct kept. The Where query is
                                            // deferred, so it runs against the cache each time
                                            // VPEsiVendor enumerates it.
                                            IEnumerable<EcEsiCacheDb.VendorRow> vendors =
                                                EcEsiCache.Instance.Devices.Vendor.Where(
                                                    item => item.VendorName == vendor.VendorName).Select(item => item);

                                            InternalSubItems.Add(new VPEsiCatalogItemFolder(VPBaseCatalogItem.EVPCatalogItemType.Vendor
                                                , vendor.VendorName, CatalogType, new VPEsiVendor() { VendorSource = vendors }));
                                        });
                                }
                                #endregion
                                break;
                        }
                        break;
                    case VPBaseCatalogItem.EVPCatalogItemType.Vendor:
                        #region group folders inside a vendor
                        if (InternalSubItems == null)
                        {
                            InternalSubItems = new ObservableCollection<IVPCatalogItem>();


                            if (VendorSource != null)
                            {
                                // Groups are built only once per vendor, using the Ethernet port
                                // filter.
                                if (VendorSource.Groups == null)
                                {
                                    VendorSource.BuildGroups(EthernetPortFilter);
                                }

                                // Only groups containing a device whose parsed input physics is
                                // Ethernet become Group folders.
                                VendorSource.Groups.Where(group => group.Devices.Any(device =>
                                {
                                    EcEniPortInfo info = new EcEniPortInfo();
                                    info.Parse(device.PortPhysics);
                                    return info.InPhysics == EcEniPortPhysics.EEthernet;
                                })).ForEach((group) =>
                                {
                                    InternalSubItems.Add(new VPEsiCatalogItemFolder(VPBaseCatalogItem.EVPCatalogItemType.Group, group.Name
                                        , CatalogType, group));
                                });
                            }
                        }
                        #endregion
                        break;
                    case VPBaseCatalogItem.EVPCatalogItemType.Group:
                        #region the content within the groups
                        if (InternalSubItems == null)
                        {
                            InternalSubItems = new ObservableCollection<IVPCatalogItem>();
                            switch (CatalogType)
                            {
                                case VPEsiCatalogItem.EVPCatalogType.Device:
                                    // A null GroupSource yields false and falls to the else
                                    // branch, where the ?. operator adds nothing, so the folder
                                    // stays empty.
                                    if (GroupSource?.IsLastGroup ?? false)
                                    {
                                        GroupSource.Devices.ForEach(device => InternalSubItems.Add(
                                            new VPEsiCatalogItem(VPBaseCatalogItem.EVPCatalogItemType.Slave, CatalogType
                                                , device, true)));
                                    }
                                    else
                                    {
                                        // Splits a group that is not the last one into nested
                                        // Group folders, one per distinct Description. Example:
                                        // descriptions "A", "A", "B" give folder "A" with two
                                        // devices and folder "B" with one. Each nested folder then
                                        // repeats this test on its new VPEsiSlaveGroup.
                                        GroupSource?.Devices.Select(cacheItem => cacheItem.Description)
                                            .Distinct()
                                            .ToList()
                                            .ForEach(descriptionItem =>
                                    {
                                        List<VPEsiSlave> devices = GroupSource?.Devices.Where(cacheItem => cacheItem.Description == descriptionItem)
                                            .ToList();
                                        InternalSubItems.Add(new VPEsiCatalogItemFolder(VPBaseCatalogItem.EVPCatalogItemType.Group
                                                                , descriptionItem, CatalogType
                                            , new VPEsiSlaveGroup(descriptionItem, devices)));
                                    });
                                }
                                    break;
                            }
                        }
                        #endregion
                        break;
                    case VPBaseCatalogItem.EVPCatalogItemType.Slave:
                        #region the slave within the group (if more than one)
                        if (InternalSubItems == null)
                        {
                            InternalSubItems = new ObservableCollection<IVPCatalogItem>();
                            // Device catalogs list the group's devices as Slave items, and
                            // Component catalogs list them as Module items. Any other catalog type
                            // leaves the collection empty.
                            switch (CatalogType)
                            {
                                case VPEsiCatalogItem.EVPCatalogType.Device:
                                    GroupSource?.Devices.ForEach(device => InternalSubItems.Add(new VPEsiCatalogItem(VPBaseCatalogItem.EVPCatalogItemType.Slave, CatalogType
                                        , device, false)));
                                    break;
                                case VPEsiCatalogItem.EVPCatalogType.Component:
                                    GroupSource?.Devices.ForEach(device => InternalSubItems.Add(new VPEsiCatalogItem(VPBaseCatalogItem.EVPCatalogItemType.Module, CatalogType
                                        , device, false)));
                                    break;
                            }
                        }
                        #endregion
                        break;
                    case VPBaseCatalogItem.EVPCatalogItemType.Allocation:
                        #region the content within the groups
                        if (InternalSubItems == null)
                        {
                            InternalSubItems = new ObservableCollection<IVPCatalogItem>();

                            // Splits the devices by distinct Name. Example: names "X", "X", "Y"
                            // give a Module folder "X" holding two devices and a single Module
                            // item "Y".
                            GroupSource?.Devices.Select(cacheItem => cacheItem.Name)
                                .Distinct()
                                .ToList()
                                .ForEach(nameItem =>
                                {
                                    List<VPEsiSlave> devices = GroupSource?.Devices.Where(cacheItem => cacheItem.Name == nameItem)
                                        .ToList();
                                    // devices is not null here, because this lambda only runs when
                                    // the outer GroupSource?. call went ahead.
                                    if (devices.Count == 1)
                                    {
                                        InternalSubItems.Add(new VPEsiCatalogItem(VPBaseCatalogItem.EVPCatalogItemType.Module
                                            , devices.First()));
                                    }
                                    else
                                    {
                                        InternalSubItems.Add(new VPEsiCatalogItemFolder(VPBaseCatalogItem.EVPCatalogItemType.Module
                                            , nameItem, CatalogType
                                            , new VPEsiSlaveGroup(nameItem, devices)));
                                    }
                                });
                        }
                        #endregion
                        break;
                    case VPBaseCatalogItem.EVPCatalogItemType.Module:
                        #region the slave within the group (if more than one)
                        if (InternalSubItems == null)
                        {
                            InternalSubItems = new ObservableCollection<IVPCatalogItem>();
                            // Only Component catalogs fill a Module folder, and this branch reads
                            // GroupSource without a null check, so GroupSource must be set.
                            if (CatalogType == VPEsiCatalogItem.EVPCatalogType.Component)
                            {
                                foreach (VPEsiSlave item in GroupSource.Devices)
                                {
                                    InternalSubItems.Add(new VPEsiCatalogItem(VPBaseCatalogItem.EVPCatalogItemType.Module
                                        , item, true));
                                }
                            }
                        }
                        #endregion
                        break;
                }

                // Item types without a case, such as Device, land here with InternalSubItems still
                // null. An empty collection is created and cached for them.
                return InternalSubItems ?? (InternalSubItems = new ObservableCollection<IVPCatalogItem>());
            }
        }
        /// <summary>
        /// Source of devices for the Group, Slave, Allocation and Module branches.
        /// </summary>
        public VPEsiSlaveGroup GroupSource
        {
            get;
            set;
        }

        public VPEsiSlave DeviceSource
        {
            get;
            set;
        }

        public IEnumerable<VPEsiSlave> DeviceSourceList
        {
            get;
            set;
        }

        /// <summary>
        /// Root slave for a Component folder; its ports decide between the EBus and Ethernet
        /// branches.
        /// </summary>
        public EcSlave EcSlave
        {
            get;
            set;
        }


        #region memebers
        public static readonly Guid DefaultModuleGuid = new Guid("F4545172-3E6E-487C-B4ED-180C806CC2AB");
        #endregion

        #region filters for System not loaded in Unit Test

        /// <summary>
        /// only show slaves with Ethernet Port
        /// </summary>
        private static readonly EcEniPortPhysics[] EthernetPortFilter = new []{EcEniPortPhysics.EEthernet};

        /// <summary>
        /// only show slaves with EBus Port
        /// </summary>
        private static readonly EcEniPortPhysics[] EBusPortFilter = new []{EcEniPortPhysics.EEbus};

        #endregion


        #region ctor and helper
        /// <summary>
        /// Adds to the cache directly, creating it on first use. The EBus module branch uses this
        /// to fill module folders ahead of time.
        /// </summary>
        private void AppendItem(VPEsiCatalogItem subItem)
        {
            if (InternalSubItems == null)
            {
                InternalSubItems = new ObservableCollection<IVPCatalogItem>();
            }
            InternalSubItems.Add(subItem);
        }

        /// <summary>
        /// Sets the ESI folder icons but not ItemType, so the base default applies.
        /// </summary>
        public VPEsiCatalogItemFolder()
        {
            ItemUI.ImageSource = "/Pelnolia.Icons;component/Basic/EsiFolder_16.png";
            ItemUI.ExpandedImageSource = "/Pelnolia.Icons;component/Basic/EsiFolder_16.png";
            ItemUI.DragImageSource = "/Pelnolia.Icons;component/Basic/EsiFolder_16.png";
        }

        /// <summary>
        /// SetImage must run after ItemType is assigned, because it picks the icons from ItemType.
        /// </summary>
        public VPEsiCatalogItemFolder(VPBaseCatalogItem.EVPCatalogItemType itemType, string templateName, VPEsiCatalogItem.EVPCatalogType catalogType)
        {
            ItemType = itemType;
            Templatename = templateName;
            CatalogType = catalogType;
            SetImage();
        }

        /// <summary>
        /// Chains to the typed constructor, then attaches the vendor whose Groups the Vendor branch
        /// expands.
        /// </summary>
        public VPEsiCatalogItemFolder(VPBaseCatalogItem.EVPCatalogItemType itemType, string templateName
            , VPEsiCatalogItem.EVPCatalogType catalogType
            , VPEsiVendor vendorSource)
            : this(itemType, templateName, catalogType)
        {
            VendorSource = vendorSource;
        }

        /// <summary>
        /// Chains to the typed constructor, then attaches the device group read by the Group,
        /// Slave, Allocation and Module branches.
        /// </summary>
        public VPEsiCatalogItemFolder(VPBaseCatalogItem.EVPCatalogItemType itemType, string templateName
            , VPEsiCatalogItem.EVPCatalogType catalogType
            , VPEsiSlaveGroup groupSource)
            : this(itemType, templateName, catalogType)
        {
            GroupSource = groupSource;
        }

        /// <summary>
        /// Chains to the typed constructor and stores the list in DeviceSourceList.
        /// </summary>
        public VPEsiCatalogItemFolder(VPBaseCatalogItem.EVPCatalogItemType itemType, string templateName
            , VPEsiCatalogItem.EVPCatalogType catalogType
            , List<VPEsiSlave> devicesWithDescription)
            : this(itemType, templateName, catalogType)
        {
            DeviceSourceList = devicesWithDescription;
        }

        /// <summary>
        /// Used for EBus module folders. The collection is created here so that AppendItem content
        /// is what SubItems returns; ItemType and icons are left unset.
        /// </summary>
        public VPEsiCatalogItemFolder(string name, VPEsiCatalogItem.EVPCatalogType catalogType)
        {
            Templatename = name;
            CatalogType = catalogType;
            InternalSubItems = new ObservableCollection<IVPCatalogItem>();
        }
        #endregion

        /// <summary>
        /// Internal Helper
        /// <remarks>This is a TEMPLATE! this Methode sets the Image when the Foldertyp Changed!</remarks>
        /// </summary>
        private void SetImage()
        {
            // Device nodes get the ESI icon, Module nodes get the IO folder icon, and Folder and
            // every other type get the ESI folder icon. All three image slots get the same
            // picture.
            switch (this.ItemType)
            {
                case VPBaseCatalogItem.EVPCatalogItemType.Folder:
                    this.ItemUI.ImageSource = "/Pelnolia.Icons;component/Basic/EsiFolder_16.png";
                    this.ItemUI.ExpandedImageSource = "/Pelnolia.Icons;component/Basic/EsiFolder_16.png";
                    this.ItemUI.DragImageSource = "/Pelnolia.Icons;component/Basic/EsiFolder_16.png";
                    break;
                case VPBaseCatalogItem.EVPCatalogItemType.Device:
                    this.ItemUI.ImageSource = "/Pelnolia.Icons;component/Basic/ESI16.png";
                    this.ItemUI.ExpandedImageSource = "/Pelnolia.Icons;component/Basic/ESI16.png";
                    this.ItemUI.DragImageSource = "/Pelnolia.Icons;component/Basic/ESI16.png";
                    break;
                case VPBaseCatalogItem.EVPCatalogItemType.Module:
                    this.ItemUI.ImageSource = "/Pelnolia.Icons;component/Basic/IoFolder_16.png";
                    this.ItemUI.ExpandedImageSource = "/Pelnolia.Icons;component/Basic/IoFolder_16.png";
                    this.ItemUI.DragImageSource = "/Pelnolia.Icons;component/Basic/IoFolder_16.png";
                    break;
                default:
                    this.ItemUI.ImageSource = "/Pelnolia.Icons;component/Basic/EsiFolder_16.png";
                    this.ItemUI.ExpandedImageSource = "/Pelnolia.Icons;component/Basic/EsiFolder_16.png";
                    this.ItemUI.DragImageSource = "/Pelnolia.Icons;component/Basic/EsiFolder_16.png";
                    break;
            }
        }

        /// <summary>
        /// Applies the same type-to-icon mapping as SetImage, but to the folder passed in rather
        /// than to this one.
        /// </summary>
        private void SetImagesOfCatalogItem(VPEsiCatalogItemFolder item)
        {
            switch (item.ItemType)
            {
                case VPBaseCatalogItem.EVPCatalogItemType.Folder:
                    item.ItemUI.ImageSource = "/Pelnolia.Icons;component/Basic/EsiFolder_16.png";
                    item.ItemUI.ExpandedImageSource = "/Pelnolia.Icons;component/Basic/EsiFolder_16.png";
                    item.ItemUI.DragImageSource = "/Pelnolia.Icons;component/Basic/EsiFolder_16.png";
                    break;
                case VPBaseCatalogItem.EVPCatalogItemType.Device:
                    item.ItemUI.ImageSource = "/Pelnolia.Icons;component/Basic/ESI16.png";
                    item.ItemUI.ExpandedImageSource = "/Pelnolia.Icons;component/Basic/ESI16.png";
                    item.ItemUI.DragImageSource = "/Pelnolia.Icons;component/Basic/ESI16.png";
                    break;
                case VPBaseCatalogItem.EVPCatalogItemType.Module:
                    item.ItemUI.ImageSource = "/Pelnolia.Icons;component/Basic/IoFolder_16.png";
                    item.ItemUI.ExpandedImageSource = "/Pelnolia.Icons;component/Basic/IoFolder_16.png";
                    item.ItemUI.DragImageSource = "/Pelnolia.Icons;component/Basic/IoFolder_16.png";
                    break;
                default:
                    item.ItemUI.ImageSource = "/Pelnolia.Icons;component/Basic/EsiFolder_16.png";
                    item.ItemUI.ExpandedImageSource = "/Pelnolia.Icons;component/Basic/EsiFolder_16.png";
                    item.ItemUI.DragImageSource = "/Pelnolia.Icons;component/Basic/EsiFolder_16.png";
                    break;
            }
        }


        /// <summary>
        /// Treats vendor rows as equal when their VendorName matches, so Distinct yields one row
        /// per name. Two null rows also compare equal.
        /// </summary>
        internal class VendorComparer : EqualityComparer<EcEsiCacheDb.VendorRow>
        {
            public override bool Equals(EcEsiCacheDb.VendorRow x, EcEsiCacheDb.VendorRow y)
            {
                return x?.VendorName == y?.VendorName;
            }

            public override int GetHashCode(EcEsiCacheDb.VendorRow obj)
            {
                // Every non-null row hashes to 1, so rows with the same name always share a hash,
                // and Distinct decides by Equals alone.
                return obj != null ? 1 : 0;
            }
        }
    }
}
