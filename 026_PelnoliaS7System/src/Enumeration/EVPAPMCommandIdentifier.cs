namespace Pelnolia.S7System.Enumeration
{
    /// <summary>
    /// Commands of the block editors, looked up in the command manager as EVPSystemCommandIdentifier;
    /// their ids lie outside the ranges the system commands use.
    /// </summary>
    public enum EVPAPMCommandIdentifier
    {
        ShowNetworkSearchAndReplacePane = -2000
    }
}
