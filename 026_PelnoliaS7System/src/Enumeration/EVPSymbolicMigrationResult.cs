/*
 * Outcome of a symbolic migration: success, failure or cancellation.
 */
namespace Pelnolia.S7System.Enumeration
{
    public enum EVPSymbolicMigrationResult
    {
        Success,
        Failed,
        Canceled
    }
}
