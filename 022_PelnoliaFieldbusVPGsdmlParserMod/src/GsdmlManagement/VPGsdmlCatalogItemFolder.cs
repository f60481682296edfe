/*
 * Builds a lazily loaded catalog tree over cached GSDML data, one folder per level: vendor,
 * product family, order number, hardware directory, communication module and slot. Each folder
 * keeps an ItemType, a CatalogType and an ItemSource of cache entries. While the folder is
 * collapsed and not yet loaded, SubItems returns a single placeholder child so the tree view can
 * draw an expander. Once the folder is expanded, SubItems groups its ItemSource into child folders
 * or leaf items, hands each child the filtered subset it needs through the four-argument
 * constructor, and caches the result in _subItems. CatalogType picks which branch shapes and leaf
 * types are built, and TreeCaption picks what each node shows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Pelnolia.Fieldbus.VPGsdmlParser.Languages;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlManagement
{
    /// <summary>
    /// Base Folder for <see cref="VPGsdmlCatalogItemFolder"/>.
    /// </summary>
    internal class VPGsdmlCatalogItemFolder : VPBaseCatalogItemFolder, IVPFieldbusCatalogItemFolder
    {
        #region private member

        /// <summary>
        /// Constant for the default templatename.
        /// </summary>
        private const String DefaultTemplateName = "@GSDML Catitem";

        /// <summary>
        /// Private member for SubItems.
        /// </summary>
        private ObservableCollection<IVPCatalogItem> _subItems;

        #endregion

        #region internal classes

        /// <summary>
        /// Internal class for comparing two IVPGsdmlCacheEntry by DeviceId.
        /// </summary>
        internal class DeviceIdComparer : EqualityComparer<IVPGsdmlCacheEntry>
        {
            /// <summary>
            /// The null-conditional access makes a null entry compare equal to an entry whose
            /// DeviceId is null, and two null entries compare equal.
            /// </summary>
            public override bool Equals(IVPGsdmlCacheEntry x, IVPGsdmlCacheEntry y)
            {
                return x?.DeviceId == y?.DeviceId;
            }

            /// <summary>
            /// Every non-null entry hashes to 1, so hash-based callers such as Distinct put all
            /// entries in one bucket and decide duplicates by Equals alone. Any other hash would
            /// have to give equal values for equal DeviceIds.
            /// </summary>
            public override int GetHashCode(IVPGsdmlCacheEntry obj)
            {
                return obj != null ? 1 : 0;
            }
        }

        /// <summary>
        /// Internal class for comparing two IVPGsdmlCacheEntry by Vendor.
        /// </summary>
        internal class VendorComparer : EqualityComparer<IVPGsdmlCacheEntry>
        {
            /// <summary>
            /// Used by the ROOT case of SubItems, where Distinct keeps the first entry seen for
            /// each vendor and that entry stands for the whole vendor group.
            /// </summary>
            public override bool Equals(IVPGsdmlCacheEntry x, IVPGsdmlCacheEntry y)
            {
                return x?.Vendor == y?.Vendor;
            }

            /// <summary>
            /// Constant hash for non-null entries, so Distinct groups by the Vendor comparison in
            /// Equals only.
            /// </summary>
            public override int GetHashCode(IVPGsdmlCacheEntry obj)
            {
                return obj != null ? 1 : 0;
            }
        }

        /// <summary>
        /// Internal class for comparing two IVPGsdmlCacheEntry by Product Family.
        /// </summary>
        internal class ProductFamilyComparer : EqualityComparer<IVPGsdmlCacheEntry>
        {
            /// <summary>
            /// Used by the FB case of SubItems to keep one representative entry per product family;
            /// a null family matches other null families.
            /// </summary>
            public override bool Equals(IVPGsdmlCacheEntry x, IVPGsdmlCacheEntry y)
            {
                return x?.ProductFamily == y?.ProductFamily;
            }

            /// <summary>
            /// Constant hash for non-null entries, so Distinct groups by the ProductFamily
            /// comparison in Equals only.
            /// </summary>
            public override int GetHashCode(IVPGsdmlCacheEntry obj)
            {
                return obj != null ? 1 : 0;
            }
        }

        /// <summary>
        /// Internal class for comparing two IVPGsdmlCacheItem by Category.
        /// </summary>
        internal class CategoryComparer : EqualityComparer<IVPGsdmlCacheItem>
        {
            /// <summary>
            /// Used by the COMMUNICATIONMODULE case of SubItems to get one representative item per
            /// CategoryId. Items with a null CategoryId form one group.
            /// </summary>
            public override bool Equals(IVPGsdmlCacheItem x, IVPGsdmlCacheItem y)
            {
                return x?.CategoryId == y?.CategoryId;
            }

            /// <summary>
            /// Constant hash for non-null items, so Distinct groups by the CategoryId comparison in
            /// Equals only.
            /// </summary>
            public override int GetHashCode(IVPGsdmlCacheItem obj)
            {
                return obj != null ? 1 : 0;
            }
        }
        #endregion

        #region public member

        /// <summary>
        /// Getter for dependending subitems.
        /// </summary>
        public override ObservableCollection<IVPCatalogItem> SubItems
        {
            // Has two modes: a cheap placeholder list while the folder is collapsed and unloaded,
            // and the real grouped children after that. The real branch also sets
            // IsCompleteLoaded, which makes later collapsed reads take the real branch too.
            get
            {
                //if item is collapsed and is not complete loaded, only return a empty folder item for build up the tree view.
                if (!IsExpanded && !IsCompleteLoaded)
                {
                    // Each placeholder carries the ItemType of the level below, for example ROOT
                    // gives an FB placeholder and FB gives an ADDRESSMAP placeholder. The list is
                    // created on every read and never stored in _subItems, so the first expansion
                    // still builds the real children.
                    switch (ItemType)
                    {
                        case EVPCatalogItemType.ROOT:
                            return new ObservableCollection<IVPCatalogItem>
                                     {
                                         new VPGsdmlCatalogItemFolder
                                             {
                                                 Templatename = DefaultTemplateName,
                                                 ItemType = EVPCatalogItemType.FB,
                                             },
                                     };
                        case EVPCatalogItemType.FB:
                            return new ObservableCollection<IVPCatalogItem>
                                     {
                                         new VPGsdmlCatalogItemFolder
                                             {
                                                 Templatename = DefaultTemplateName,
                                                 ItemType = EVPCatalogItemType.ADDRESSMAP,
                                             },
                                     };
                        case EVPCatalogItemType.ADDRESSMAP:
                            // In the single catalog, an address map's real children include SLAVE
                            // leaf items, so the placeholder is a leaf item rather than a folder.
                            if (CatalogType == EVPExternalCatalogType.GsdmlSingleCatalog)
                            {
                                return new ObservableCollection<IVPCatalogItem>
                                         {
                                             new VPGsdmlCatalogItem
                                                 {
                                                     Templatename = DefaultTemplateName,
                                                     ItemType = EVPCatalogItemType.SLAVE
                                                 }
                                         };
                            }
                            else
                            {
                                return new ObservableCollection<IVPCatalogItem>
                                         {
                                             new VPGsdmlCatalogItemFolder
                                                 {
                                                     Templatename = DefaultTemplateName,
                                                     ItemType = EVPCatalogItemType.SLAVE,
                                                 },
                                         };
                            }
                        case EVPCatalogItemType.SLAVE:
                            return new ObservableCollection<IVPCatalogItem>
                                     {
                                         new VPGsdmlCatalogItemFolder
                                             {
                                                 Templatename = DefaultTemplateName,
                                                 ItemType = EVPCatalogItemType.COMMUNICATIONMODULE
                                             }
                                     };
                        // A hardware directory's placeholder is a SLAVE folder.
                        case EVPCatalogItemType.HWDIR:
                            return new ObservableCollection<IVPCatalogItem>
                                     {
                                         new VPGsdmlCatalogItemFolder
                                             {
                                                 Templatename = DefaultTemplateName,
                                                 ItemType = EVPCatalogItemType.SLAVE
                                             }
                                     };
                        case EVPCatalogItemType.COMMUNICATIONMODULE:
                            return new ObservableCollection<IVPCatalogItem>
                                     {
                                         new VPGsdmlCatalogItemFolder
                                             {
                                                 Templatename = DefaultTemplateName,
                                                 ItemType = EVPCatalogItemType.SLOT
                                             }
                                     };
                        // MOD_DIR and SLOT placeholders are leaf items of the same type, which end
                        // the placeholder chain at these levels.
                        case EVPCatalogItemType.MOD_DIR:
                            return new ObservableCollection<IVPCatalogItem>
                                     {
                                         new VPGsdmlCatalogItem
                                             {
                                                 Templatename = DefaultTemplateName,
                                                 ItemType = EVPCatalogItemType.MOD_DIR
                                             }
                                     };
                        case EVPCatalogItemType.SLOT:
                            return new ObservableCollection<IVPCatalogItem>
                                     {
                                         new VPGsdmlCatalogItem
                                             {
                                                 Templatename = DefaultTemplateName,
                                                 ItemType = EVPCatalogItemType.SLOT
                                             }
                                     };
                        // Item types with no case here give null instead of a list while the
                        // folder is collapsed and unloaded.
                        default:
                            return null;
                    }
                }
                else
                {
                    switch (ItemType)
                    {
                        case EVPCatalogItemType.ROOT:
                            // The root builds its vendor folders once; later reads go straight to
                            // the sort and return below.
                            if (_subItems == null)
                            {
                                _subItems = new ObservableCollection<IVPCatalogItem>();

                                // Creates one FB folder per distinct vendor, in vendor order, and
                                // gives each only that vendor's entries. For example, vendors B,
                                // A, B yield folder A with 1 entry and folder B with 2. The Where
                                // query is deferred, so the child re-filters this source each time
                                // it enumerates it.
                                ItemSource.Distinct(new VendorComparer()).OrderBy(item => item.Vendor).ForEach(
                                    vendor => _subItems.Add(new VPGsdmlCatalogItemFolder(EVPCatalogItemType.FB, vendor.Vendor, CatalogType, ItemSource.Where(source => source.Vendor == vendor.Vendor))
                                                                {
                                                                    CatalogItemFolderType =
                                                                        EVPCatalogItemFolderTypes.Vendor
                                                                }));
                            }
                            // Marks the folder as loaded, so later reads skip the placeholder
                            // branch even when the folder is collapsed.
                            IsCompleteLoaded = true;
                            break;

                        case EVPCatalogItemType.FB:
                            if (_subItems == null)
                            {
                                _subItems = new ObservableCollection<IVPCatalogItem>();

                                // Same grouping one level down: one ADDRESSMAP folder per distinct
                                // product family, each holding the entries of that family.
                                ItemSource.Distinct(new ProductFamilyComparer()).OrderBy(item => item.ProductFamily).ForEach(
                                    productFamily => _subItems.Add(new VPGsdmlCatalogItemFolder(EVPCatalogItemType.ADDRESSMAP, productFamily.ProductFamily, CatalogType, ItemSource.Where(source => source.ProductFamily == productFamily.ProductFamily))
                                                                       {
                                                                           CatalogItemFolderType =
                                                                               EVPCatalogItemFolderTypes.Vendor
                                                                       }));
                            }
                            IsCompleteLoaded = true;
                            break;

                        case EVPCatalogItemType.ADDRESSMAP:
                            if (_subItems == null)
                            {
                                _subItems = new ObservableCollection<IVPCatalogItem>();

                                // The address map groups the sub-items of its entries by order
                                // number; how each group is shown depends on the catalog type.
                                IEnumerable<IVPGsdmlCacheEntry> entries = ItemSource;

                                switch (CatalogType)
                                {
                                    case EVPExternalCatalogType.GsdmlSingleCatalog:
                                        {
                                            // For each entry, collects its distinct order numbers
                                            // and looks at the sub-items sharing each one. With
                                            // sub-items A1, A1 and B2, the result is a HWDIR
                                            // folder "A1" holding two devices and a SLAVE leaf
                                            // captioned "B2 - name".
                                            entries.ForEach(item => item.SubCacheItems.Select(cacheItem => cacheItem.OrderNumber).Distinct().ToList().ForEach(
                                                orderNumber =>
                                                    {
                                                        var devices =
                                                            item.SubCacheItems.Where(cacheItem => cacheItem.OrderNumber == orderNumber).ToList();
                                                        if (devices.Count == 1)
                                                        {
                                                            var device = devices.First();
                                                            // Writes the prefixed name back onto the cache item
                                                            // itself, so the caption shown for the leaf includes
                                                            // the order number.
                                                            device.Name = $"{device.OrderNumber} - {device.Name}";
                                                            _subItems.Add(
                                                                new VPGsdmlCatalogItem(device, EVPCatalogItemType.SLAVE,
                                                                                       CatalogType)
                                                                    {
                                                                        Id = device
                                                                                      .CacheEntryId
                                                                    });
                                                        }
                                                        else
                                                        {
                                                            // Several devices share this order number, so they
                                                            // are grouped under a hardware-directory folder
                                                            // captioned by the order number.
                                                            _subItems.Add(new VPGsdmlCatalogItemFolder(
                                                                              EVPCatalogItemType.HWDIR, orderNumber, CatalogType, devices)
                                                                              {
                                                                                  CatalogItemFolderType =
                                                                                      EVPCatalogItemFolderTypes.Hwdir
                                                                              });
                                                        }
                                                    }));
                                        }
                                        break;
                                    case EVPExternalCatalogType.GsdmlMultiCatalog:
                                        {
                                            // The multi catalog skips entries that have no
                                            // sub-entries. A lone device per order number becomes
                                            // a COMMUNICATIONMODULE folder over its own sub-items,
                                            // with Id set to its cache entry id.
                                            entries.Where(item => item.HasSubEntries).ForEach(item =>
                                                                                                  item.SubCacheItems.Select(cacheItem => cacheItem.OrderNumber).Distinct().ToList().ForEach(
                                                                                                      orderNumber =>
                                                                                                          {
                                                                                                              var devices =
                                                                                                                  item.SubCacheItems.Where(cacheItem => cacheItem.OrderNumber == orderNumber).ToList();
                                                                                                              if (devices.Count == 1)
                                                                                                              {
                                                                                                                  var device = devices.First();
                                                                                                                  device.Name = $"{device.OrderNumber} - {device.Name}";
                                                                                                                  _subItems.Add(
                                                                                                                      new VPGsdmlCatalogItemFolder(EVPCatalogItemType.COMMUNICATIONMODULE, device.Name, CatalogType, device.SubCacheItems)
                                                                                                                          {Id = device.CacheEntryId});
                                                                                                              }
                                                                                                              else
                                                                                                              {
                                                                                                                  // When several devices share an order number, only
                                                                                                                  // those with sub-entries go into the HWDIR folder.
                                                                                                                  // If none has sub-entries, that order number adds no
                                                                                                                  // child.
                                                                                                                  if (devices.Any(device => device.HasSubEntries))
                                                                                                                  {
                                                                                                                      _subItems.Add(new VPGsdmlCatalogItemFolder(EVPCatalogItemType.HWDIR, orderNumber, CatalogType, devices.Where(device => device.HasSubEntries)) { CatalogItemFolderType = EVPCatalogItemFolderTypes.Hwdir });
                                                                                                                  }
                                                                                                              }
                                                                                                          }));
                                        }
                                        break;
                                }
                            }
                            // Set even when neither catalog type matched and no children were
                            // added.
                            IsCompleteLoaded = true;
                            break;

                        case EVPCatalogItemType.HWDIR:
                            // A hardware directory turns each item of its source into a child.
                            // Devices become device nodes and any other item type nests as a
                            // further HWDIR folder captioned by its order number.
                            if (_subItems == null)
                            {
                                _subItems = new ObservableCollection<IVPCatalogItem>();
                                switch (CatalogType)
                                {
                                    case EVPExternalCatalogType.GsdmlSingleCatalog:
                                        {
                                            // In the single catalog every device becomes a SLAVE
                                            // leaf whose Id is its cache entry id.
                                            ItemSource.ForEach(item =>
                                                                   {
                                                                       switch (item.ItemType)
                                                                       {
                                                                           case EVPGsdmlCacheItemTypes.GsdmlDevice:
                                                                               _subItems.Add(
                                                                                   new VPGsdmlCatalogItem(item, EVPCatalogItemType.SLAVE,
                                                                                                          CatalogType)
                                                                                       {
                                                                                           Id = item
                                                                                               .CacheEntryId
                                                                                       });
                                                                               break;
                                                                           default:
                                                                               _subItems.Add(new VPGsdmlCatalogItemFolder(
                                                                                                 EVPCatalogItemType.HWDIR, item.OrderNumber,
                                                                                                 CatalogType,
                                                                                                 item.SubCacheItems)
                                                                                                 {
                                                                                                     CatalogItemFolderType =
                                                                                                         EVPCatalogItemFolderTypes.Hwdir
                                                                                                 });
                                                                               break;
                                                                       }
                                                                   });
                                        }
                                        break;
                                    case EVPExternalCatalogType.GsdmlMultiCatalog:
                                        {
                                            // In the multi catalog a device becomes a
                                            // COMMUNICATIONMODULE folder named by the device and
                                            // holding its sub-items. Devices without sub-entries
                                            // are left out.
                                            ItemSource.ForEach(item =>
                                                                   {
                                                                       switch (item.ItemType)
                                                                       {
                                                                           case EVPGsdmlCacheItemTypes.GsdmlDevice:
                                                                               if (item.HasSubEntries)
                                                                               {
                                                                                   _subItems.Add(
                                                                                       new VPGsdmlCatalogItemFolder(EVPCatalogItemType.COMMUNICATIONMODULE, item.Name, CatalogType,
                                                                                                                    item.SubCacheItems)
                                                                                           {Id = item.CacheEntryId});
                                                                               }
                                                                               break;
                                                                           default:
                                                                               _subItems.Add(new VPGsdmlCatalogItemFolder(EVPCatalogItemType.HWDIR, item.OrderNumber, CatalogType,
                                                                                                                          item.SubCacheItems) { CatalogItemFolderType = EVPCatalogItemFolderTypes.Hwdir });
                                                                               break;
                                                                       }
                                                                   });
                                        }
                                        break;
                                }
                            }
                            IsCompleteLoaded = true;
                            break;

                        case EVPCatalogItemType.COMMUNICATIONMODULE:
                            // Only the multi catalog fills a communication module; otherwise
                            // _subItems stays empty and IsCompleteLoaded is left unchanged. No
                            // IsCompleteLoaded assignment follows this case, so the flag keeps the
                            // value the category loop leaves behind.
                            if (_subItems == null)
                            {
                                _subItems = new ObservableCollection<IVPCatalogItem>();

                                if (CatalogType == EVPExternalCatalogType.GsdmlMultiCatalog)
                                {
                                    // OfType drops any source entries that are not cache items, so
                                    // only those take part in the category grouping.
                                    IEnumerable<IVPGsdmlCacheItem> cacheItems = ItemSource.OfType<IVPGsdmlCacheItem>();

                                    // Visits one representative per CategoryId in ascending order
                                    // and gathers every item of that category. A lone item with
                                    // sub-entries becomes a submodule node, a lone item without
                                    // them becomes a SLOT leaf, and a category with several items
                                    // becomes a SLOT folder.
                                    cacheItems.Distinct(new CategoryComparer()).OrderBy(item => item.CategoryId).ForEach(
                                        categoryId =>
                                            {
                                                List<IVPGsdmlCacheItem> devices =
                                                    ItemSource.OfType<IVPGsdmlCacheItem>().Where(source => source.CategoryId == categoryId.CategoryId)
                                                              .ToList();
                                                if (devices.Count == 1)
                                                {
                                                    if (devices.First().HasSubEntries)
                                                    {
                                                        _subItems.Add(new VPGsdmlCatalogItemWithSubModules(devices.First().Name, EVPExternalCatalogType.GsdmlMultiCatalog, devices.First().SubCacheItems));
                                                        // The flag is overwritten for each category, so the
                                                        // last category in CategoryId order decides its
                                                        // final value. For example, category A with two
                                                        // items and then category B with one plain item ends
                                                        // with true.
                                                        IsCompleteLoaded = false;
                                                    }
                                                    else
                                                    {
                                                        _subItems.Add(new VPGsdmlCatalogItem(devices.First(), EVPCatalogItemType.SLOT, CatalogType));
                                                        IsCompleteLoaded = true;
                                                    }
                                                }
                                                else
                                                {
                                                    _subItems.Add(
                                                        new VPGsdmlCatalogItemFolder(EVPCatalogItemType.SLOT,
                                                                                     string.IsNullOrEmpty(categoryId.CategoryId)
                                                                                         ? VPFieldbusGsdmlParserLanguageManager.Instance.GetText(62500100, "@Module")
                                                                                         : categoryId.CategoryId, CatalogType, devices));
                                                    IsCompleteLoaded = false;
                                                }
                                            });
                                }
                            }
                            break;

                        case EVPCatalogItemType.MOD_DIR:
                            // In the multi catalog each source entry becomes a MOD_DIR leaf and
                            // the folder counts as loaded. In the single catalog the list stays
                            // empty and the flag is unchanged.
                            if (_subItems == null)
                            {
                                _subItems = new ObservableCollection<IVPCatalogItem>();
                                if (CatalogType == EVPExternalCatalogType.GsdmlMultiCatalog)
                                {
                                    ItemSource.ForEach(source =>
                                                           {
                                                               _subItems.Add(
                                                                   new VPGsdmlCatalogItem(source, EVPCatalogItemType.MOD_DIR, CatalogType));
                                                           }
                                                       );
                                    IsCompleteLoaded = true;
                                }
                            }
                            break;

                        case EVPCatalogItemType.SLOT:
                            // In the multi catalog each source entry becomes a SLOT leaf and the
                            // folder counts as loaded. In the single catalog the list stays empty
                            // and the flag is unchanged.
                            if (_subItems == null)
                            {
                                _subItems = new ObservableCollection<IVPCatalogItem>();
                                if (CatalogType == EVPExternalCatalogType.GsdmlMultiCatalog)
                                {
                                    ItemSource.ForEach(source =>
                                                           {
                                                               _subItems.Add(new VPGsdmlCatalogItem(source, EVPCatalogItemType.SLOT, CatalogType));
                                                           }
                                        );
                                    IsCompleteLoaded = true;
                                }
                            }
                            break;
                    }

                    // Every listed case assigns _subItems, so this only applies to item types
                    // without a case. They get an empty list and are marked as not loaded.
                    if (_subItems == null)
                    {
                        _subItems = new ObservableCollection<IVPCatalogItem>();
                        IsCompleteLoaded = false;
                    }
                    // The display order is always by TreeCaption, whatever order the children were
                    // added in. The sorted sequence is rebuilt from _subItems on every read.
                    return _subItems.OrderBy(item => item.TreeCaption).ToObservableCollection();
                }
            }
        }

        /// <summary>
        /// The cache entries this folder groups. The four-argument constructor sets it, often to a
        /// deferred Where query over the parent's source. The parameterless constructor leaves it
        /// unset.
        /// </summary>
        public IEnumerable<IVPGsdmlCacheEntry> ItemSource { get; set; }

        public IVPGsdmlCacheEntry CacheEntry { get; set; }

        /// <summary>
        /// Getter for displayed name that is shown in catalogbrowser.
        /// </summary>
        public override String TreeCaption
        {
            // Picks the caption in priority order: translated text, then category name for slot
            // folders, then the template name.
            get
            {
                if (HasTranslationId)
                {
                    // TranslationId is cast to Int32 for the language lookup; no fallback text is
                    // passed here.
                    return VPFieldbusGsdmlParserLanguageManager.Instance.GetText((Int32)TranslationId);
                }

                switch (ItemType)
                {
                    // A slot folder's template name holds a CategoryId, set by the
                    // COMMUNICATIONMODULE case of SubItems. The caption resolves it through the
                    // category list of the cache entry that owns the first item.
                    case EVPCatalogItemType.SLOT:
                        {
                            String templateName = Templatename;
                            // ItemSource is null for folders built with the parameterless
                            // constructor, such as placeholders.
                            var cacheItem = ItemSource?.FirstOrDefault() as VPGsdmlCacheItem;

                            if (cacheItem?.GsdmlCacheEntry != null)
                            {
                                // The first category whose id equals the template name wins; if
                                // none matches, the raw template name is shown.
                                VPGsdmlCacheModuleCategory category = cacheItem.GsdmlCacheEntry.Categories.FirstOrDefault(c => c.CategoryId == Templatename);
                                if (category != null)
                                {
                                    return category.Name;
                                }
                            }
                            return templateName;
                        }
                    default:
                        return Templatename;
                }
            }
        }

        /// <summary>
        /// Chooses between the single-catalog and multi-catalog branches in SubItems. Every child
        /// built by the four-argument constructor receives the parent's value, so a whole subtree
        /// shares it; placeholders never set it.
        /// </summary>
        public EVPExternalCatalogType CatalogType { get; set; }

        #endregion

        #region ctor

        /// <summary>
        /// Standard ctor for create a new catalog item folder.
        /// </summary>
        public VPGsdmlCatalogItemFolder()
        {
            // Only placeholders use this constructor, and an object initializer sets ItemType
            // after the constructor body runs. That is why the folder icon is fixed here rather
            // than chosen by SetImage.
            ItemUI.ImageSource = "/Pelnolia.Icons;component/Basic/GsdmlFolder_16.png";
            ItemUI.ExpandedImageSource = "/Pelnolia.Icons;component/Basic/GsdmlFolder_16.png";
            ItemUI.DragImageSource = ItemUI.ImageSource;
        }

        /// <summary>
        /// Public ctor.
        /// </summary>
        /// <param name="itemType">Itemtype.</param>
        /// <param name="templateName">Templatename.</param>
        /// <param name="catalogType">SingleGsdmlCatalog / MultiGsdmlCatalog</param>
        /// <param name="itemSource">Cachedata</param>
        public VPGsdmlCatalogItemFolder(EVPCatalogItemType itemType, String templateName, EVPExternalCatalogType catalogType, IEnumerable<IVPGsdmlCacheEntry> itemSource)
        {
            // ItemType must be assigned before SetImage runs, because SetImage picks the icon from
            // it.
            ItemType = itemType;
            Templatename = templateName;
            CatalogType = catalogType;
            ItemSource = itemSource;

            // Set Image
            SetImage();
        }

        /// <summary>
        /// Maps ItemType to one icon used for the normal, expanded and drag images: a device icon
        /// for SLAVE and COMMUNICATIONMODULE, an IO folder icon for SLOT, and the folder icon for
        /// all other types.
        /// </summary>
        private void SetImage()
        {
            switch (ItemType)
            {
                case EVPCatalogItemType.FB:
                case EVPCatalogItemType.ADDRESSMAP:
                case EVPCatalogItemType.HWDIR:
                    ItemUI.ImageSource = "/Pelnolia.Icons;component/Basic/GsdmlFolder_16.png";
                    ItemUI.ExpandedImageSource = "/Pelnolia.Icons;component/Basic/GsdmlFolder_16.png";
                    ItemUI.DragImageSource = "/Pelnolia.Icons;component/Basic/GsdmlFolder_16.png";
                    break;
                case EVPCatalogItemType.SLAVE:
                case EVPCatalogItemType.COMMUNICATIONMODULE:
                    ItemUI.ImageSource = "/Pelnolia.Icons;component/Basic/GSDML16.png";
                    ItemUI.ExpandedImageSource = "/Pelnolia.Icons;component/Basic/GSDML16.png";
                    ItemUI.DragImageSource = "/Pelnolia.Icons;component/Basic/GSDML16.png";
                    break;
                case EVPCatalogItemType.SLOT:
                    ItemUI.ImageSource = "/Pelnolia.Icons;component/Basic/IoFolder_16.png";
                    ItemUI.ExpandedImageSource = "/Pelnolia.Icons;component/Basic/IoFolder_16.png";
                    ItemUI.DragImageSource = "/Pelnolia.Icons;component/Basic/IoFolder_16.png";
                    break;
                default:
                    ItemUI.ImageSource = "/Pelnolia.Icons;component/Basic/GsdmlFolder_16.png";
                    ItemUI.ExpandedImageSource = "/Pelnolia.Icons;component/Basic/GsdmlFolder_16.png";
                    ItemUI.DragImageSource = "/Pelnolia.Icons;component/Basic/GsdmlFolder_16.png";
                    break;
            }
        }

        #endregion

        #region IVPFieldbusCatalogItemFolder Members

        /// <summary>
        /// Explicit interface implementation that reads and writes the base ItemType, so code using
        /// the interface and code using the class see the same value.
        /// </summary>
        EVPCatalogItemType IVPFieldbusCatalogItemFolder.ItemType
        {
            get { return base.ItemType; }
            set { base.ItemType = value; }
        }
        #endregion
    }
}
