using System.Windows.Controls;
using System.Windows.Data;
using Pelnolia.Controls.Converters;

namespace Pelnolia.Controls
{
    /// <summary>
    /// Toolbar button of a command: its DataContext is the command, which it executes; it shows the
    /// command's image and has the command's title as tooltip.
    /// </summary>
    public class CVPRibbonButton : CVPButton
    {
        public CVPRibbonButton()
        {
            SetBinding(CommandProperty, new Binding());
            SetBinding(ContentProperty, new Binding("Title") { Converter = VPCommandTitleToImageConverter.Instance });
            SetBinding(ToolTipProperty, new Binding("Title") { Converter = new VPCommandTitleConverter() });
            ToolTipService.SetShowOnDisabled(this, true);
        }
    }
}
