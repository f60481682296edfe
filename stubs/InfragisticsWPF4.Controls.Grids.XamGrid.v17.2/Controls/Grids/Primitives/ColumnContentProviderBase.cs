// Stand-in for the Infragistics XamGrid ColumnContentProviderBase, written from its callers in
// this project: makes the element that shows one cell of a column, fed by a binding to the
// cell's value that runs the value through ApplyFormatting.
namespace Infragistics.Controls.Grids.Primitives
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    public abstract class ColumnContentProviderBase
    {
        /// <summary>Whether the cell's padding is taken away while its editor shows.</summary>
        public virtual bool RemovePaddingDuringEditing => false;

        /// <summary>The element that shows the cell, fed by cellBinding where it is not null.</summary>
        public abstract FrameworkElement ResolveDisplayElement(Cell cell, Binding cellBinding);

        /// <summary>The value as the cell shows it; the base shows the value as it is.</summary>
        public virtual object ApplyFormatting(object value, Column column, CultureInfo culture)
        {
            return value;
        }

        /// <summary>Called each time the display element shows a cell, after ResolveDisplayElement.</summary>
        public virtual void AdjustDisplayElement(Cell cell)
        {
            CurrentCell = cell;
        }

        /// <summary>Called before the provider serves another cell.</summary>
        public virtual void ResetContent()
        {
            CurrentCell = null;
        }

        /// <summary>Moves the keyboard focus into the editor of the cell last shown.</summary>
        protected virtual void FocusEditor()
        {
            CurrentCell?.Control?.FocusEditor();
        }

        /// <summary>A binding to the cell's value through ApplyFormatting; null where the cell has no item or column key.</summary>
        protected internal Binding ResolveBinding(Cell cell)
        {
            return CreateBinding(cell, new FormattingConverter(this, cell?.Column));
        }

        internal void Focus()
        {
            FocusEditor();
        }

        internal static Binding CreateBinding(CellBase cell, IValueConverter converter)
        {
            if (cell?.Row.Data == null || cell.Column?.Key == null)
                return null;
            return new Binding(cell.Row is AddNewRow ? "[" + cell.Column.Key + "]" : cell.Column.Key)
            {
                Source = cell.Row.Data,
                Mode = BindingMode.OneWay,
                Converter = converter
            };
        }

        private Cell CurrentCell { get; set; }

        private sealed class FormattingConverter : IValueConverter
        {
            private readonly ColumnContentProviderBase _provider;
            private readonly Column _column;

            public FormattingConverter(ColumnContentProviderBase provider, Column column)
            {
                _provider = provider;
                _column = column;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return _provider.ApplyFormatting(value, _column, culture);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return Binding.DoNothing;
            }
        }
    }
}
