/*
 * Extends a consistency member with a block's identity: its name, UI info, block type and number,
 * and its symbol variable.
 */
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.S7System.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration;

using Pelnolia.S7System.S7Block;
using Pelnolia.S7System.S7Variable;

namespace Pelnolia.S7System.Interfaces
{
    public interface IVPConsistencyMemberBlock : IVPConsistencyMember
    {
        string Name { get; }

        IVPItemUIInfo ItemInfo { get; }

        EVPBlockTypes BlockType { get; }

        /// <summary>
        /// BlockNumber is a ushort, so it ranges from 0 to 65535.
        /// </summary>
        ushort BlockNumber { get; }
        VPS7SimpleSymbolVariable SymbolVariable { get; }
    }
}
