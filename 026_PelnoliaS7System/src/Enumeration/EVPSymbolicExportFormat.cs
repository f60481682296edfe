/*
 * Symbolic export formats: Asc 0, Seq 1 and SclCompiler 2.
 */
namespace Pelnolia.S7System.Enumeration
{
    public enum EVPSymbolicExportFormat
    {
        Asc = 0,
        Seq = 1,
        SclCompiler = 2
    }
}
