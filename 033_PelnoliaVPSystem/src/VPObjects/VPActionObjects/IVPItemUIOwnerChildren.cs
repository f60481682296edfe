namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using Pelnolia.VPSystem.VPManagement.Consistency;
    using Pelnolia.VPSystem.VPObjects.VPData;
    using Pelnolia.VPSystem.VPObjects.VPModuls;

    /// <summary>
    /// Provides members to get more context and owner information.
    /// Use this interface to cat on owner type and context type.
    /// </summary>
    public interface IVPItemUIOwnerChildren
    {
        /// <summary>
        /// Gets the item UI owner context
        /// </summary>
        IVPItemUIOwner ItemUIOwnerContext { get; }

        /// <summary>
        /// Gets the item UI owner context name
        /// </summary>
        string OwnerName { get; }

        /// <summary>
        /// Gets the item UI owner context
        /// </summary>
        IVPCpuDevice ContextCpuDevice { get; }

        /// <summary>
        /// Gets a reference to an IVPConsistencyMemberContext
        /// </summary>
        IVPConsistencyMember ConsistencyMemberContext { get; }
    }
}
