/*
 * Decides whether a type 3003 system data block is needed for a component and builds it. One
 * predicate, matching S7 connections by CpSlotNumber, drives both ShouldBeCreated and Create. The
 * block pairs a fixed one-entry local list with the matching connections as its remote ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.S7System.S7Connections.Model;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPConnections;
using Pelnolia.VPSystem.VPTypes.Enumeration.Connections;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    internal class VPS7SystemDataBlock3003 : VPS7SystemDataBlock
    {
        public VPS7SdbExtensionComponentHeader ExtensionHeader { get; set; }
        public IEnumerable<IVPConnectionNode> LocalConnections { get; set; }
        public IEnumerable<IVPConnectionNode> RemoteConnections { get; set; }

        /// <summary>
        /// Without a block number, the block takes number 1000.
        /// </summary>
        public VPS7SystemDataBlock3003()
            : base(11, 1000, 3003, 0)
        {
        }

        public VPS7SystemDataBlock3003(ushort blockNumber)
            : base(11, blockNumber, 3003, 0)
        {
        }

        public static bool ShouldBeCreated(IVPComponent component, IEnumerable<IVPConnectionNode> connections)
        {
            return connections != null && connections.Any(ConnectionPredicate(component));
        }

        public static VPS7SystemDataBlock3003 Create(IVPComponent component, IEnumerable<IVPConnectionNode> connections)
        {
            // Returns null when connections is null or nothing matches. RemoteConnections is a
            // deferred Where, so it re-runs over the caller's sequence each time it is enumerated.
            if (ShouldBeCreated(component, connections))
            {
                return new VPS7SystemDataBlock3003
                {
                    LocalConnections = CreateLocalConnectionList(6),
                    RemoteConnections = connections.Where(ConnectionPredicate(component))
                };
            }
            return null;
        }

        /// <summary>
        /// Matches S7 connections only. Because &amp;&amp; binds before ||, a connection qualifies
        /// in two cases: its CpSlotNumber is 2 while the component slot is below 100 and not 2, or
        /// its CpSlotNumber equals the component slot or that slot minus 100. Example: component
        /// slot 104 matches CpSlotNumber 104 or 4; slot 3 matches 3 or 2; slot 2 matches only 2.
        /// </summary>
        private static Func<IVPConnectionNode, bool> ConnectionPredicate(IVPComponent component)
        {
            return connection =>
                (connection.CpSlotNumber == 2 && component.SlotNumber != 2 && component.SlotNumber < 100
                 || (connection.CpSlotNumber == component.SlotNumber || connection.CpSlotNumber == component.SlotNumber - 100))
                && connection.Type == EVPConnectionType.S7;
        }

        private static IEnumerable<IVPConnectionNode> CreateLocalConnectionList(int localCpSlotNumber)
        {
            return new List<IVPConnectionNode> { CreateLocalMpiConnection(localCpSlotNumber) };
        }

        /// <summary>
        /// Builds an active node in the given slot, linked to an inactive remote node in slot 2
        /// with address "2"; both nodes use Id 1 and ResourceId 3.
        /// </summary>
        private static IVPConnectionNode CreateLocalMpiConnection(int localCpSlotNumber)
        {
            var localNode = new VPS7ConnectionNode
            {
                IsActive = true,
                Id = 1,
                CpStartAddress = 0,
                ResourceId = 3,
                CpSlotNumber = localCpSlotNumber,
                Address = ""
            };
            var remoteNode = new VPS7ConnectionNode
            {
                IsActive = false,
                Id = 1,
                CpStartAddress = 0,
                ResourceId = 3,
                CpSlotNumber = 2,
                Address = "2"
            };
            localNode.RemoteNode = remoteNode;
            return localNode;
        }
    }
}
