/*
 * Supplies the ESI device and component catalog trees and looks up ESI device definitions in them.
 * The shared Instance is created when the type is first used, and its constructor resets
 * DeviceItems to a single root folder. GetComponentFolderId replaces ComponentItems with one
 * folder for a bus slave, identified by a Guid derived from the slave's product code and revision.
 * Lookups walk these trees: FindEsiSlave searches DeviceItems four levels deep, and the component
 * lookups flatten ComponentItems two folder levels down. Each walk sets folders' IsExpanded to
 * true before reading SubItems and restores the earlier value afterwards. The two templates are
 * fetched from the catalog manager on first use and cached in static fields.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using EcCore;
using EcEniEngine;
using EcResources.Language;
using EcViewModel;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.Fieldbus.VPEtherCAT.Languages;
using System.IO.Compression;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.EsiManagement
{
    using System.Collections;
    using Pelnolia.Fieldbus.Base;

    /// <summary>
    /// Provides the ESI device and component catalog items
    /// </summary>
    public class VPEsiFileManager : IVPExternalCatalogItemManager
    {
        /// <summary>
        /// Building this instance runs GenerateCatalogItems, so EcLanguageManager.Instance.Init is
        /// called during type initialization.
        /// </summary>
        public static VPEsiFileManager Instance = new VPEsiFileManager();

        /// <summary>
        /// Fixed identifiers passed to the catalog manager to fetch the device and module
        /// templates.
        /// </summary>
        private static readonly Guid EsiDeviceGuid = new Guid("AF9A773C-AD83-4DFF-81BA-10F5C0242BF9");
        private static readonly Guid EsiModuleGuid = new Guid("1242219B-BCB0-46D5-9BAE-834089DB375C");

        /// <summary>
        /// Cache shared by all instances. It is filled by the first getter call that obtains a
        /// non-null template.
        /// </summary>
        private static IVPItemDataObject _esiModuleTemplate;

        private static IVPItemDataObject _esiDeviceTemplate;

        public const string SgdvOca01AVersionNumber = "5.04";
        public const string InverterEs3VersionNumber = "1.03.01";
        public const string Sgds7AVersionNumber = "6.01";

        public static IVPItemDataObject EsiModuleTemplate
        {
            get
            {
                // Returns null without caching while the binding or catalog manager is
                // unavailable, so a later call tries again.
                if (VPBindingManager.Instance == null || VPBindingManager.Instance.CatalogManager == null)
                    return null;
                // The result is stored only when it is non-null, because ?? asks the catalog
                // manager again whenever the cache is null.
                return _esiModuleTemplate ?? (_esiModuleTemplate = VPBindingManager.Instance.CatalogManager.GetComponentByGuid(EsiModuleGuid));
            }
        }
        public static IVPItemDataObject EsiDeviceTemplate
        {
            get
            {
                if (VPBindingManager.Instance == null || VPBindingManager.Instance.CatalogManager == null)
                    return null;
                // Unlike the module template, this one is created through CreateDeviceTemplate
                // rather than fetched by Guid.
                return _esiDeviceTemplate ?? (_esiDeviceTemplate = VPBindingManager.Instance.CatalogManager.CreateDeviceTemplate(EsiDeviceGuid));
            }
        }

        public EVPExternalCatalogItemManagerType CatalogItemManagerType
        {
            get
            {
                return EVPExternalCatalogItemManagerType.ESI;
            }
        }

        /// <summary>
        /// scanned ESI device items
        /// </summary>
        public ObservableCollection<IVPCatalogItem> DeviceItems { get; set; }

        /// <summary>
        /// scanned ESI components
        /// </summary>
        public ObservableCollection<IVPCatalogItem> ComponentItems { get; set; } = new ObservableCollection<IVPCatalogItem>();

        /// <summary>
        /// Creates a new instance of <see cref="VPEsiFileManager"/>.
        /// </summary>
        public VPEsiFileManager()
        {
            // GenerateCatalogItems replaces the ComponentItems collection created by the property
            // initializer.
            GenerateCatalogItems();
        }

        /// <summary>
        /// Generates the catalog tree
        /// </summary>
        public void GenerateCatalogItems()
        {
            // Init runs before the root folder's name is read from the same manager with GetText.
            EcLanguageManager.Instance.Init();
            // New collection objects are assigned rather than clearing the old ones, so code still
            // holding the previous collections keeps their items.
            DeviceItems = new ObservableCollection<IVPCatalogItem>();
            ComponentItems = new ObservableCollection<IVPCatalogItem>();

            var esiCatalogRoot = new VPEsiCatalogItemFolder()
            {
                ItemType = VPBaseCatalogItem.EVPCatalogItemType.Folder,
                CatalogType = VPEsiCatalogItem.EVPCatalogType.Device,
                Templatename = EcLanguageManager.Instance.GetText(813),
                ItemUI =
                    {
                        ImageSource = "/Pelnolia.Icons;component/Basic/EsiFolder_16.png",
                        ExpandedImageSource = "/Pelnolia.Icons;component/Basic/EsiFolder_16.png",
                        DragImageSource = "/Pelnolia.Icons;component/Basic/EsiFolder_16.png"
                    }
            };
            // After this call DeviceItems holds exactly one folder, and nothing below it is added
            // here.
            DeviceItems.Add(esiCatalogRoot);
        }

        /// <summary>
        /// Recreates the CatalogFolder that belongs to the specified EcSlave (must already have been read from the bus)
        /// </summary>
        /// <returns>Id of the component folder</returns>
        internal Guid GetComponentFolderId(EcSlave ecSlave)
        {
            // Afterwards ComponentItems holds at most one folder. With a null ecSlave it stays
            // empty, yet a fresh random Guid is still returned.
            ComponentItems.Clear();

            // Computed before the null check, because CreateComponentFilterGuid handles a null
            // slave itself.
            var componentFolderId = CreateComponentFilterGuid(ecSlave);
            if (ecSlave != null)
            {
                var esiCatalogFileRoot = new VPEsiCatalogItemFolder()
                {
                    ItemType = VPBaseCatalogItem.EVPCatalogItemType.Folder,
                    CatalogType = VPEsiCatalogItem.EVPCatalogType.Component,
                    Templatename = ecSlave.ToString(),
                    EcSlave = ecSlave,
                    Id = componentFolderId
                };
                ComponentItems.Add(esiCatalogFileRoot);
            }
            return componentFolderId;
        }

        #region catalog filling

        /// <summary>
        /// Produces the same Guid for every slave with the same product code and revision. The XOR
        /// of the two is hashed with MD5, which gives the 16 bytes the Guid constructor needs.
        /// Different pairs with the same XOR give the same Guid: product 5 with revision 1 and
        /// product 4 with revision 0 both XOR to 4. When no ESI definition is found, a random Guid
        /// is returned, which differs on every call.
        /// </summary>
        private Guid CreateComponentFilterGuid(EcSlave ecSlave)
        {
            if (ecSlave != null)
            {
                var esiSlave = GetEsiDefinition(ecSlave);
                if (esiSlave != null)
                {
                    using (var md5 = MD5.Create())
                    {
                        return new Guid(md5.ComputeHash(BitConverter.GetBytes((esiSlave.DeviceRow.ProductCode ^ esiSlave.DeviceRow.RevisionNo))));
                    }
                }
            }
            return Guid.NewGuid();
        }
        #endregion

        #region public members

        /// <summary>
        /// Vendor, product code and revision come from the slave's ENI configuration, so ecSlave
        /// and EniSlave must not be null. With ignoreRevision set, null is passed as the revision
        /// and any revision matches.
        /// </summary>
        internal VPEsiSlave GetEsiDefinition(EcSlave ecSlave, bool ignoreRevision = false)
        {
            var revision = ignoreRevision
                ? default(uint?) : ecSlave.EniSlave.SlaveConfig.Information.RevisionNo;

            return FindEsiSlave(ecSlave.EniSlave.SlaveConfig.Id.VendorId, ecSlave.EniSlave.SlaveConfig.Information.ProductCode, revision);
        }

        /// <summary>
        /// The uint revision converts to a non-null uint?, so the revision must match exactly.
        /// </summary>
        internal VPEsiSlave GetEsiDefinition(uint esiVendorId, uint esiProductCode, uint esiRevisionNo)
        {
            return FindEsiSlave(esiVendorId, esiProductCode, esiRevisionNo);
        }

        /// <summary>
        /// Reads the "value" entries of the "productCode" and "revisionNumber" configurations.
        /// </summary>
        internal VPEsiSlave GetEsiDefinitionForComponent(VPComponent component)
        {
            var productCode = component.ItemData.Configurations.GetValue<uint>("productCode", "value");
            var revisionNo = component.ItemData.Configurations.GetValue<uint>("revisionNumber", "value");
            return GetEsiDefinitionForComponent(productCode, revisionNo);
        }

        /// <summary>
        /// Matches OrderNumber, or Templatename when OrderNumber is null. The first match in tree
        /// order wins, and only ComponentItems is searched.
        /// </summary>
        internal VPEsiSlave GetEsiDefinitionForComponent(string componentName)
        {
            return GetSubItems<VPEsiCatalogItem>(ComponentItems)
                .FirstOrDefault(catalogItem => catalogItem.OrderNumber == componentName || (catalogItem.OrderNumber == null && catalogItem.Templatename == componentName))?.DeviceSource;
        }

        internal VPEsiSlave GetEsiDefinitionForComponent(uint productCode, uint revisionNo)
        {
            return GetSubItems<VPEsiCatalogItem>(ComponentItems)
                .FirstOrDefault(catalogItem => catalogItem.DeviceSource.DeviceRow.ProductCode == productCode && catalogItem.DeviceSource.DeviceRow.RevisionNo == revisionNo)?.DeviceSource;
        }

        internal VPEsiSlave GetEsiDefinitionForComponent(uint ecObjectModuleIdent)
        {
            return GetSubItems<VPEsiCatalogItem>(ComponentItems)
                .FirstOrDefault(catalogItem => catalogItem.EcObject.ModuleIdent == ecObjectModuleIdent)?.DeviceSource;
        }

        #endregion

        #region private members

        /// <summary>
        /// Flattens top-level folders into their child folders, then takes the T items inside
        /// those. Items sitting directly in a top-level folder are not returned.
        /// </summary>
        private IEnumerable<T> GetSubItems<T>(IEnumerable<IVPCatalogItem> itemFolders)
        {
            return itemFolders.OfType<VPEsiCatalogItemFolder>().SelectMany(GetSubItems<VPEsiCatalogItemFolder>).SelectMany(GetSubItems<T>);
        }

        /// <summary>
        /// ToList reads SubItems while the folder is expanded. A lazy query would only be
        /// enumerated after IsExpanded had been restored.
        /// </summary>
        private IEnumerable<T> GetSubItems<T>(VPEsiCatalogItemFolder item)
        {
            var tmp = item.IsExpanded;
            item.IsExpanded = true;
            var ret = item.SubItems.OfType<T>().ToList();
            item.IsExpanded = tmp;
            return ret;
        }

        /// <summary>
        /// Walks DeviceItems, their sub items, and those sub items' sub items (k). For each k it
        /// checks the items inside k's child folders and also k's direct catalog items. Returns
        /// null when nothing matches. The two outer loops stop after the current j entry when
        /// vendorFound is true. vendorFound reflects whether the last catalog item examined had the
        /// requested vendor.
        /// </summary>
        private VPEsiSlave FindEsiSlave(uint esiVendorId, uint esiProductCode, uint? esiRevisionNo)
        {
            VPEsiSlave device = null;

            bool vendorFound = false;
            foreach (var i in DeviceItems)
            {
                bool tmp = false;
                var i0 = i as IVPCatalogItemFolder;
                if (i0 != null)
                {
                    // The previous state is saved so it can be put back once this branch has been
                    // walked.
                    tmp = i0.IsExpanded;
                    i0.IsExpanded = true;
                }
                foreach (var j in i.SubItems)
                {
                    bool tmp0 = false;
                    var j0 = j as IVPCatalogItemFolder;
                    if (j0 != null)
                    {
                        tmp0 = j0.IsExpanded;
                        j0.IsExpanded = true;
                    }
                    foreach (var k in j.SubItems)
                    {
                        bool tmp1 = false;
                        var k0 = k as IVPCatalogItemFolder;
                        if (k0 != null)
                        {
                            tmp1 = k0.IsExpanded;
                            k0.IsExpanded = true;
                        }
                        foreach (var j1 in k.SubItems.OfType<VPEsiCatalogItemFolder>())
                        {
                            foreach (var item in j1.SubItems)
                            {
                                var add = item as VPEsiCatalogItem;
                                if (add == null)
                                    continue;
                                // Overwritten for every item examined, so only the most recent
                                // item decides whether the outer loops stop.
                                vendorFound =
                                    add.DeviceSource.DeviceRow.VendorRow.VendorId == esiVendorId;
                                // A null esiRevisionNo matches any revision. Otherwise vendor,
                                // product code and revision must all be equal.
                                if (add.DeviceSource.DeviceRow.ProductCode == esiProductCode &&
                                    (!esiRevisionNo.HasValue ||
                                    add.DeviceSource.DeviceRow.RevisionNo == esiRevisionNo) &&
                                    add.DeviceSource.DeviceRow.VendorRow.VendorId == esiVendorId)
                                {
                                    device = add.DeviceSource;
                                    break;
                                }
                            }
                        }

                        // Catalog items placed directly under k, rather than in a child folder,
                        // are checked the same way.
                        foreach (var j1 in k.SubItems.OfType<VPEsiCatalogItem>())
                        {
                            if (j1 != null)
                            {
                                vendorFound =
                                    j1.DeviceSource.DeviceRow.VendorRow.VendorId == esiVendorId;
                                if (j1.DeviceSource.DeviceRow.ProductCode == esiProductCode &&
                                    (!esiRevisionNo.HasValue ||
                                    j1.DeviceSource.DeviceRow.RevisionNo == esiRevisionNo) &&
                                    j1.DeviceSource.DeviceRow.VendorRow.VendorId == esiVendorId)
                                {
                                    device = j1.DeviceSource;
                                    break;
                                }
                            }
                        }
                        // Expansion states are restored innermost first, the reverse of the order
                        // they were set.
                        var k2 = k as IVPCatalogItemFolder;
                        if (k2 != null)
                        {
                            k2.IsExpanded = tmp1;
                        }
                    }
                    var j2 = j as IVPCatalogItemFolder;
                    if (j2 != null)
                    {
                        j2.IsExpanded = tmp0;
                    }
                    if (vendorFound)
                        break;
                }
                var i2 = i as IVPCatalogItemFolder;
                if (i2 != null)
                {
                    i2.IsExpanded = tmp;
                }
                if (vendorFound)
                    break;
            }
            return device;
        }
        #endregion
    }
}
