/*
 * Chooses a tree-node template for catalog items by the interface they implement. Plain items that
 * link an external file get an image thumbnail, and everything else gets PrimitiveNodeTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement;


namespace Pelnolia.Controls.Implementations
{
    public class VPNodeTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// The getter is private: the template can be set from XAML but is read only by
        /// SelectTemplate.
        /// </summary>
        public DataTemplate HmiLibraryFolderTemplate { private get; set; }
        public DataTemplate FolderNodeTemplate { get; set; }
        public DataTemplate FieldbusFolderNodeTemplate { get; set; }

        public DataTemplate PrimitiveNodeTemplate { get; set; }
        public DataTemplate ImageThumbnailNodeTemplate { get; set; }
        public DataTemplate SVGThumbnailNodeTemplate { get; set; }
        public DataTemplate HmiLibraryItemTemplate { get; set; }
        
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is IVPCatalogItem catalogObj)
            {
                // Cases are tried in order, so an item implementing several of these interfaces
                // gets the first match. A specific interface must stay above any broader one it
                // extends, or the broader case would win.
                switch (catalogObj)
                {
                    case IVPCatalogItemFolderHmiLibrary _:
                        return HmiLibraryFolderTemplate;
                    case IVPFieldbusCatalogItemFolder _:
                        return FieldbusFolderNodeTemplate;
                    case IVPCatalogItemFolder _:
                        return FolderNodeTemplate;
                    case IVPCatalogItemHmiLibrary _:
                    case IVPCatalogItemHMIGraphic _:
                        return HmiLibraryItemTemplate;
                    case IVPCatalogItemHMI _:
                        return SVGThumbnailNodeTemplate;
                    default:
                        {
                            var pic = catalogObj.ItemUI;
                            if (pic != null && !string.IsNullOrEmpty(pic.ExternalFileLink))
                                return ImageThumbnailNodeTemplate;
                            // Items with no ItemUI or no file link leave the switch and get
                            // PrimitiveNodeTemplate.
                            break;
                        }
                }
            }
            return PrimitiveNodeTemplate;
        }
    }
}
