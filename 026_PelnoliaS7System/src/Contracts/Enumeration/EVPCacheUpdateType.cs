namespace Pelnolia.S7System.Contracts.Enumeration
{
    /// <summary>
    /// What part of the variable cache an update concerns.
    /// </summary>
    public enum EVPCacheUpdateType
    {
        Variable,
        VariableTable,
        CodeUnit,
        CodeUnits,
        ResetCacheOnly
    }
}
