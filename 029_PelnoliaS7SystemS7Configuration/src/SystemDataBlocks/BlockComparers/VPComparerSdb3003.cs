/*
 * Refines the base comparison for 3003 blocks. When the base check fails and reports differing
 * parameter data, the remote connection lists of both blocks are compared node by node. The
 * parameter data flag is cleared if the lists match. The returned result is always the base
 * result; only the flag can change.
 */
using System.Linq;
using Pelnolia.S7System.S7Configuration.Implementations;
using Pelnolia.VPSystem.VPObjects.VPConnections;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockComparers
{
    internal static class VPComparerSdb3003
    {
        internal static bool Compare(VPS7SystemDataBlock3003 sourceBlock, IVPS7SystemDataBlock compareBlock)
        {
            var res = VPBaseComparerSdb.Compare(sourceBlock, compareBlock);

            var comparableBlock = compareBlock as VPS7SystemDataBlock3003;
            // Nothing is rechecked when the base comparison succeeded or when the other block is
            // of another type.
            if (comparableBlock != null && !res)
            {
                if (sourceBlock.SdbCompareInformation.IsParameterDataDifferent)
                {
                    var sourceConns = sourceBlock.RemoteConnections.ToList();
                    var compareConns = comparableBlock.RemoteConnections.ToList();

                    // SequenceEqual depends on order and fails on different counts, so blocks
                    // holding the same connections in a different order keep the flag set.
                    sourceBlock.SdbCompareInformation.IsParameterDataDifferent =
                        !sourceConns.SequenceEqual(compareConns, new LambdaComparer<IVPConnectionNode>((conn1, conn2) =>
                        {
                            // Nodes match on id, CP slot number, active state, access point bytes,
                            // remote address and remote access point bytes; the connection name is
                            // not checked here.
                            return conn1.Id == conn2.Id
                              && conn1.CpSlotNumber == conn2.CpSlotNumber
                              && conn1.IsActive == conn2.IsActive
                              && Enumerable.SequenceEqual(conn1.AccessPoint, conn2.AccessPoint, new LambdaComparer<byte>((b1, b2) => { return b1 == b2; }))
                              && conn1.RemoteNode.Address == conn2.RemoteNode.Address
                              && Enumerable.SequenceEqual(conn1.RemoteNode.AccessPoint, conn2.RemoteNode.AccessPoint, new LambdaComparer<byte>((b1, b2) => { return b1 == b2; }));
                        }));
                }
            }

            return res;
        }
    }
}
