namespace Pelnolia.S7System
{
    /// <summary>
    /// Values the S7 compilers and the symbol checks share.
    /// </summary>
    public abstract class VPAbstractCompiler
    {
        /// <summary>
        /// Text id of the error "symbol name is used by another symbol"; the symbol consistency
        /// provider clears it again once the name is valid.
        /// </summary>
        public const int SymbolLanguageId = 20001041;
    }
}
