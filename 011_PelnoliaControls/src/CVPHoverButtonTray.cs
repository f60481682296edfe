namespace Pelnolia.Controls
{
    /// <summary>
    /// The tray of the activity buttons of a hover container: a button tray that keeps each
    /// button once, in the order added.
    /// </summary>
    public class CVPHoverButtonTray : CVPDialogButtonTray
    {
        public CVPHoverButtonTray()
        {
            Name = "_hoverButtonTray";
        }
    }
}
