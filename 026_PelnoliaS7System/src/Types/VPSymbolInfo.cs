namespace Pelnolia.S7System.Types
{
    /// <summary>
    /// Besteht aus Name, Adresse und Datentyp.
    /// </summary>
    public class VPSymbolInfo : VPOperandInfo, Interfaces.IVPSymbolInfo
    {
        /// <summary>
        /// Operand-Name
        /// </summary>
        public string SymbolName { get; set; }
    }
}
