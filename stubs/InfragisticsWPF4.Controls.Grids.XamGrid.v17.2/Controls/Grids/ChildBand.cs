// Stand-in for the Infragistics XamGrid ChildBand, written from its callers in this project:
// a band of child rows under a row. The stand-in shows no child bands, so it makes none.
namespace Infragistics.Controls.Grids
{
    public class ChildBand : ExpandableRowBase
    {
        internal ChildBand(RowsManager manager)
            : base(manager, null)
        {
        }

        public override RowType RowType => RowType.DataRow;

        public RowCollection Rows { get; } = new RowCollection();

        public override bool HasChildren => Rows.Count > 0;
    }
}
