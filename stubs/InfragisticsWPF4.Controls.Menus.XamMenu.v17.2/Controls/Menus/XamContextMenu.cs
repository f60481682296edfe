// Stand-in for the Infragistics XamContextMenu, written from its callers in this project:
// a plain WPF context menu that raises ItemClicked for the menu item clicked.
namespace Infragistics.Controls.Menus
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public class XamContextMenu : ContextMenu
    {
        public XamContextMenu()
        {
            AddHandler(MenuItem.ClickEvent, new RoutedEventHandler((sender, e) =>
                ItemClicked?.Invoke(this, new ItemClickedEventArgs(e.OriginalSource as MenuItem))));
        }

        public event EventHandler<ItemClickedEventArgs> ItemClicked;
    }
}
