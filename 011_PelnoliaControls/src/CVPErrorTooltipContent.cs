/*
 * Tooltip content for errors that applies the error tooltip style when it is found and shows a
 * critical-error icon.
 */
using ActiproSoftware.Windows.Controls.Editors;
using System.Windows;

namespace Pelnolia.Controls
{
    public class CVPErrorTooltipContent : CVPTooltipContent
    {
        private const string TooltipStyle = "PELNOLIA_ErrorTooltipStyle";

        public CVPErrorTooltipContent()
            : base()
        {
            object tryStyle = Application.Current.TryFindResource(TooltipStyle);
            if (tryStyle != null)
                Style = (Style)tryStyle;

            // The negative margins extend the content outward by 5 on each side and 3 above and
            // below.
            Margin = new Thickness(-5, -3, -5, -3);
            ImageSource = "/Pelnolia.Icons;component/Basic/CriticalError_48.png";
        }
    }
}
