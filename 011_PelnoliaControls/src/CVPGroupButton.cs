namespace Pelnolia.Controls
{
    /// <summary>
    /// Popup button of a button group; it uses the group button style of its base.
    /// </summary>
    public class CVPGroupButton : CVPBlendEnabledPopupButton
    {
    }
}
