// Stand-in for the Infragistics XamMenu, written from its callers in this project:
// a plain WPF menu that raises ItemClicked for the menu item clicked.
namespace Infragistics.Controls.Menus
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public class XamMenu : Menu
    {
        public XamMenu()
        {
            AddHandler(MenuItem.ClickEvent, new RoutedEventHandler((sender, e) =>
                ItemClicked?.Invoke(this, new ItemClickedEventArgs(e.OriginalSource as MenuItem))));
        }

        public event EventHandler<ItemClickedEventArgs> ItemClicked;
    }
}
