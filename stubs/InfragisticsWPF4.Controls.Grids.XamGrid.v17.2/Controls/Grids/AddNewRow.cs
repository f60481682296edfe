// Stand-in for the Infragistics XamGrid AddNewRow, written from its callers in this project:
// the row in which the user types a new item. Its Data collects the typed values by column key
// until the row is committed.
namespace Infragistics.Controls.Grids
{
    using System.Collections.Generic;

    public class AddNewRow : Row
    {
        internal AddNewRow(RowsManager manager)
            : base(manager, new Dictionary<string, object>())
        {
        }

        public override RowType RowType => RowType.AddRow;
    }
}
