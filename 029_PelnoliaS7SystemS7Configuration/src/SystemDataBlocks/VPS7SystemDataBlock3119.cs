/*
 * Wraps the Tcp connections attached to a component's slot in a type 3119 system data block.
 * ShouldBeCreated tells whether any exist, and Create builds the block, numbered 1000 by default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPConnections;
using Pelnolia.VPSystem.VPTypes.Enumeration.Connections;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    internal class VPS7SystemDataBlock3119 : VPS7SystemDataBlock
    {
        public IEnumerable<IVPConnectionNode> Connections { get; set; }

        public VPS7SystemDataBlock3119()
            : base(11, 1000, 3119, 0)
        {
        }

        public VPS7SystemDataBlock3119(ushort blockNumber)
            : base(11, blockNumber, 3119, 0)
        {
        }

        public static bool ShouldBeCreated(IVPComponent component, IEnumerable<IVPConnectionNode> connections)
        {
            return connections != null && connections.Any(ConnectionPredicate(component));
        }

        /// <summary>
        /// Call ShouldBeCreated first, because Create skips that check. A null sequence makes Where
        /// throw, and a component without Tcp connections still gets a block whose lazily filtered
        /// Connections is empty.
        /// </summary>
        public static VPS7SystemDataBlock3119 Create(IVPComponent component, IEnumerable<IVPConnectionNode> connections)
        {
            return new VPS7SystemDataBlock3119
            {
                Connections = connections.Where(ConnectionPredicate(component))
            };
        }

        private static Func<IVPConnectionNode, bool> ConnectionPredicate(IVPComponent component)
        {
            return connection => connection.CpSlotNumber == component.SlotNumber
                                 && connection.Type == EVPConnectionType.Tcp;
        }
    }
}
