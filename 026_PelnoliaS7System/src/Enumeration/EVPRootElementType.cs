/*
 * Root folder kinds for code units, symbol tables and watch tables.
 */
namespace Pelnolia.S7System.Enumeration
{
    public enum EVPRootElementType
    {
        CodeUnitRootFolder = 0,
        SymbolTableRootFolder = 1,
        WatchTableRootFolder = 2
    }
}
