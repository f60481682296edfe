/*
 * Gives the stretched container style to graphical catalog items and to catalog items whose
 * ItemUI.ItemInfo.IsProtect is true. If ItemUI or ItemInfo is null, the pattern fails and the item
 * gets ItemContainerStyle.
 */
using System.Windows;
using System.Windows.Controls;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement;

namespace Pelnolia.Controls.Implementations
{
    public class VPItemContainerStyleSelector : StyleSelector
    {
        public Style ItemContainerStyle { get; set; }

        public Style ItemContainerStyleStretched { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is IVPCatalogItemGraphical || item is IVPCatalogItem {ItemUI: {ItemInfo: {IsProtect: true}}})
                return ItemContainerStyleStretched;
            return ItemContainerStyle;
        }
    }
}
