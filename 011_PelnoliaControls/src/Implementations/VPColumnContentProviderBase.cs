/*
 * Grid cell content provider that shows values in a text element, styles that element from a
 * CVPGridCustomColumn and formats values with the column's format strings. The display binding is
 * set once and then kept. For filter-row cells, ResetContent clears that mark, so the next
 * AdjustDisplayElement binds again through ResolveBinding.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Infragistics.Controls.Grids;

namespace Pelnolia.Controls.Implementations
{
    public abstract class VPColumnContentProviderBase : VPUnboundColumnContentProviderBase
    {
        #region Private fields

        /// <summary>
        /// True once the display text has a binding; AdjustDisplayElement then skips binding again.
        /// </summary>
        bool _bindingSet;
        /// <summary>
        /// Remembers whether the last binding was made for a filter-row cell; only then does
        /// ResetContent clear _bindingSet.
        /// </summary>
        bool _resetBindingSet;

        #endregion
        #region Accessors

        protected FrameworkElement DisplayElement { get; set; }

        protected FrameworkElement EditorElement { get; set; }
        #endregion
        #region C'tor / D'tor

        protected VPColumnContentProviderBase()
        {
            DisplayElement = new CVPTextBlock();
        }

        #endregion
        #region Overrides

        public override bool RemovePaddingDuringEditing => true;

        public override FrameworkElement ResolveDisplayElement(Cell cell, Binding cellBinding)
        {
            if (cell.Column is CVPGridCustomColumn c)
            {
                DisplayElement.Style = c.CellContentStyle;
            }

            ApplyBindingToDisplayElement(cell, cellBinding);

            return DisplayElement;
        }

        public override object ApplyFormatting(object value, Column column, CultureInfo culture)
        {
            if (column is CVPGridCustomColumn c)
            {
                // The column's own FormatString wins over the data field's. For example, "{0:N2}"
                // turns 3.5 into "3.50" in en-US culture.
                if (!string.IsNullOrEmpty(c.FormatString))
                    return string.Format(culture, c.FormatString, value);
                if (!string.IsNullOrEmpty(c.ColumnDataField.FormatString))
                    return string.Format(culture, c.ColumnDataField.FormatString, value);
            }
            return base.ApplyFormatting(value, column, culture);
        }

        public override void AdjustDisplayElement(Cell cell)
        {
            base.AdjustDisplayElement(cell);
            if (_bindingSet)
                return;

            var binding = ResolveBinding(cell);

            // With no binding the mark stays false, and the next call tries again.
            if (binding == null)
                return;

            DisplayElement.SetBinding(TextBlock.TextProperty, binding);
            _bindingSet = true;
        }

        public override void ResetContent()
        {
            base.ResetContent();
            if (_resetBindingSet)
                _bindingSet = false;
        }

        protected override void FocusEditor()
        {
            EditorElement?.Focus();
        }
        #endregion
        #region Methods

        protected virtual void ApplyBindingToDisplayElement(Cell cell, Binding cellBinding)
        {
            // A null binding leaves both marks unchanged, so AdjustDisplayElement can still bind
            // later.
            if (cellBinding == null)
                return;

            DisplayElement.SetBinding(TextBlock.TextProperty, cellBinding);
            _bindingSet = true;
            _resetBindingSet = cell.Row.RowType == RowType.FilterRow;
        }

        #endregion
    }
}
