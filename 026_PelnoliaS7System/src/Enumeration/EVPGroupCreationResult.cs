/*
 * Two-state result of creating a group: valid or invalid.
 */
namespace Pelnolia.S7System.Enumeration
{
    public enum EVPGroupCreationResult
    {
        IsValid,
        IsInvalid
    }
}
