/*
 * Turns the standard message dialog into an error dialog. The base constructor runs first, so this
 * error style, when found, replaces the message style, and the error icon replaces the info icon.
 */
using System.Windows;

namespace Pelnolia.Controls.WindowFrames
{
    public class CVPErrorDialogWindow : CVPMessageDialogWindow
    {
        const string DefaultDialogStyle = "PELNOLIA_ErrorMessageDialogWindowStyle";

        public CVPErrorDialogWindow()
        {
            object useDefaultDialogStyle = Application.Current.TryFindResource(DefaultDialogStyle);
            if (useDefaultDialogStyle != null)
            {
                Style = (Style) useDefaultDialogStyle;
            }

            IconSource = "/Pelnolia.Icons;component/Basic/Error_128.png";
        }
    }
}
