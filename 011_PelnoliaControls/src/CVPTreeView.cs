using System.Windows.Controls;

namespace Pelnolia.Controls
{
    /// <summary>
    /// TreeView under this library's own type name; CVPTreeListView builds on it.
    /// </summary>
    public class CVPTreeView : TreeView
    {
    }
}
