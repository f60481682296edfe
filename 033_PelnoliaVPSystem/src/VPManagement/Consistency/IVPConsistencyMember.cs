/*
 * An object that can be checked for consistency: it has a name, points to its provider and carries
 * settable error, warning and IsFriendlyCall flags.
 */
namespace Pelnolia.VPSystem.VPManagement.Consistency
{
    public interface IVPConsistencyMember
    {
        #region Properties

        string MemberName { get; }
        IVPConsistencyProvider ConsistencyProvider { get; }
        bool HasError { get; set; }
        bool HasWarning { get; set; }
        bool IsFriendlyCall { get; set; }
        #endregion Properties
    }
}
