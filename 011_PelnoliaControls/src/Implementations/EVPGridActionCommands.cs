namespace Pelnolia.Controls.Implementations
{
    /// <summary>
    /// Grid actions handed to CVPGrid.GridActionCommandBinding; a view names them by text as the
    /// parameter of CVPGrid.GridActionCommand.
    /// </summary>
    public enum EVPGridActionCommands
    {
        None,
        Select,
        SelectAll,
        ContextMenuOpening
    }
}
