/*
 * Chooses a style for main menu item containers. Items whose view model is a separator get the
 * "menuSeparatorStyle" resource, and every other item gets null, so it keeps its default style.
 * The resource is found once through the container's resource lookup and then reused from a static
 * field.
 */
using System.Windows;
using System.Windows.Controls;
using EcResources;
using EcViewModel;
using Logger = EcResources.Logger;

namespace EcView
{
    /// <summary>
    /// style selector used by MainMenu
    /// </summary>
    public class MenuSeparatorStyleSelector : StyleSelector
    {
        /// <summary>
        /// Shared by all instances and never cleared, so the first style found is used for every
        /// later separator.
        /// </summary>
        private static Style _cachedStyle;

        private Style GetSeparatorStyle(DependencyObject container)
        {
            if (_cachedStyle != null)
                return _cachedStyle;

            if (Logger.InternalError.AssertArgument(container != null, "GetSeparatorStyle: container is null!"))
                return null;

            var unknownStyle = ((FrameworkElement)container).TryFindResource("menuSeparatorStyle");
            // If the resource is not found, nothing is cached and the next call searches again.
            if (unknownStyle == null)
                return null;

            _cachedStyle = (Style)unknownStyle;
            return _cachedStyle;
        }
        /// <summary>
        /// the main entry point
        /// </summary>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            var menuItem = item as MenuItemViewModel;
            return (menuItem != null && menuItem.IsSeperator) ? GetSeparatorStyle(container) : null;
        }
    }
}
