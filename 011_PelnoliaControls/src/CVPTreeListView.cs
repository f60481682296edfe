/*
 * A tree view that carries a GridViewColumnCollection and a column-reorder flag for its template
 * to bind to. The static constructor points the default style key at this type, so its look comes
 * from a style keyed by CVPTreeListView rather than the base tree view style. Each instance
 * creates its own column collection, because the registered default is null.
 */
using System.Windows;
using System.Windows.Controls;
using Pelnolia.Controls.Extensions;

namespace Pelnolia.Controls
{
    public class CVPTreeListView : CVPTreeView
    {
        static CVPTreeListView()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CVPTreeListView),
                                                                      new FrameworkPropertyMetadata(
                                                                          typeof(CVPTreeListView)));
        }

        public CVPTreeListView()
        {
            // A per-instance collection keeps columns from being shared between controls and
            // avoids the null metadata default.
            this.Columns = new GridViewColumnCollection();
        }

        /// <summary>
        /// The metadata default is false, which fits a bool property.
        /// </summary>
        public static readonly DependencyProperty AllowsColumnReorderProperty =
            DependencyProperty.Register("AllowsColumnReorder", typeof(bool),
                                        typeof(CVPTreeListView), new UIPropertyMetadata(false));

        public static readonly DependencyProperty ColumnsProperty =
            DependencyProperty.Register("Columns", typeof(GridViewColumnCollection),
                                        typeof(CVPTreeListView), new UIPropertyMetadata(null));

        public GridViewColumnCollection Columns
        {
            get { return (GridViewColumnCollection)GetValue(ColumnsProperty); }
            set
            {
                SetValue(ColumnsProperty, value);
            }
        }

        public bool AllowsColumnReorder
        {
            get { return (bool)GetValue(AllowsColumnReorderProperty); }
            set
            {
                SetValue(AllowsColumnReorderProperty, value);
            }
        }
    }
}
