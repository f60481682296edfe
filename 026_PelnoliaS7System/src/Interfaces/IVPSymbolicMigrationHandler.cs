using Pelnolia.S7System.Enumeration;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    ///     Interface for symbolic migration. The implementation must be provided within the assembly where
    ///     the PlcCode is placed.
    /// </summary>
    public interface IVPSymbolicMigrationHandler
    {
        #region Functions

        /// <summary>
        ///     Migrate the source code set in the handler. 
        /// </summary>
        /// <returns>Migration result status. Return <see cref="EVPSymbolicMigrationResult.Success" /> if source has been migrated otherwise
        /// <see cref="EVPSymbolicMigrationResult.Error" />.</returns>
        EVPSymbolicMigrationResult MigrateSourceCode();

        #endregion
    }
}
