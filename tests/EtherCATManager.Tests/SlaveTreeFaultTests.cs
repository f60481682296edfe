namespace EtherCATManager.Tests
{
    using System.Collections.Generic;
    using System.Linq;

    using EcCore;

    using Xunit;

    using PortName = EcCore.EcSlave.SlavePort.PortName;

    /// <summary>
    /// The bus tree's sorting and its detaching of slaves.
    /// </summary>
    public class SlaveTreeFaultTests : IClassFixture<EcEniEngineEsiFolder>
    {
        /// <summary>
        /// Creates slaves of the fixture's ESI type on the device. Their links exist only in the
        /// tree built by each test.
        /// </summary>
        static List<EcSlave> CreateSlaves(EcDevice device, int count)
        {
            return Enumerable.Range(0, count)
                .Select(i => device.CreateSlave(EcEniEngineEsiFolder.VendorId, EcEniEngineEsiFolder.ProductCode, EcEniEngineEsiFolder.RevisionNo))
                .ToList();
        }

        [Fact]
        public void Tree_ASlaveWithTwoParents_StillSortsAndSerializesEveryEntry()
        {
            var app = new EcAppInstance();
            var device = app.Configuration.CreateDevice(null);
            Assert.True(app.Configuration.AddDevice(device));
            var s = CreateSlaves(device, 2);

            var tree = new EcTree();
            tree.Add(device, s[0]);
            tree.Add(s[0], s[1], EcTree.PortNameToPort(PortName.EPortB));
            // s[1] now has two parents: port B of s[0] and the device itself.
            tree.Add(device, s[1]);

            // All three entries must survive sorting and serialization, with none dropped or
            // looped on.
            Assert.Equal(3, tree.SortedEntries.Count);
            Assert.Equal(3, ((List<EcTree.ConfigEntry>)tree.Serialize()).Count);
        }

        [Fact]
        public void Tree_DetachOfASlaveWithChildrenOnTwoPortsIsRefused_AndLeavesItsLinkAsItWas()
        {
            var app = new EcAppInstance();
            var device = app.Configuration.CreateDevice(null);
            Assert.True(app.Configuration.AddDevice(device));
            var s = CreateSlaves(device, 4);

            var tree = new EcTree();
            tree.Add(device, s[0]);
            tree.Add(s[0], s[1], EcTree.PortNameToPort(PortName.EPortB));
            tree.Add(s[1], s[2], EcTree.PortNameToPort(PortName.EPortB));
            // s[1] now has children on two ports, B and C.
            tree.Add(s[1], s[3], EcTree.PortNameToPort(PortName.EPortC));

            // Null means the detach was refused.
            Assert.Null(tree.DisconnectSlaves(new List<EcSlave> { s[1] }));

            // The refusal must leave s[1]'s link to s[0] exactly as it was: the same parent, type
            // and port.
            var link = tree.Entries.Single(e => e.Src == s[1]);
            Assert.Same(s[0], link.Dst);
            Assert.Equal(EcTree.EntryType.ESlave, link.Type);
            Assert.Equal(EcTree.PortNameToPort(PortName.EPortB), link.TypeDataAsUint);
        }
    }
}
