/*
 * Exposes a block to search: its name, its searchable networks, which network is active, and
 * whether it is know-how protected or online.
 */
using System.Collections.Generic;
using Pelnolia.S7System.S7Block.Search;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Represents a block that is searchable.
    /// </summary>
    public interface IVPSearchableBlock
    {
        // Properties

        bool IsKnowHowProtect { get; }

        /// <summary>
        /// Nullable, so a block may report no active network number.
        /// </summary>
        ushort? ActiveNetworkNumber { get; }

        string ActiveNetworkName { get; }

        string BlockName { get; }

        IEnumerable<IVPSearchableBlockNetwork> SearchableNetworks { get; }

        IVPSearchableBlockNetwork ActiveSearchableNetwork { get; }

        bool IsOnline { get; }
    }
}
