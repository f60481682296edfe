namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    /// <summary>
    /// Type identifiers of the system data blocks that the hardware configuration looks up.
    /// </summary>
    public enum EVPS7SdbIdentifiers
    {
        /// <summary>
        /// SDB 0, the CPU parameters; it carries the type identifier 0.
        /// </summary>
        Sdb0000 = 0,
    }
}
