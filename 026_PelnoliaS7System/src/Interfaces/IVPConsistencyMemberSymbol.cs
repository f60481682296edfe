using System;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.S7System.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.S7System.Types;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// The symbol side of consistency checks. SymbolId identifies the symbol even when its name
    /// changes.
    /// </summary>
    public interface IVPConsistencyMemberSymbol : IVPConsistencyMember
    {
        /// <summary>
        /// Gets the ObjectId of this memeber.
        /// </summary>
        Guid SymbolId { get; }

        /// <summary>
        /// Gets or sets the orignal name. This property is initialized while the consistency monitoring object name... inherited class
        /// is enumerated to init the consistency member.
        /// </summary>
        /// <value>The orignal name.</value>
        string OrignalName { get; set; }
    }
}
