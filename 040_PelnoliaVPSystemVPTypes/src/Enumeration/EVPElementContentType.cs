/*
 * Kinds of element content; Unknown is 0, the default value.
 */
namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    public enum EVPElementContentType
    {
        Unknown = 0,
        ProgramBlocksContent = 1,
        SymbolTablesContent = 2,
        WatchTablesContent = 3,
        CodeUnitInterfaceContent = 4,
    }
}
