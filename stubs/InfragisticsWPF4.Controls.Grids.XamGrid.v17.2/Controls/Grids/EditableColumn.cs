// Stand-in for the Infragistics XamGrid EditableColumn, written from its callers in this project:
// a column whose cells the user can edit. A content provider, where the column gives one, makes
// the element that shows each cell.
namespace Infragistics.Controls.Grids
{
    using Infragistics.Controls.Grids.Primitives;

    public abstract class EditableColumn : Column
    {
        /// <summary>A provider for one cell's content; null shows the cell's value as text.</summary>
        protected virtual ColumnContentProviderBase GenerateContentProvider()
        {
            return null;
        }

        internal ColumnContentProviderBase ContentProvider()
        {
            return GenerateContentProvider();
        }
    }
}
