/*
 * Constant attribute keys for the symbol table's plc context and sub-category.
 */
namespace Pelnolia.VPSystem.VPObjects.VPData
{
    public static class VPAttributIdentifier
    {
        public const string SymbolTablePlcContext = "plcContextId";
        public const string SYMBOL_TABLE_SUB_CATEGORY = "subCategory";
    }
}
