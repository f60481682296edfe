/*
 * Tests the subnet manager returned by VPSubnetToolbox, using small implementations of the
 * controller, device and station interfaces that hold only an address, a mask and an owner name.
 * Manager is one static instance shared by all tests, so each test uses its own 10.x.0.0 network
 * and bus names and deletes the subnets it created at its end. Numbers, names and ID words are
 * given by Initialize and then checked against the other subnets the manager holds. Merging moves
 * interfaces between subnets of the same kind.
 */
namespace EtherCATManager.Tests
{
    using System.Linq;
    using System.Net;

    using Pelnolia.Fieldbus.Base.Contracts.Subnet;
    using Pelnolia.Fieldbus.Base.Subnet;
    using Pelnolia.VPSystem.VPException;
    using Pelnolia.VPSystem.VPObjects.VPModuls;
    using Pelnolia.VPSystem.VPObjects.VPModuls.FieldbusSubnet;

    using Xunit;

    public class PelnoliaFieldbusBaseSubnetTests
    {
        /// <summary>
        /// An Ethernet controller: a subnet is created from it, and its address and mask set the
        /// network.
        /// </summary>
        private class Member : IVPEthernetIpControllerInterface
        {
            public IPAddress IpAddress { get; set; }
            public IPAddress SubnetMask { get; set; }
            public IPAddress RouterAddress { get; set; }
            public IVPDevice OwnerDevice => null;
            public string SubnetInterfaceName => "X1";
            public string OwnerDeviceName { get; set; }
        }

        /// <summary>
        /// An Ethernet device that only has an IP address.
        /// </summary>
        private class Device : IVPEthernetIpDeviceInterface
        {
            public IPAddress IpAddress { get; set; }
            public IVPDevice OwnerDevice => null;
            public string SubnetInterfaceName => "X1";
            public string OwnerDeviceName { get; set; }
        }

        /// <summary>
        /// A Profibus DP interface with no address, used for DP subnets.
        /// </summary>
        private class Station : IVPSubnetInterface
        {
            public string SubnetInterfaceName => "DP";
            public string OwnerDeviceName { get; set; }
        }

        /// <summary>
        /// Static, so subnets created in one test stay registered until that test deletes them.
        /// </summary>
        private static readonly IVPFieldbusSubnetManager Manager = VPSubnetToolbox.SubnetFactoryManagerInstance;

        private static Member Controller(string address) =>
            new Member { IpAddress = IPAddress.Parse(address), SubnetMask = IPAddress.Parse("255.255.255.0"), OwnerDeviceName = "CPU" };

        [Fact]
        public void Initialize_GivesASecondSubnetAFreeNumberNameAndId()
        {
            var first = Manager.CreateEthernetIpSubnet(Controller("10.1.0.1"));
            var second = Manager.CreateEthernetIpSubnet(Controller("10.2.0.1"));
            first.Initialize(1, "InitBus");
            second.Initialize(1, "InitBus");

            // Number 1 is already used by the first subnet, so the second gets another one.
            Assert.NotEqual(first.NumberOfBussystem, second.NumberOfBussystem);
            // The name InitBus is also taken, so the second subnet gets it with the three-digit
            // suffix 001.
            Assert.Equal("InitBus001", second.NameOfBussystem);
            // The low ID word is set to the subnet's number.
            Assert.Equal(second.NumberOfBussystem, second.S7SubnetIdLoWord);
            Assert.False(first.S7SubnetIdHiWord == second.S7SubnetIdHiWord && first.S7SubnetIdLoWord == second.S7SubnetIdLoWord);
            // The second subnet's own ID, passed as hex strings, already belongs to a subnet, so
            // it cannot be assigned again.
            Assert.False(Manager.CanAssignSubnetIdToSubnet(second.S7SubnetIdLoWord.ToString("X"), second.S7SubnetIdHiWord.ToString("X")));
            // A high word that is not hex is refused too.
            Assert.False(Manager.CanAssignSubnetIdToSubnet("1", "no hex"));
            Manager.DeleteSubnet(first);
            Manager.DeleteSubnet(second);
        }

