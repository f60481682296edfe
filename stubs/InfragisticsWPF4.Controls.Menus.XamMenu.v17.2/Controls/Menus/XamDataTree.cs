// Stand-in for the Infragistics XamDataTree, written from its callers in this project:
// a plain WPF tree view whose ActiveNode is the node of the selected item.
namespace Infragistics.Controls.Menus
{
    using System.Windows;
    using System.Windows.Controls;

    public class XamDataTree : TreeView
    {
        public static readonly DependencyProperty ActiveDataItemProperty = DependencyProperty.Register("ActiveDataItem", typeof(object), typeof(XamDataTree),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>The data item of the selected node; it follows the selection.</summary>
        public object ActiveDataItem
        {
            get { return GetValue(ActiveDataItemProperty); }
            set { SetValue(ActiveDataItemProperty, value); }
        }

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            base.OnSelectedItemChanged(e);
            SetCurrentValue(ActiveDataItemProperty, e.NewValue);
        }

        /// <summary>The node of the selected item; null while nothing is selected.</summary>
        public XamDataTreeNode ActiveNode
        {
            get
            {
                TreeViewItem container = FindContainer(this, SelectedItem);
                return container == null ? null : new XamDataTreeNode(container);
            }
        }

        private static TreeViewItem FindContainer(ItemsControl parent, object item)
        {
            if (item == null)
                return null;
            if (parent.ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem container)
                return container;
            foreach (object child in parent.Items)
            {
                if (parent.ItemContainerGenerator.ContainerFromItem(child) is TreeViewItem childContainer
                    && FindContainer(childContainer, item) is TreeViewItem found)
                    return found;
            }
            return null;
        }
    }
}
