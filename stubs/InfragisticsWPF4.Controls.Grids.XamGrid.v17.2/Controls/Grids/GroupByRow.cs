// Stand-in for the Infragistics XamGrid GroupByRow, written from its callers in this project:
// a row that heads a group of rows. The stand-in does not group, so it makes no such rows.
namespace Infragistics.Controls.Grids
{
    public class GroupByRow : Row
    {
        internal GroupByRow(RowsManager manager, object data)
            : base(manager, data)
        {
        }

        public override RowType RowType => RowType.GroupByRow;

        public RowCollection Rows { get; } = new RowCollection();

        public override bool HasChildren => Rows.Count > 0;
    }
}
