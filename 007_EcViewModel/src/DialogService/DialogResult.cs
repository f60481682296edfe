namespace EcViewModel.DialogService
{
    /// <summary>
    /// How a dialog was closed; a dialog view model starts with ECancel and sets EOk on OK.
    /// </summary>
    public enum DialogResult
    {
        ENone,
        EOk,
        ECancel
    }
}
