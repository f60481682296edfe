using Pelnolia.S7System.Enumeration;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    ///     Interface for symbolic migration handler factory.
    /// </summary>
    public interface IVPSymbolicMigrationHandlerFactory
    {
        #region Functions

        /// <summary>
        ///     Create a new instance of a symbolic migration handler.
        /// </summary>
        /// <param name="codeSyntax">The code syntax of given code.</param>
        /// <param name="s7Code">PLC code to check.</param>
        /// <returns>New instance or null in case of error or not supported.</returns>
        IVPSymbolicMigrationHandler CreateSymbolicMigrationHandler (EVPS7SystemSyntaxTypes codeSyntax, IVPS7Code s7Code);

        #endregion
    }
}
