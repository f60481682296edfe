// Stand-in for the Infragistics XamGrid ColumnWidth, written from its callers in this project:
// a column either fits its content (Auto) or shares the room left over (Star).
namespace Infragistics.Controls.Grids
{
    public struct ColumnWidth
    {
        private ColumnWidth(bool isStar)
        {
            IsStar = isStar;
        }

        public static ColumnWidth Auto => new ColumnWidth(false);

        public static ColumnWidth Star => new ColumnWidth(true);

        internal bool IsStar { get; }
    }
}
