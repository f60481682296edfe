// Stand-in for the Infragistics XamGrid RowsPanel, written from its callers in this project:
// shows the column headers and the rows that fit, from the row that the grid's vertical scroll
// bar names on (the scroll bar counts rows). Auto columns take the width of their widest shown
// cell, Star columns share the room left.
namespace Infragistics.Controls.Grids.Primitives
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    public class RowsPanel : Panel
    {
        private readonly XamGrid _grid;
        private readonly Dictionary<RowBase, CellsPanel> _panels = new Dictionary<RowBase, CellsPanel>();
        private CellsPanel _header;
        private List<Column> _columns = new List<Column>();
        private List<CellsPanel> _shown = new List<CellsPanel>();
        private double[] _widths = new double[0];

        internal RowsPanel(XamGrid grid)
        {
            _grid = grid;
            ClipToBounds = true;
        }

        /// <summary>Shows the rows anew; with releaseCellsPanels the elements of the shown rows are made anew too.</summary>
        public void ResetRows(bool releaseCellsPanels)
        {
            if (releaseCellsPanels)
            {
                foreach (CellsPanel panel in _panels.Values)
                    Release(panel);
                _panels.Clear();
                _header = null;
                Children.Clear();
            }
            InvalidateMeasure();
        }

        /// <summary>The rows in the order they show: the top add row, the data rows, the bottom add row.</summary>
        internal List<RowBase> DisplayRows()
        {
            var rows = new List<RowBase>();
            if (_grid.RowsManager.AddNewRowTop != null)
                rows.Add(_grid.RowsManager.AddNewRowTop);
            rows.AddRange(_grid.Rows);
            if (_grid.RowsManager.AddNewRowBottom != null)
                rows.Add(_grid.RowsManager.AddNewRowBottom);
            return rows;
        }

        /// <summary>The index of the first row shown, among DisplayRows.</summary>
        internal int FirstShown { get; private set; }

        internal int ShownCount => Math.Max(0, _shown.Count - 1);

        internal double WidthOf(CellsPanel panel, int index)
        {
            return index < _widths.Length ? _widths[index] : 0d;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var columns = _grid.Columns.OfType<Column>().Where(column => column.Visibility == Visibility.Visible).ToList();
            if (_header == null || !columns.SequenceEqual(_columns))
            {
                _columns = columns;
                _header = CreateHeader();
            }
            var infinite = new Size(double.PositiveInfinity, availableSize.Height);
            var shown = new List<CellsPanel> { _header };
            _header.Measure(infinite);
            double height = _header.DesiredSize.Height;

            List<RowBase> rows = DisplayRows();
            FirstShown = Math.Max(0, Math.Min((int)_grid.ScrollBar.Value, rows.Count - 1));
            for (int i = FirstShown; i < rows.Count && height < availableSize.Height; i++)
            {
                if (!_panels.TryGetValue(rows[i], out CellsPanel panel))
                    _panels[rows[i]] = panel = new CellsPanel(this, rows[i]);
                panel.Measure(infinite);
                height += panel.DesiredSize.Height;
                shown.Add(panel);
            }
            foreach (RowBase row in _panels.Keys.Where(row => !shown.Contains(_panels[row])).ToList())
            {
                Release(_panels[row]);
                _panels.Remove(row);
            }
            foreach (UIElement child in Children.Cast<UIElement>().Where(child => !shown.Contains(child)).ToList())
                Children.Remove(child);
            foreach (CellsPanel panel in shown.Where(panel => !Children.Contains(panel)))
                Children.Add(panel);
            _shown = shown;
            _widths = ColumnWidths(shown, availableSize.Width);

            ScrollBarUpdate(rows.Count);
            return new Size(double.IsInfinity(availableSize.Width) ? _widths.Sum() : availableSize.Width,
                Math.Min(height, availableSize.Height));
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double y = 0;
            foreach (CellsPanel panel in _shown)
            {
                panel.Arrange(new Rect(0, y, finalSize.Width, panel.DesiredSize.Height));
                y += panel.DesiredSize.Height;
            }
            return finalSize;
        }

        private void ScrollBarUpdate(int rowCount)
        {
            var bar = _grid.ScrollBar;
            bar.ViewportSize = Math.Max(1, ShownCount);
            bar.LargeChange = Math.Max(1, ShownCount);
            bar.Maximum = Math.Max(0, rowCount - ShownCount);
        }

        private double[] ColumnWidths(List<CellsPanel> shown, double available)
        {
            int offset = _grid.RowSelectorSettings.Visibility == Visibility.Visible ? 1 : 0;
            var widths = new double[offset + _columns.Count];
            for (int i = 0; i < widths.Length; i++)
                widths[i] = shown.Where(panel => i < panel.Children.Count).Select(panel => panel.Children[i].DesiredSize.Width).DefaultIfEmpty(0).Max();
            var stars = Enumerable.Range(0, _columns.Count)
                .Where(i => (_columns[i].ColumnLayout?.ColumnWidth ?? _grid.ColumnWidth).IsStar).Select(i => i + offset).ToList();
            if (stars.Count == 0 || double.IsInfinity(available))
                return widths;
            double left = available - Enumerable.Range(0, widths.Length).Except(stars).Sum(i => widths[i]);
            foreach (int i in stars)
                widths[i] = Math.Max(0, left / stars.Count);
            return widths;
        }

        private CellsPanel CreateHeader()
        {
            var header = new CellsPanel(this, null);
            if (_grid.RowSelectorSettings.Visibility == Visibility.Visible)
                header.Children.Add(new Border());
            foreach (Column column in _columns)
            {
                var button = new Button { Content = HeaderText(column), HorizontalContentAlignment = HorizontalAlignment.Left };
                button.Click += (sender, e) => _grid.SortBy(column);
                header.Children.Add(button);
            }
            return header;
        }

        private string HeaderText(Column column)
        {
            if (!_grid.SortingSettings.ShowSortIndicator || column.SortDirection == SortDirection.None)
                return column.DisplayNameResolved;
            return column.DisplayNameResolved + (column.SortDirection == SortDirection.Ascending ? " \u25B2" : " \u25BC");
        }

        private static void Release(CellsPanel panel)
        {
            if (panel.Row?.Control == panel)
                panel.Row.Control = null;
            foreach (CellControlBase cell in panel.Children.OfType<CellControlBase>())
            {
                if (cell.Cell.Control == cell)
                    cell.Cell.Control = null;
            }
        }
    }
}
