/*
 * Kind of variable error: in its name or in its address.
 */
namespace Pelnolia.S7System.Enumeration
{
    public enum EVPVariableErrorType
    {
        NameError,
        AddressError,
    }
}
