/*
 * Builds a lazily loaded catalog tree of GSD cache entries with root, vendor, family and folder
 * levels. A root gets its ItemSource and CatalogType from outside. On expansion, SubItems groups
 * the source by vendor, then each vendor by family, then each family by entry name, and gives each
 * child a filtered ItemSource and the parent's CatalogType. Until a node is expanded or loaded, it
 * reports one placeholder child of the next level so the tree can show an expander. Built children
 * are cached in _subItems, and SetImagesOfCatalogItem picks each new child's icons by its level.
 */
namespace Pelnolia.Fieldbus.VPGsdParser.Model.GsdManagement
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Pelnolia.VPSystem.VPManagement.Catalogmanagement;
    using Pelnolia.VPSystem.VPManagement.Language;

    public class VPGsdCatalogItemFolder :
        Pelnolia.VPSystem.VPManagement.Catalogmanagement.VPBaseCatalogItemFolder,
        Pelnolia.VPSystem.VPManagement.Catalogmanagement.IVPFieldbusCatalogItemFolder
    {
        /// <summary>
        /// Caption given to placeholder children, which exist only to make a node expandable.
        /// </summary>
        private const string DefaultTemplateName = "@GSD Catitem";

        /// <summary>
        /// Built once per node on the first real load and returned on every later read; a later
        /// change to ItemSource does not rebuild it.
        /// </summary>
        private ObservableCollection<IVPCatalogItem> _subItems;

        /// <summary>
        /// CatalogType starts as None, so a root must be given ConfigData or Gsd before the family
        /// and folder levels produce leaf items.
        /// </summary>
        public VPGsdCatalogItemFolder()
        {
            this.CatalogType =
                Pelnolia.VPSystem.VPManagement.Catalogmanagement.EVPExternalCatalogType.None;

            this.ItemUI.ImageSource = "/Pelnolia.Icons;component/Basic/GsdFolder_16.png";
            this.ItemUI.ExpandedImageSource =
                "/Pelnolia.Icons;component/Basic/GsdFolder_16.png";
            this.ItemUI.DragImageSource = "/Pelnolia.Icons;component/Basic/GsdFolder_16.png";
        }

        /// <summary>
        /// Entries this node groups. For the root this is the whole set; for lower levels it is a
        /// deferred query over a list snapshot of the parent's source, taken when the parent loads.
        /// </summary>
        public IEnumerable<VPGsdCacheEntry> ItemSource { get; set; }

        /// <summary>
        /// Filled by the family level for each node it creates from a kept entry.
        /// </summary>
        public VPGsdCacheEntry CacheEntry { get; set; }

        /// <summary>
        /// Works in two phases: while the node is neither expanded nor fully loaded it returns a
        /// placeholder list, and afterwards it builds or returns the cached children for its level.
        /// For example, a family node in a ConfigData catalog first reports one CustomTemplate
        /// item, and after expansion one item per distinct entry name.
        /// </summary>
        public override ObservableCollection<IVPCatalogItem> SubItems
        {
            get
            {
                //  if SubElement not yet expanded
                //  delivers the subelement group (to display the expander button)
                //  else by current element group 
                if (!this.IsExpanded && !this.IsCompleteLoaded)
                {
                    // Each placeholder has the next level's type and no ItemSource. It is a new
                    // instance on every read and is never stored in _subItems.
                    switch (this.ItemType)
                    {
                        case Pelnolia.VPSystem.VPManagement.Catalogmanagement.VPBaseCatalogItem.EVPCatalogItemType.Root:
                            return new ObservableCollection<IVPCatalogItem>
                                               {
                                                   new VPGsdCatalogItemFolder
                                                       {
                                                           Templatename =
                                                               DefaultTemplateName,
                                                           ItemType =
                                                               Pelnolia.VPSystem.VPManagement.Catalogmanagement.VPBaseCatalogItem.EVPCatalogItemType.Vendor
                                                       }
                                               };
                        case Pelnolia.VPSystem.VPManagement.Catalogmanagement.VPBaseCatalogItem.EVPCatalogItemType.Vendor:
                            return new ObservableCollection<IVPCatalogItem>
                                               {
                                                   new VPGsdCatalogItemFolder
                                                       {
                                                           Templatename =
                                                               DefaultTemplateName,
                                                           ItemType =
                                                               Pelnolia.VPSystem.VPManagement.Catalogmanagement.VPBaseCatalogItem.EVPCatalogItemType.Family
                                                       }
                                               };
                        case Pelnolia.VPSystem.VPManagement.Catalogmanagement.VPBaseCatalogItem.EVPCatalogItemType.Family:
                            // At the family level the catalog type decides the child: ConfigData
                            // families hold template leaves, and every other family holds folders.
                            if (this.CatalogType ==
                                Pelnolia.VPSystem.VPManagement.Catalogmanagement.EVPExternalCatalogType.ConfigData)
                                return new ObservableCollection<IVPCatalogItem>
                                               {
                                                   new VPGsdCatalogItem
                                                       {
                                                           Templatename =
                                                               DefaultTemplateName,
                                                           ItemType =
                                                               Pelnolia.VPSystem.VPManagement.Catalogmanagement.VPBaseCatalogItem.EVPCatalogItemType.CustomTemplate
                                                       }
                                               };
                            return new ObservableCollection<IVPCatalogItem>
                                               {
                                                   new VPGsdCatalogItemFolder
                                                       {
                                                           Templatename =
                                                               DefaultTemplateName,
                                                           ItemType =
                                                               Pelnolia.VPSystem.VPManagement.Catalogmanagement.VPBaseCatalogItem.EVPCatalogItemType.Folder
                                                       }
                                               };
                        case Pelnolia.VPSystem.VPManagement.Catalogmanagement.VPBaseCatalogItem.EVPCatalogItemType.Folder:
                            return new ObservableCollection<IVPCatalogItem>
                                               {
                                                   new VPGsdCatalogItem
                                                       {
                                                           Templatename =
                                                               DefaultTemplateName,
                                                           ItemType =
                                                               Pelnolia.VPSystem.VPManagement.Catalogmanagement.VPBaseCatalogItem.EVPCatalogItemType.Folder
                                                       }
                                               };
                        // Any other level, such as CustomTemplate, gets null here, meaning no
                        // children at all.
                        default:
                            return null;
                    }
                }

                // Reached once the node is expanded or already loaded. Each level fills _subItems
                // only while it is still null, and sets IsCompleteLoaded after filling it.
                switch (this.ItemType)
                {
                    case Pelnolia.VPSystem.VPManagement.Catalogmanagement.VPBaseCatalogItem.EVPCatalogItemType.Root:
                        {
                            // Root level: makes one vendor folder per distinct Vendor value,
                            // sorted with the default string comparison. For example, sources with
                            // vendors B, A, B give two folders, A then B, and B's ItemSource
                            // yields two entries.
                            if (this._subItems == null)
                            {
                                if (this.ItemSource != null)
                                {
                                    this._subItems = new ObservableCollection<IVPCatalogItem>();

                                    List<string> vendors = new List<string>();
                                    foreach (VPGsdCacheEntry element in this.ItemSource)
                                    {
                                        if (!vendors.Contains(element.Vendor))
                                        {
                                            vendors.Add(element.Vendor);
                                        }
                                    }

                                    vendors.Sort();

                                    foreach (string vendor in vendors)
                                    {
                                        VPGsdCatalogItemFolder group =
                                            new VPGsdCatalogItemFolder
                                                {
                                                    ItemType =
                                                        Pelnolia.VPSystem.VPManagement.Catalogmanagement.VPBaseCatalogItem.EVPCatalogItemType.Vendor,
                                                    Templatename = vendor,
                                                    CatalogType = this.CatalogType
                                                };

                                        // The filter lambda captures this per-group local, so each
                                        // vendor folder's query compares against its own vendor.
                                        string vendorSearch = vendor;
                                        // ToList copies the source when the group is built, while
                                        // Where stays deferred and runs each time the child
                                        // enumerates its ItemSource.
                                        group.ItemSource =
                                            this.ItemSource.ToList().Where(
                                                i => i.Vendor == vendorSearch);

                                        // Chooses the vendor icon through the folder overload
                                        // below.
                                        this.SetImagesOfCatalogItem(group);

                                        this._subItems.Add(group);
                                    }

                                    // Marks this node loaded, so later reads skip the placeholder
                                    // branch even while it is collapsed.
                                    this.IsCompleteLoaded = true;
                                }
                            }

                            break;
                        }

                    case Pelnolia.VPSystem.VPManagement.Catalogmanagement.VPBaseCatalogItem.EVPCatalogItemType.Vendor:
                        {
                            // Vendor level: groups the same way as the root but by Family, and
                            // also orders each family's entries by Name.
                            if (this._subItems == null)
                            {
                                if (this.ItemSource != null)
                                {
                                    this._subItems = new ObservableCollection<IVPCatalogItem>();

                                    List<string> families = new List<string>();
                                    foreach (VPGsdCacheEntry element in this.ItemSource)
                                    {
                                        if (!families.Contains(element.Family))
                                        {
                                            families.Add(element.Family);
                                        }
                                    }

                                    families.Sort();

                                    foreach (string family in families)
                                    {
                                        VPGsdCatalogItemFolder group =
                                            new VPGsdCatalogItemFolder
                                                {
                                                    ItemType =
                                                        Pelnolia.VPSystem.VPManagement.Catalogmanagement.VPBaseCatalogItem.EVPCatalogItemType.Family,
                                                    Templatename = family,
                                                    CatalogType = this.CatalogType
                                                };

                                        string familySearch = family;
                                        group.ItemSource =
                                            this.ItemSource.ToList().Where(
                                                i => i.Family == familySearch).OrderBy(
                                                    i => i.Name);

                                        this.SetImagesOfCatalogItem(group);

                                        this._subItems.Add(group);
                                    }

                                    this.IsCompleteLoaded = true;
                                }
                            }

                            break;
                        }

                    case Pelnolia.VPSystem.VPManagement.Catalogmanagement.VPBaseCatalogItem.EVPCatalogItemType.Family:
                        {
                            if (this._subItems == null)
                            {
                                if (this.ItemSource != null)
                                {
                                    this._subItems = new ObservableCollection<IVPCatalogItem>();

                                    // Family level: keeps one entry per Name. The first entry for
                                    // a name stays unless its LanguageId differs from the active
                                    // language key and a later entry matches it. With active key
                                    // 0407: X(0409) then X(0407) keeps X(0407); X(0407) then
                                    // X(0409) also keeps X(0407); if no entry matches, the first
                                    // one stays.
                                    Dictionary<string, VPGsdCacheEntry> entries =
                                        new Dictionary<string, VPGsdCacheEntry>();
                                    foreach (VPGsdCacheEntry element in this.ItemSource)
                                    {
                                        if (!entries.Keys.Contains(element.Name))
                                        {
                                            entries.Add(element.Name, element);
                                        }
                                        else
                                        {
                                            // Compares by string: the active key is turned into
                                            // text with the invariant culture and must equal the
                                            // LanguageId attribute exactly.
                                            if (
                                                entries[element.Name].LanguageId !=
                                                VPLanguageManager.Instance.ActiveLanguageKey.Key
                                                    .ToString(
                                                    System.Globalization.CultureInfo
                                                        .InvariantCulture))
                                            {
                                                if (
                                                    element.LanguageId ==
                                                    VPLanguageManager.Instance.ActiveLanguageKey
                                                        .Key.ToString(
                                                        System.Globalization.CultureInfo
                                                            .InvariantCulture))
                                                {
                                                    entries[element.Name] = element;
                                                }
                                            }
                                        }
                                    }

                                    // In a ConfigData catalog each kept entry becomes a
                                    // CustomTemplate leaf. In any other catalog it becomes a
                                    // folder node whose ItemSource is the entry's SubEntries,
                                    // which the Folder case loads in turn.
                                    if (this.CatalogType ==
                                        Pelnolia.VPSystem.VPManagement.Catalogmanagement.EVPExternalCatalogType.ConfigData)
                                    {
                                        foreach (VPGsdCacheEntry element in
                                            entries.Values)
                                        {
                                            VPGsdCatalogItem folder =
                                                new VPGsdCatalogItem
                                                    {
                                                        ItemType =
                                                            Pelnolia.VPSystem.VPManagement.Catalogmanagement.VPBaseCatalogItem.EVPCatalogItemType.CustomTemplate,
                                                        CatalogType = this.CatalogType,
                                                        CacheEntry = element,
                                                        Templatename = element.Name
                                                    };

                                            this.SetImagesOfCatalogItem(folder);

                                            this._subItems.Add(folder);
                                        }

                                        this.IsCompleteLoaded = true;
                                    }
                                    else
                                    {
                                        foreach (VPGsdCacheEntry element in
                                            entries.Values)
                                        {
                                            // The folder takes its Id from the entry and passes on
                                            // CatalogType, which the Folder case requires to be
                                            // Gsd before it lists anything.
                                            VPGsdCatalogItemFolder folder =
                                                new VPGsdCatalogItemFolder
                                                    {
                                                        ItemType =
                                                            Pelnolia.VPSystem.VPManagement.Catalogmanagement.VPBaseCatalogItem.EVPCatalogItemType.Folder,
                                                        CatalogType = this.CatalogType,
                                                        Id = element.Id,
                                                        CacheEntry = element,
                                                        Templatename = element.Name,
                                                        ItemSource = element.SubEntries
                                                    };
                                            this.SetImagesOfCatalogItem(folder);

                                            this._subItems.Add(folder);
                                        }

                                        this.IsCompleteLoaded = true;
                                    }
                                }
                            }

                            break;
                        }

                    // Folder level: _subItems is always created here, even without a Gsd catalog
                    // type. A non-Gsd folder therefore ends with an empty cached list and leaves
                    // IsCompleteLoaded unchanged.
                    case Pelnolia.VPSystem.VPManagement.Catalogmanagement.VPBaseCatalogItem.EVPCatalogItemType.Folder:
                        {
                            if (this._subItems == null)
                            {
                                this._subItems = new ObservableCollection<IVPCatalogItem>();

                                if (this.CatalogType ==
                                    Pelnolia.VPSystem.VPManagement.Catalogmanagement.EVPExternalCatalogType.Gsd)
                                {
                                    // Makes one leaf per sub-entry, in ItemSource order, with no
                                    // grouping or language choice.
                                    foreach (VPGsdCacheEntry element in this.ItemSource)
                                    {
                                        VPGsdCatalogItem archiv =
                                            new VPGsdCatalogItem
                                                {
                                                    ItemType =
                                                        Pelnolia.VPSystem.VPManagement.Catalogmanagement.VPBaseCatalogItem.EVPCatalogItemType.Folder,
                                                    CacheEntry = element,
                                                    Templatename = element.Name
                                                };
                                        this.SetImagesOfCatalogItem(archiv);

                                        this._subItems.Add(archiv);
                                    }

                                    this.IsCompleteLoaded = true;
                                }
                            }

                            break;
                        }
                }

                // Still null when ItemSource was null at the root, vendor or family level, or for
                // any other item type. The empty list returned here is not cached and
                // IsCompleteLoaded is reset, so the next read tries again, first through the
                // placeholder branch if the node is collapsed.
                if (this._subItems == null)
                {
                    this.IsCompleteLoaded = false;
                    return new ObservableCollection<IVPCatalogItem>();
                }

                return this._subItems;
            }
        }

        /// <summary>
        /// Shows Templatename, which the grouping levels set to the vendor, family or entry name.
        /// </summary>
        public override string TreeCaption
        {
            get
            {
                return this.Templatename;
            }
        }

        /// <summary>
        /// Each parent copies this to the children it builds, so the value set on the root decides
        /// which branches the family and folder levels take.
        /// </summary>
        public Pelnolia.VPSystem.VPManagement.Catalogmanagement.EVPExternalCatalogType CatalogType { get; set; }

        /// <summary>
        /// Icons for folder nodes by level: vendor and any unlisted level get the GSD folder icon,
        /// family gets the GSD icon, and folder gets the I/O folder icon.
        /// </summary>
        private void SetImagesOfCatalogItem(VPGsdCatalogItemFolder item)
        {
            switch (item.ItemType)
            {
                case Pelnolia.VPSystem.VPManagement.Catalogmanagement.VPBaseCatalogItem.EVPCatalogItemType.Vendor:
                    {
                        item.ItemUI.ImageSource =
                            "/Pelnolia.Icons;component/Basic/GsdFolder_16.png";
                        item.ItemUI.ExpandedImageSource =
                            "/Pelnolia.Icons;component/Basic/GsdFolder_16.png";
                        item.ItemUI.DragImageSource =
                            "/Pelnolia.Icons;component/Basic/GsdFolder_16.png";
                        return;
                    }
                case Pelnolia.VPSystem.VPManagement.Catalogmanagement.VPBaseCatalogItem.EVPCatalogItemType.Family:
                    {
                        item.ItemUI.ImageSource = "/Pelnolia.Icons;component/Basic/GSD16.png";
                        item.ItemUI.ExpandedImageSource = "/Pelnolia.Icons;component/Basic/GSD16.png";
                        item.ItemUI.DragImageSource = "/Pelnolia.Icons;component/Basic/GSD16.png";
                        return;
                    }
                case Pelnolia.VPSystem.VPManagement.Catalogmanagement.VPBaseCatalogItem.EVPCatalogItemType.Folder:
                    {
                        item.ItemUI.ImageSource = "/Pelnolia.Icons;component/Basic/IoFolder_16.png";
                        item.ItemUI.ExpandedImageSource =
                            "/Pelnolia.Icons;component/Basic/IoFolder_16.png";
                        item.ItemUI.DragImageSource = "/Pelnolia.Icons;component/Basic/IoFolder_16.png";
                        return;
                    }
                default:
                    {
                        item.ItemUI.ImageSource =
                            "/Pelnolia.Icons;component/Basic/GsdFolder_16.png";
                        item.ItemUI.ExpandedImageSource =
                            "/Pelnolia.Icons;component/Basic/GsdFolder_16.png";
                        item.ItemUI.DragImageSource =
                            "/Pelnolia.Icons;component/Basic/GsdFolder_16.png";
                        return;
                    }
            }
        }

        /// <summary>
        /// Icons for leaf items: CustomTemplate leaves get the configuration icon and Folder-type
        /// leaves get the I/O component icon; any other type keeps the icons it already has.
        /// </summary>
        private void SetImagesOfCatalogItem(VPGsdCatalogItem item)
        {
            switch (item.ItemType)
            {
                case Pelnolia.VPSystem.VPManagement.Catalogmanagement.VPBaseCatalogItem.EVPCatalogItemType.CustomTemplate:
                    {
                        item.ItemUI.ImageSource =
                            "/Pelnolia.Icons;component/Basic/DpConfiguration_16.png";
                        item.ItemUI.ExpandedImageSource =
                            "/Pelnolia.Icons;component/Basic/DpConfiguration_16.png";
                        item.ItemUI.DragImageSource =
                            "/Pelnolia.Icons;component/Basic/DpConfiguration_16.png";
                        return;
                    }

                case Pelnolia.VPSystem.VPManagement.Catalogmanagement.VPBaseCatalogItem.EVPCatalogItemType.Folder:
                    {
                        item.ItemUI.ImageSource = "/Pelnolia.Icons;component/Basic/IoComponent_16.png";
                        item.ItemUI.ExpandedImageSource =
                            "/Pelnolia.Icons;component/Basic/IoComponent_16.png";
                        item.ItemUI.DragImageSource = "/Pelnolia.Icons;component/Basic/IoComponent_16.png";
                        return;
                    }
            }
        }

        #region IVPFieldbusCatalogItemFolder Members

        /// <summary>
        /// Explicit implementation that reads and writes the base ItemType, so setting it through
        /// the interface changes the same level that SubItems switches on.
        /// </summary>
        Pelnolia.VPSystem.VPManagement.Catalogmanagement.VPBaseCatalogItem.EVPCatalogItemType
            Pelnolia.VPSystem.VPManagement.Catalogmanagement.IVPFieldbusCatalogItemFolder.ItemType
        {
            get
            {
                return this.ItemType;
            }
            set
            {
                this.ItemType = value;
            }
        }

        #endregion
    }
}
