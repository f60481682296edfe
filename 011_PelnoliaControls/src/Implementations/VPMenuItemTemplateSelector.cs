/*
 * Picks the submenu template or the single menu-item template for menu items, command groups and
 * commands, and returns null for anything else.
 */
using System.Windows;
using System.Windows.Controls;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;

namespace Pelnolia.Controls.Implementations
{
    public class VPMenuItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate MenuItemTemplateSingle { get; set; }
        public DataTemplate MenuItemTemplateSubItems { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is VPMenuItem menuItem)
            {
                if (menuItem.HasMenuItems)
                    return MenuItemTemplateSubItems;
                return MenuItemTemplateSingle;
            }

            // A group with no commands falls through; it gets the single template only if it is
            // also an IVPCommand, otherwise null.
            if (item is IVPCommandGroup commandItem && commandItem.HasCommands)
                return MenuItemTemplateSubItems;

            if (item is IVPCommand)
                return MenuItemTemplateSingle;

            return null;
        }
    }
}
