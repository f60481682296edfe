namespace EcViewModel.DialogsVM
{
    /// <summary>
    /// View model of the alias edit dialog (AliasEditDialog); the window keeps its fields itself.
    /// </summary>
    public class AliasEditDialogViewModel : ViewModelBase
    {
    }
}
