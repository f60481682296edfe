namespace Pelnolia.S7System.S7Variable
{
    /// <summary>
    ///     Class to describes a pdo varible information needed for configuration and remote procedure call for servo memory.
    /// </summary>
    public sealed class VPS7VariablePdoInfo : Interfaces.IVPS7VariablePdoInfo
    {
        #region Properties (2)

        /// <summary>
        /// The PDO index and sub-index are plain settable values; nothing in this class checks
        /// their range.
        /// </summary>
        public int PdoIndex { get; set; }

        public int PdoSubIndex { get; set; }

        #endregion Properties
    }
}
