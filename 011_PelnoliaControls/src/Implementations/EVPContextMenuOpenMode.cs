namespace Pelnolia.Controls.Implementations
{
    /// <summary>
    /// What decides whether a grid opens its context menu: the row or the cell under the mouse.
    /// </summary>
    public enum EVPContextMenuOpenMode
    {
        ScopeByRow,
        ScopeByCell
    }
}
