// Stand-in for the Infragistics XamTextEditor, written from its callers in this project:
// a text box whose Value is its text.
namespace Infragistics.Windows.Editors
{
    public class XamTextEditor : ValueEditor
    {
    }
}
