/*
 * Result of finding a DB variable, including the no-DB-call case.
 */
namespace Pelnolia.S7System.Enumeration
{
    public enum EVPFindVariableInDBResult
    {
        DBDoesNotExist,
        DBVariableDoesNotExist,
        DBVariableExists,
        NoDBCall
    }
}
