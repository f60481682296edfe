namespace EcViewModel
{
    /// <summary>
    /// The main dialog: the tree of I/O devices, device, slaves and slots, the tabs of the
    /// selected node, the menus and the operation mode.
    /// </summary>
    public class MainDialogViewModel : WorkspaceViewModel
    {
        public MainDialogViewModel()
            : base(null)
        {
        }
    }
}
