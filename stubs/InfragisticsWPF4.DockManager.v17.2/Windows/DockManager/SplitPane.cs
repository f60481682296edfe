// Stand-in for the Infragistics SplitPane, written from its callers in this project:
// a plain WPF panel that shares its room evenly among the panes it holds.
namespace Infragistics.Windows.DockManager
{
    using System.Windows.Controls.Primitives;

    public class SplitPane : UniformGrid
    {
    }
}
