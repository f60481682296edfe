/*
 * Mediator command; CheckAvailability is an alias sharing CheckAddresses' value 0.
 */
namespace Pelnolia.S7System.Enumeration
{
    public enum EVPVariablesAddressMediatorCommands
    {
        CheckAddresses,
        CheckAvailability = CheckAddresses
    }
}
