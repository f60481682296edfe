// Stand-in for the Infragistics XamGrid CellBase, written from its callers in this project:
// the cell of one row in one column; it reads and writes the column's property of the row's item.
namespace Infragistics.Controls.Grids
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using Infragistics.Controls.Grids.Primitives;

    public abstract class CellBase
    {
        private Style _style;
        private bool _isSelected;

        internal CellBase(RowBase row, Column column)
        {
            Row = row;
            Column = column;
        }

        public RowBase Row { get; }

        public Column Column { get; }

        /// <summary>The style of the element that shows the cell.</summary>
        public Style Style
        {
            get { return _style; }
            set
            {
                _style = value;
                Control?.ApplyCellStyle();
            }
        }

        /// <summary>The value of the column's property on the row's item; null where the item has no such property.</summary>
        public object Value
        {
            get
            {
                if (Row.Data is IDictionary<string, object> values)
                    return Column?.Key != null && values.TryGetValue(Column.Key, out object value) ? value : null;
                return Property?.GetValue(Row.Data);
            }
            internal set
            {
                if (Row.Data is IDictionary<string, object> values)
                    values[Column.Key] = value;
                else if (Property != null && !Property.IsReadOnly)
                    Property.SetValue(Row.Data, value);
                Control?.ShowValue();
            }
        }

        /// <summary>The type of the value, for turning typed text into a value.</summary>
        internal System.Type ValueType => Property?.PropertyType ?? typeof(string);

        public bool IsEditable => Column is EditableColumn && (Property == null ? Row is AddNewRow : !Property.IsReadOnly);

        public bool IsEditing => Row.Manager.Grid.CurrentEditCell == this;

        public bool IsActive
        {
            get { return Row.Manager.Grid.ActiveCell == this; }
            set
            {
                if (value)
                    Row.Manager.Grid.ActiveCell = this;
                else if (IsActive)
                    Row.Manager.Grid.ActiveCell = null;
            }
        }

        /// <summary>
        /// Where a click on a cell selects its row, this selects the row; otherwise the cell alone is
        /// marked as selected.
        /// </summary>
        public bool IsSelected
        {
            get { return Row is Row row && Row.Manager.Grid.SelectionSettings.CellClickAction == CellSelectionAction.SelectRow ? row.IsSelected : _isSelected; }
            set
            {
                if (Row is Row row && Row.Manager.Grid.SelectionSettings.CellClickAction == CellSelectionAction.SelectRow)
                    row.IsSelected = value;
                else
                    _isSelected = value;
                Control?.ApplyCellStyle();
            }
        }

        /// <summary>The element that shows the cell while its row is in view; null otherwise.</summary>
        public CellControlBase Control { get; internal set; }

        private PropertyDescriptor Property =>
            Row.Data == null || Column?.Key == null ? null : TypeDescriptor.GetProperties(Row.Data).Find(Column.Key, false);
    }
}
