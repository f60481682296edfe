/*
 * Mediator results; VariablesDoOverlapWithProjectVariables is an alias for AddressesOverlap, value
 * 1.
 */
namespace Pelnolia.S7System.Enumeration
{
    public enum EVPVariablesAddressMediatorResults
    {
        AddressesAreUnique,
        AddressesOverlap,
        VariablesDoOverlapWithProjectVariables = AddressesOverlap
    }
}
