/*
 * Builds a catalog tree folder for one GSDML device whose children are catalog items built from
 * cached GSDML items. Children are built lazily: until the node is expanded or fully loaded,
 * SubItems returns a single placeholder item, and only after that does it build the real list once
 * and cache it in _subItems. The list is ordered category by category, and each read returns a
 * fresh copy sorted by TreeCaption. TreeCaption prefers a translation id; for a device folder it
 * otherwise resolves Templatename as a category id against the first source item's cache entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Pelnolia.Fieldbus.VPGsdmlParser.Languages;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlManagement
{
    internal class VPGsdmlCatalogItemWithSubModules : VPBaseCatalogItemFolder, IVPFieldbusCatalogItemFolder
    {
        private const string DefaultTemplateName = "@GSDML Catitem";

        #region Properties

        private ObservableCollection<IVPCatalogItem> _subItems;

        public override ObservableCollection<IVPCatalogItem> SubItems
        {
            get
            {
                // A collapsed, not fully loaded folder returns one new dummy child on every read,
                // and the real children are not built at this stage.
                if (this.IsExpanded == false && base.IsCompleteLoaded == false)
                {
                    return new ObservableCollection<IVPCatalogItem>() 
                    { 
                        new VPGsdmlCatalogItem() 
                        {
                            Templatename = DefaultTemplateName,
                            ItemType = VPBaseCatalogItem.EVPCatalogItemType.GsdmlItem     
                        }};
                }

                switch (this.ItemType)
                {
                    case EVPCatalogItemType.GsdmlDevice:
                        if (this._subItems == null)
                        {
                            this._subItems = new ObservableCollection<IVPCatalogItem>();

                            if (this.CatalogType == EVPExternalCatalogType.Fieldbus_GSDML)
                            {
                                // Picks one representative per group as decided by
                                // CategoryComparer, orders those by CategoryId, and then adds
                                // every source item with that CategoryId. All items of one
                                // category are therefore added together. If the catalog type is
                                // anything other than Fieldbus_GSDML, the cached list stays empty.
                                this.ItemSource.OfType<IVPGsdmlCacheItem>()
                                    .Distinct(new VPGsdmlCatalogItemFolder.CategoryComparer())
                                    .OrderBy(item => item.CategoryId)
                                    .ForEach(categoryId =>
                                {
                                    foreach (var source in this.ItemSource.OfType<IVPGsdmlCacheItem>().Where(source => source.CategoryId == categoryId.CategoryId).ToList())
                                    {
                                        this._subItems.Add(new VPGsdmlCatalogItem(source, VPBaseCatalogItem.EVPCatalogItemType.GsdmlItem, EVPExternalCatalogType.Unused));
                                    }
                                });
                            }
                        }

                        // The flag is reset on every read of a device folder, even when the list
                        // was already cached.
                        base.IsCompleteLoaded = false;
                        break;
                    default:
                        // Non-device folders never fill _subItems here, so they always return an
                        // empty list once past the placeholder check.
                        if (this._subItems == null)
                        {
                            this._subItems = new ObservableCollection<IVPCatalogItem>();
                            base.IsCompleteLoaded = false;
                        }

                        break;
                }

                // Returns a new sorted collection each time, so changes made to the returned
                // collection do not reach _subItems. Because OrderBy is stable, items with equal
                // captions keep their category order.
                return this._subItems.OrderBy(item => item.TreeCaption).ToObservableCollection();
            }
        }

        public IEnumerable<IVPGsdmlCacheEntry> ItemSource { get; set; }

        public IVPGsdmlCacheEntry CacheEntry { get; set; }

        public override String TreeCaption
        {
            get
            {
                if (HasTranslationId)
                {
                    return (VPFieldbusGsdmlParserLanguageManager.Instance as Pelnolia.VPSystem.VPManagement.Language.VPAbstractLanguageManager).GetText((int)TranslationId);
                }
                else
                {
                    switch (this.ItemType)
                    {
                        case EVPCatalogItemType.GsdmlDevice:
                            {
                                    // Only the first source item is consulted. Its cache entry's
                                    // Categories list is searched for an id equal to Templatename,
                                    // and the category's language-resolved Name is returned. If
                                    // nothing matches, the raw Templatename is shown.
                                    var captionProvider = this.ItemSource.FirstOrDefault() as VPGsdmlCacheItem;
                                    if (captionProvider != null)
                                    {
                                        if(captionProvider.GsdmlCacheEntry != null)
                                        {
                                            var language = captionProvider.GsdmlCacheEntry.Categories.FirstOrDefault(c => c.CategoryId == this.Templatename);
                                            if (language != null)
                                                return language.Name;
                                        }
                                    }

                                    return this.Templatename;
                            }

                        default:
                            return this.Templatename;
                    }
                }
            }
        }

        public EVPExternalCatalogType CatalogType { get; set; }
        #endregion

        #region Initialization

        /// <summary>
        /// The parameterless constructor sets the folder icon and leaves ItemType, ItemSource and
        /// CatalogType unset.
        /// </summary>
        public VPGsdmlCatalogItemWithSubModules()
        {
            base.ItemUI.ImageSource = @"/Pelnolia.Icons;component/Basic/GsdmlFolder_16.png";
            base.ItemUI.ExpandedImageSource = @"/Pelnolia.Icons;component/Basic/GsdmlFolder_16.png";
            base.ItemUI.DragImageSource = @"/Pelnolia.Icons;component/Basic/GsdmlFolder_16.png";
        }

        /// <summary>
        /// This constructor marks the item as a GsdmlDevice, which enables category grouping in
        /// SubItems and caption lookup in TreeCaption, and it replaces the folder icon with the IO
        /// component icon.
        /// </summary>
        public VPGsdmlCatalogItemWithSubModules(string templateName, EVPExternalCatalogType catalogType, IEnumerable<IVPGsdmlCacheEntry> itemSource)
        {
            this.ItemType = EVPCatalogItemType.GsdmlDevice;
            this.Templatename = templateName;
            this.CatalogType = catalogType;
            this.ItemSource = itemSource;
            
            SetImage();
        }

        private void SetImage()
        {
            base.ItemUI.ImageSource = @"/Pelnolia.Icons;component/Basic/IoComponent_16.png";
            base.ItemUI.ExpandedImageSource = @"/Pelnolia.Icons;component/Basic/IoComponent_16.png";
            base.ItemUI.DragImageSource = @"/Pelnolia.Icons;component/Basic/IoComponent_16.png";
        }
        #endregion
    }
}
