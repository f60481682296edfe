// Stand-in for the Infragistics ribbon ButtonTool, written from its callers in this project:
// a plain WPF button (Content, Command, Click).
namespace Infragistics.Windows.Ribbon
{
    using System.Windows.Controls;

    public class ButtonTool : Button
    {
    }
}
