namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// The S7 block type codes as the build environment services exchange them.
    /// </summary>
    public enum EVPBlockType : byte
    {
        Unknown = 0,
        OB = 8,
        DB = 10,
        SDB = 11,
        FC = 12,
        SFC = 13,
        FB = 14,
        SFB = 15,
        UDT = 170
    }
}
