namespace Pelnolia.Controls.Implementations
{
    /// <summary>
    /// What a click on a hover container asks for.
    /// </summary>
    public enum EVPHoverAction
    {
        None,
        Select,
        Expand,
        LeftClick,
        RightClick
    }
}
