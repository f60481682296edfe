namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Interface for symbol information.
    /// </summary>
    public interface IVPSymbolInfo : IVPOperandInfo
    {
        /// <summary>
        /// Symbolic name paired with the operand information of the base interface.
        /// </summary>
        string SymbolName { get; set; }
    }
}
