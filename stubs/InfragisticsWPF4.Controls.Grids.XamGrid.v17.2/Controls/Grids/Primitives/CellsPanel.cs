// Stand-in for the Infragistics XamGrid CellsPanel, written from its callers in this project:
// the element that shows one row, its selector and its cells side by side in the widths that the
// grid's RowsPanel gives the columns.
namespace Infragistics.Controls.Grids.Primitives
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;

    public class CellsPanel : Panel
    {
        private readonly RowsPanel _owner;

        internal CellsPanel(RowsPanel owner, RowBase row)
        {
            _owner = owner;
            Row = row;
            if (row == null)
                return;
            row.Control = this;
            XamGrid grid = row.Manager.Grid;
            if (grid.RowSelectorSettings.Visibility == Visibility.Visible)
                Children.Add(new RowSelectorCellControl(new Cell(row, null)));
            foreach (CellBase cell in row.Cells.Where(cell => cell.Column.Visibility == Visibility.Visible))
                Children.Add(row is AddNewRow ? new AddNewRowCellControl(cell) : (UIElement)new CellControl(cell));
            ApplySelection();
        }

        /// <summary>The row shown; null for the header.</summary>
        public RowBase Row { get; }

        internal void ApplySelection()
        {
            bool selected = Row is Row row && row.IsSelected;
            Background = selected ? SystemColors.HighlightBrush : Brushes.Transparent;
            TextElement.SetForeground(this, selected ? SystemColors.HighlightTextBrush : SystemColors.ControlTextBrush);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            double height = Row?.Manager.Grid.RowHeight.Value ?? double.NaN;
            var size = new Size(0, 0);
            foreach (UIElement child in Children)
            {
                child.Measure(new Size(double.PositiveInfinity, double.IsNaN(height) ? availableSize.Height : height));
                size.Width += child.DesiredSize.Width;
                size.Height = Math.Max(size.Height, child.DesiredSize.Height);
            }
            if (!double.IsNaN(height))
                size.Height = height;
            return size;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double x = 0;
            for (int i = 0; i < Children.Count; i++)
            {
                double width = _owner.WidthOf(this, i);
                Children[i].Arrange(new Rect(x, 0, width, finalSize.Height));
                x += width;
            }
            return finalSize;
        }
    }
}
