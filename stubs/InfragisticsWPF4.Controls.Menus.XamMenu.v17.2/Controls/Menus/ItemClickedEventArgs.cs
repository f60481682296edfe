// Stand-in for the Infragistics menus' ItemClickedEventArgs, written from its callers in this
// project: names the menu item that was clicked.
namespace Infragistics.Controls.Menus
{
    using System;
    using System.Windows.Controls;

    public class ItemClickedEventArgs : EventArgs
    {
        public ItemClickedEventArgs(MenuItem item)
        {
            Item = item;
        }

        public MenuItem Item { get; }
    }
}
