namespace Pelnolia.S7System.Contracts.Enumeration
{
    /// <summary>
    /// Kind of change of a symbol that the symbolic synchronisation hands on.
    /// </summary>
    public enum EVPSynchronisationType
    {
        Append,
        Changed,
        Remove
    }
}
