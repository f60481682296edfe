// Stand-in for the Infragistics XamGrid TextColumn, written from its callers in this project:
// a column that shows and edits its cells' values as text.
namespace Infragistics.Controls.Grids
{
    public class TextColumn : EditableColumn
    {
    }
}
