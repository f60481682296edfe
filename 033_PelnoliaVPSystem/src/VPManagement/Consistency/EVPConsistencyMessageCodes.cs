/*
 * Numeric codes for consistency messages; None, value 0, is the only member.
 */
namespace Pelnolia.VPSystem.VPManagement.Consistency
{
    public enum EVPConsistencyMessageCodes : int
    {
        None,
    }
}
