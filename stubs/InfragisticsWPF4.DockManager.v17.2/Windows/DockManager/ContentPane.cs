// Stand-in for the Infragistics ContentPane, written from its callers in this project:
// a plain WPF content control that holds one docked view.
namespace Infragistics.Windows.DockManager
{
    using System.Windows.Controls;

    public class ContentPane : ContentControl
    {
    }
}
