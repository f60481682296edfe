// Stand-in for the Infragistics DialogRootPanel, written from its callers in this project:
// a plain WPF canvas that the dialog windows are placed on.
namespace Infragistics.Controls.Interactions.Primitives
{
    using System.Windows.Controls;

    public class DialogRootPanel : Canvas
    {
    }
}
