/*
 * Represents one node of a catalog tree for EtherCAT slave description data, with child nodes read
 * from the EcEsiCache singleton on demand. A View node expands into one Folder per vendor, and a
 * Folder expands into ObjectItem children for the devices of the vendor whose name equals its
 * Templatename. Child lists are built on the first SubItems read and kept in Items, so later reads
 * reuse them. DataObject falls back to shared templates from VPEsiFileManager chosen by item type.
 * CreateCatalogItemProperties fills the base properties from DeviceSource and, when present, the
 * module entry EcObject.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement.CatalogFilters;
using Pelnolia.VPSystem.VPObjects.VPData;
using EcEniEngine;
using EcCore;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.EsiManagement
{
    public class VPEsiCatalogItem : VPBaseCatalogItem
    {
        public enum EVPCatalogType
        {
            Device,
            Component
        }

        #region private member

        /// <summary>
        /// Backing field for DataObject; filled by the setter or lazily by the getter's template
        /// fallback.
        /// </summary>
        private IVPItemDataObject _dataObject;

        #endregion

        #region public property

        public VPEsiSlave DeviceSource { get; set; }

        public EcCore.EcSlaveCfgMdp.ModuleEntry EcObject { get; set; }

        public EVPCatalogItemType ItemType { get; set; }

        /// <summary>
        /// Cache of child nodes; null means SubItems has not built them yet, so assigning a
        /// collection here from outside skips the lazy build.
        /// </summary>
        public ObservableCollection<IVPCatalogItem> Items { get; set; }

        public override ObservableCollection<IVPCatalogItem> SubItems
        {
            get
            {
                // Only View and Folder nodes build children; any other item type falls through to
                // the empty list created at the end.
                switch (ItemType)
                {
                    case EVPCatalogItemType.View:
                        {
                            // Built only once; later changes in the cache are not reflected in an
                            // existing node.
                            if (this.Items == null)
                            {
                                this.Items = new ObservableCollection<IVPCatalogItem>();
                                foreach (var vendor in EcEsiCache.Instance.Devices.Vendor)
                                {
                                    // Vendors with id uint.MaxValue are left out of the tree.
                                    if (vendor.VendorId != uint.MaxValue)
                                    {
                                        // The vendor name stored as Templatename is the key the
                                        // Folder branch later matches on to find this vendor's
                                        // devices.
                                        var newItem = new VPEsiCatalogItem { ItemType = EVPCatalogItemType.Folder, Templatename = vendor.VendorName, CatalogType = this.CatalogType };
                                        this.Items.Add(newItem);
                                    }
                                }
                            }
                            break;
                        }
                    case EVPCatalogItemType.Folder:
                        {
                            if (this.Items == null)
                            {
                                this.Items = new ObservableCollection<IVPCatalogItem>();
                                foreach (var vendor in EcEsiCache.Instance.Devices.Vendor)
                                {
                                    if (vendor.VendorId != uint.MaxValue)
                                    {
                                        // Vendors are matched by name, not id.
                                        if (this.Templatename == vendor.VendorName)
                                        {
                                            // Only the matched vendor's devices are added. Each
                                            // caption has the form "Name [Description - Vers.
                                            // RevisionNo]".
                                            foreach (var device in EcEsiCache.Instance.Devices.Device.Where(d => d.VendorId == vendor.VendorId))
                                            {
                                                var newItem = new VPEsiCatalogItem
                                                {
                                                    ItemType = EVPCatalogItemType.ObjectItem,
                                                    Templatename = String.Format("{0} [{1} - Vers. {2}]", device.Name, device.Description, device.RevisionNo),
                                                    CatalogType = this.CatalogType
                                                };

                                                this.Items.Add(newItem);
                                            }
                                            // Leaves the vendor loop after the first vendor whose
                                            // name matches, so a second vendor with the same name
                                            // adds no devices.
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        }
                }

                // For View and Folder, Items is already set here; for other types an empty
                // collection is created once and cached.
                return Items ?? (Items = new ObservableCollection<IVPCatalogItem>());
            }
        }

        public override string TreeCaption
        {
           get
           {
                // Strips newlines, turns each run of eight spaces into one space and trims, e.g.
                // "Coupler\n        EK" becomes "Coupler EK".
                return this.Templatename.Replace("\n", "").Replace("        ", " ").Trim();
           }
        }

        public VPEsiCatalogItem.EVPCatalogType CatalogType { get; set; }

        public sealed override IVPItemDataObject DataObject
        {
            get
            {
                // An explicitly set value wins; otherwise Folder nodes get the device template and
                // ObjectItem nodes the module template, and other types get null. The first
                // template picked is cached in the field.
                if (_dataObject == null && ItemType == EVPCatalogItemType.Folder)
                {
                    _dataObject = VPEsiFileManager.EsiDeviceTemplate;                    
                }
                if (_dataObject == null && ItemType == EVPCatalogItemType.ObjectItem)
                { 
                    _dataObject = VPEsiFileManager.EsiModuleTemplate;
                }
                return _dataObject;
            }

            set
            {
                _dataObject = value;
            }
        }
        #endregion

        #region constructor
        /// <summary>
        /// ItemType keeps its default here; the catalog type is Device and folder icons are used.
        /// </summary>
        public VPEsiCatalogItem()
        {
            this.CatalogType = VPEsiCatalogItem.EVPCatalogType.Device;

            this.ItemUI.ImageSource = @"/Pelnolia.Icons;component/Basic/CpuFolder_16.png";
            this.ItemUI.ExpandedImageSource = @"/Pelnolia.Icons;component/Basic/CpuFolder_16.png";
            this.ItemUI.DragImageSource = @"/Pelnolia.Icons;component/Basic/CpuFolder_16.png";
        }

        /// <summary>
        /// SetImage runs after ItemType is set because it chooses icons by that type.
        /// </summary>
        public VPEsiCatalogItem(EVPCatalogItemType itemType, EVPCatalogType catalogType)
        {
            ItemType = itemType;
            CatalogType = catalogType;
            this.SetImage();
        }

        public VPEsiCatalogItem(EVPCatalogItemType itemType, EVPCatalogType catalogType, VPEsiSlave deviceSource, bool withRevisionNumber = false)
            : this(itemType, catalogType)
        {
            DeviceSource = deviceSource;

            // A null Description becomes an empty caption.
            if (!withRevisionNumber)
            {
                Templatename = deviceSource.Description != null ? deviceSource.Description : "";
            }
            else
            { 
                // The revision is written as eight hex digits, e.g. a RevisionNo of 18 gives "Desc
                // [x00000012]".
                Templatename = string.Format("{0} [x{1:X8}]", deviceSource.Description, deviceSource.RevisionNo);
            }
        }

        public VPEsiCatalogItem(EVPCatalogItemType itemType, EVPCatalogType catalogType, VPEsiSlave deviceSource, EcCore.EcSlaveCfgMdp.ModuleEntry ecMdpModuleEntry, IVPItemDataObject esiModuleTemplate)
            : this(itemType, catalogType)
        {
            this.DeviceSource = deviceSource;
            this.EcObject = ecMdpModuleEntry;
            // Goes through the DataObject setter, so the type-based template fallback is not used
            // for this node.
            this.DataObject = esiModuleTemplate;

            // The caption comes from the module entry rather than the slave.
            this.Templatename = ecMdpModuleEntry.Description;
        }

        /// <summary>
        /// Does not chain to the two-argument constructor, so CatalogType stays at its default and
        /// SetImage is not called; this node uses the slave's Name for its caption, its Description
        /// as OrderNumber, and its own icon.
        /// </summary>
        public VPEsiCatalogItem(EVPCatalogItemType module, VPEsiSlave source, bool withRevisionNumber = false)
        {
            ItemType = module;

            if (!withRevisionNumber)
            {
                Templatename = source.Name != null ? source.Name : "";
            }
            else
            {
                Templatename = string.Format("{0} [x{1:X8}]", source.Name, source.RevisionNo);
            }
            
            DeviceSource = source;
            OrderNumber = source.Description;

            this.ItemUI.ImageSource = @"/Pelnolia.Icons;component/Basic/ESI16.png";
            this.ItemUI.ExpandedImageSource = @"/Pelnolia.Icons;component/Basic/ESI16.png";
            this.ItemUI.DragImageSource = @"/Pelnolia.Icons;component/Basic/ESI16.png";
        }
        #endregion

        #region methods

        #region CatalogItemFilter
        public override bool AcceptCatalogItemFilterOption(IVPCatalogItemFilterOption catalogItemFilterOption)
        {
            // Accepted only when the option's FilterId contains this item's Id.
            return catalogItemFilterOption.FilterId.Contains(Id);
        }
        #endregion

        public override IVPBaseCatalogItemProperties CreateCatalogItemProperties()
        {
            // If the base result is not a VPBaseCatalogItemProperties, the cast gives null and
            // that null is returned.
            var properties = base.CreateCatalogItemProperties() as VPBaseCatalogItemProperties;

            // Nodes without a DeviceSource, such as the View and Folder nodes built in SubItems,
            // return the base properties unchanged.
            if (properties != null && this.DeviceSource != null)
            {
                properties.Name = this.TreeCaption;
                // A module entry selects the module-level properties; otherwise device-level
                // properties are built from the slave alone.
                properties.GeneralProperties = null != EcObject ? VPEsiCatalogItemProperties.GetEsiCatalogItemProperties(EcObject, DeviceSource) : VPEsiCatalogItemProperties.GetEsiCatalogItemProperties(DeviceSource);
            }

            return properties;
        }

        private void SetImage()
        {
            // Only Folder and ObjectItem get icons here; other types keep whatever ItemUI already
            // holds.
            switch (this.ItemType)
            {
                case EVPCatalogItemType.Folder:
                    this.ItemUI.ImageSource = @"/Pelnolia.Icons;component/Basic/EcConfiguration_16.png";
                    this.ItemUI.ExpandedImageSource = @"/Pelnolia.Icons;component/Basic/EcConfiguration_16.png";
                    this.ItemUI.DragImageSource = @"/Pelnolia.Icons;component/Basic/EcConfiguration_16.png";
                    break;
                case EVPCatalogItemType.ObjectItem:
                    this.ItemUI.ImageSource = @"/Pelnolia.Icons;component/Basic/IoComponent_16.png";
                    this.ItemUI.ExpandedImageSource = @"/Pelnolia.Icons;component/Basic/IoComponent_16.png";
                    this.ItemUI.DragImageSource = @"/Pelnolia.Icons;component/Basic/IoComponent_16.png";
                    break;
            }
        }

        #endregion
    }
}
