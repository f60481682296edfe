namespace EtherCATManager.Tests
{
    using System;
    using System.Linq;

    using Pelnolia.S7System.S7Connections;
    using Pelnolia.S7System.S7Connections.Model;
    using Pelnolia.VPSystem.VPObjects.VPConnections;
    using Pelnolia.VPSystem.VPObjects.VPData;

    using Xunit;

    public class PelnoliaS7SystemS7ConnectionsTests
    {
        [Fact]
        public void DeviceConnections_AreSavedInTheConfiguration_AndLoadedBackWithTheirKind()
        {
            var partner = new VPS7ConnectionNode();
            var s7 = new VPS7ConnectionNode { Id = 3, Name = "PLC1-3", ResourceId = 17, CpSlotNumber = 4, IsActive = true, Address = "192.168.0.10", RemoteNode = partner };
            var tcp = new VPTcpConnectionNode { Id = 4, Name = "PLC1-4", Port = 2001 };
            var undefined = new VPS7UndefinedConnectionNode { Name = "UNSP-0", ResourceId = 3, Address = "192.168.0.1" };
            var manager = new VPDeviceConnectionManager(null);
            manager.AddConnection(s7);
            manager.AddConnection(tcp);
            manager.AddUndefinedConnection(undefined);
            // A fresh device's configuration is the save target. A second manager loads it, so
            // nothing is shared with the first.
            var configuration = new VPItemDataObjectDevice().Configurations;

            manager.Save(configuration);
            var loaded = new VPDeviceConnectionManager(null);
            loaded.Load(configuration);

            // The undefined connection is kept apart. Connections holds only the two defined
            // nodes, and AllConnections holds the undefined one as well.
            Assert.Equal(2, loaded.Connections.Count);
            var loadedS7 = Assert.IsType<VPS7ConnectionNode>(loaded.Connections[0]);
            // The serialization guid is saved with the node, so the loaded node keeps its
            // identity.
            Assert.Equal(s7.SerializationGuid, loadedS7.SerializationGuid);
            // The partner is found again through its guid once the project resolves remote nodes.
            Assert.Equal(partner.SerializationGuid, loadedS7.RemoteNodeSerializationGuid);
            // Id and ResourceId come back as bytes.
            Assert.Equal(new object[] { (byte)3, "PLC1-3", (byte)17, 4, true, "192.168.0.10" },
                new object[] { loadedS7.Id, loadedS7.Name, loadedS7.ResourceId, loadedS7.CpSlotNumber, loadedS7.IsActive, loadedS7.Address });
            Assert.Equal((ushort)2001, Assert.IsType<VPTcpConnectionNode>(loaded.Connections[1]).Port);
            var loadedUndefined = Assert.IsType<VPS7UndefinedConnectionNode>(Assert.Single(loaded.AllConnections.Except(loaded.Connections)));
            Assert.Equal("192.168.0.1", loadedUndefined.Address);
        }

        [Fact]
        public void ConnectionLists_FilterS7OnboardAndHiddenConnections()
        {
            // A connection on slot 2 counts as onboard, and one on slot 4 does not.
            var onboard = new VPS7ConnectionNode { CpSlotNumber = 2 };
            var onCp = new VPS7ConnectionNode { CpSlotNumber = 4 };
            var tcp = new VPTcpConnectionNode { CpSlotNumber = 2 };
            var undefined = new VPS7UndefinedConnectionNode { RemoteNode = onCp };
            var manager = new VPDeviceConnectionManager(null);
            manager.AddConnection(onboard);
            manager.AddConnection(onCp);
            manager.AddConnection(tcp);
            manager.AddUndefinedConnection(undefined);

            // S7Connections leaves out TCP nodes and undefined connections.
            Assert.Equal(new IVPConnectionNode[] { onboard, onCp }, manager.S7Connections);
            Assert.Equal(new IVPConnectionNode[] { onboard }, manager.OnboardS7Connections);
            // A connection whose partner is undefined is not drawn.
            Assert.Equal(new IVPConnectionNode[] { onboard, tcp }, manager.VisualisableConnections);

            // Removing a connection also drops it from the filtered lists.
            manager.RemoveConnection(onboard);
            Assert.Empty(manager.OnboardS7Connections);
        }

        [Fact]
        public void AccessPoint_EncodesTheEndpointOfEachConnectionKind()
        {
            // Port 2000 is 0x07D0, written high byte first.
            Assert.Equal(new byte[] { 0x07, 0xD0 }, new VPTcpConnectionNode { Port = 2000 }.AccessPoint);
            // An S7 access point is the resource id followed by the slot number.
            Assert.Equal(new byte[] { 0x10, 4 }, new VPS7ConnectionNode { ResourceId = 0x10, CpSlotNumber = 4 }.AccessPoint);
            // A one-sided remote connection is always opened on the CPU's slot 2.
            Assert.Equal(new byte[] { 3, 2 }, new VPS7OneSidedRemoteConnectionNode { ResourceId = 3, CpSlotNumber = 5 }.AccessPoint);

            var isoOnTcp = new VPIsoOnTcpConnectionNode();
            // The six-character TSAP string gives six bytes and reads back unchanged.
            isoOnTcp.SetTsapFromString("UNSP-0");
            Assert.Equal(new byte[] { 0x55, 0x4E, 0x53, 0x50, 0x2D, 0x30 }, isoOnTcp.AccessPoint);
            Assert.Equal("UNSP-0", isoOnTcp.GetTsapAsString());
        }

        [Fact]
        public void StoreAndRemove_WithoutStoreStrategy_Throw()
        {
            var node = new VPS7ConnectionNode();

            // A node without a store strategy throws a plain Exception naming StoreStartegy, on
            // Store and on Remove alike.
            Assert.Contains("StoreStartegy", Assert.Throws<Exception>(() => node.Store()).Message);
            Assert.Contains("StoreStartegy", Assert.Throws<Exception>(() => node.Remove()).Message);
        }
    }
}
