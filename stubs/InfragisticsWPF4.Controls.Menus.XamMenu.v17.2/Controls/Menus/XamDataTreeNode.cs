// Stand-in for the Infragistics XamDataTreeNode, written from its callers in this project:
// one node of a XamDataTree, over the tree view item that shows it.
namespace Infragistics.Controls.Menus
{
    using System.Windows.Controls;

    public class XamDataTreeNode
    {
        private readonly TreeViewItem _item;

        internal XamDataTreeNode(TreeViewItem item)
        {
            _item = item;
        }

        public bool HasChildren => _item.HasItems;

        public bool IsExpanded
        {
            get { return _item.IsExpanded; }
            set { _item.IsExpanded = value; }
        }
    }
}