        [Fact]
        public void Initialize_RefusesTheNumberOfASubnetThatSharesOnlyOneIdWord()
        {
            var first = Manager.CreateEthernetIpSubnet(Controller("10.7.0.1"));
            var second = Manager.CreateEthernetIpSubnet(Controller("10.8.0.1"));
            first.Initialize(70, "SharedWordBus");
            second.Initialize(71, "SharedWordBus");
            // Copying the high word makes the two subnets share exactly one ID word, as their low
            // words are their different numbers.
            second.S7SubnetIdHiWord = first.S7SubnetIdHiWord;

            // Asks again for number 70, which the first subnet already holds.
            second.Initialize(70, "SharedWordBus");

            Assert.NotEqual(first.NumberOfBussystem, second.NumberOfBussystem);
            Manager.DeleteSubnet(first);
            Manager.DeleteSubnet(second);
        }

        [Fact]
        public void GetNextFreeIpAddress_SkipsTheAddressesOfControllerAndDevices()
        {
            var subnet = Manager.CreateEthernetIpSubnet(Controller("10.3.0.1"));
            // With the controller at .1 in a /24, the first free address is .2.
            Assert.Equal(IPAddress.Parse("10.3.0.2"), subnet.GetNextFreeIpAddress());

            subnet.AddInterface(new Device { IpAddress = IPAddress.Parse("10.3.0.2") });
            Assert.False(subnet.IsIpAddressFreeInsideSubnet(IPAddress.Parse("10.3.0.2")));
            // Once a device takes .2, the search moves on to .3.
            Assert.Equal(IPAddress.Parse("10.3.0.3"), subnet.GetNextFreeIpAddress());
            Assert.True(subnet.CheckIfAddressIsUniqueWithinPnBus(IPAddress.Parse("10.3.0.3")).IsValid);
            Manager.DeleteSubnet(subnet);
        }

        [Fact]
        public void Membership_RefusesASecondSubnetForAControllerAndDuplicateOrUnknownDevices()
        {
            var controller = Controller("10.4.0.1");
            var subnet = Manager.CreateEthernetIpSubnet(controller);
            // Creating a subnet again from the same controller object throws.
            Assert.Throws<VPSystemException>(() => Manager.CreateEthernetIpSubnet(controller));

            var device = new Device { IpAddress = IPAddress.Parse("10.4.0.2") };
            subnet.AddInterface(device);
            // Adding the same device twice throws, as does removing one that is no longer a
            // member.
            Assert.Throws<VPSystemException>(() => subnet.AddInterface(device));
            subnet.RemoveInterface(device);
            Assert.Throws<VPSystemException>(() => subnet.RemoveInterface(device));
            Manager.DeleteSubnet(subnet);
        }

        [Fact]
        public void MergeSubnets_MovesTheDevicesAndDropsTheSource()
        {
            var from = Manager.CreateEthernetIpSubnet(Controller("10.5.0.1"));
            var to = Manager.CreateEthernetIpSubnet(Controller("10.6.0.1"));
            from.Initialize(50, "MergeFrom");
            to.Initialize(60, "MergeTo");
            var device = new Device { IpAddress = IPAddress.Parse("10.5.0.2") };
            from.AddInterface(device);

            var profibus = Manager.CreateProfibusDpSubnet();
            // An Ethernet subnet cannot be merged into a Profibus DP subnet.
            Assert.Throws<VPSystemException>(() => Manager.MergeSubnets(from, profibus));
            Manager.DeleteSubnet(profibus);
            // Moves the device to the target and removes the source from the manager.
            Manager.MergeSubnets(from, to);

            Assert.Contains(device, to.Interfaces);
            Assert.Empty(from.Interfaces);
            Assert.DoesNotContain(from, Manager.Subnets);
            Manager.DeleteSubnet(to);
        }

        [Fact]
        public void MergeSubnets_MovesTheStationsOfAProfibusSubnet()
        {
            // DP subnets take station interfaces that have no IP address.
            var from = Manager.CreateProfibusDpSubnet();
            var to = Manager.CreateProfibusDpSubnet();
            from.Initialize(80, "DpFrom");
            to.Initialize(81, "DpTo");
            var station = new Station { OwnerDeviceName = "ET200" };
            from.AddInterface(station);

            Manager.MergeSubnets(from, to);

            Assert.Contains(station, to.Interfaces);
            Manager.DeleteSubnet(to);
        }
    }
}
