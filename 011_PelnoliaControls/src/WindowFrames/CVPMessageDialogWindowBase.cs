using System.Windows;

namespace Pelnolia.Controls.WindowFrames
{
    /// <summary>
    /// Base of the Win8 styled message dialogs: a message dialog whose style is looked up under the
    /// key that each subclass names in DefaultDialogStyle. The key is read in the constructor, so a
    /// subclass gives it as an initialised property.
    /// </summary>
    public class CVPMessageDialogWindowBase : CVPMessageDialogWindow
    {
        public CVPMessageDialogWindowBase()
        {
            // Without the resource, the message dialog style set by the base stays.
            object dialogStyle = Application.Current?.TryFindResource(DefaultDialogStyle);
            if (dialogStyle != null)
            {
                Style = (Style)dialogStyle;
            }
        }

        protected virtual string DefaultDialogStyle { get; } = "PELNOLIA_MessageDialogWindowWin8Style";
    }
}
