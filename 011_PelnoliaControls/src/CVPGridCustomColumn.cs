using System.Windows;
using Infragistics.Controls.Grids;
using Infragistics.Controls.Grids.Primitives;
using Pelnolia.Controls.Implementations;

namespace Pelnolia.Controls
{
    /// <summary>
    /// Grid column whose cells show their value as text in the CellContentStyle, formatted by
    /// FormatString or else by the FormatString of its ColumnDataField.
    /// </summary>
    public class CVPGridCustomColumn : EditableColumn
    {
        public static readonly DependencyProperty CellContentStyleProperty = DependencyProperty.Register(nameof(CellContentStyle), typeof(Style), typeof(CVPGridCustomColumn), new PropertyMetadata(null));
        public static readonly DependencyProperty FormatStringProperty = DependencyProperty.Register(nameof(FormatString), typeof(string), typeof(CVPGridCustomColumn), new PropertyMetadata(null));

        public Style CellContentStyle
        {
            get => (Style)GetValue(CellContentStyleProperty);
            set => SetValue(CellContentStyleProperty, value);
        }

        /// <summary>
        /// Composite format with the value as argument 0, for example "{0:X4}".
        /// </summary>
        public string FormatString
        {
            get => (string)GetValue(FormatStringProperty);
            set => SetValue(FormatStringProperty, value);
        }

        public VPGridColumnDataField ColumnDataField { get; set; } = new VPGridColumnDataField();

        protected override ColumnContentProviderBase GenerateContentProvider()
        {
            return new TextContentProvider();
        }

        /// <summary>
        /// The display element and formatting of VPColumnContentProviderBase, which reads them from
        /// this column.
        /// </summary>
        private sealed class TextContentProvider : VPColumnContentProviderBase
        {
        }
    }
}
