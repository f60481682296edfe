namespace EtherCATManager.Tests
{
    using System.Linq;
    using System.Net;

    using Pelnolia.VPSystem.VPTypes.BaseTypes;
    using Pelnolia.VPSystem.VPTypes.Extension;
    using Pelnolia.VPSystem.VPTypes.Validation;

    using Xunit;

    public class PelnoliaVPSystemVPTypesTests
    {
        [Fact]
        public void IsInSameSubnet_ComparesOnlyTheMaskedPart()
        {
            var a = IPAddress.Parse("192.168.0.10");
            Assert.True(a.IsInSameSubnet(IPAddress.Parse("192.168.0.200"), IPAddress.Parse("255.255.255.0")));
            Assert.False(a.IsInSameSubnet(IPAddress.Parse("192.168.1.10"), IPAddress.Parse("255.255.255.0")));
            Assert.True(a.IsInSameSubnet(IPAddress.Parse("192.168.1.10"), IPAddress.Parse("255.255.0.0")));
        }

        [Fact]
        public void NextFreeAddressArithmetic_StartsAfterTheNetworkAndCarriesOver()
        {
            // The host part is cleared to give the network 10.0.5.0. The first usable address is
            // that plus one.
            var first = IPAddress.Parse("10.0.5.77").GetFirstUsableIpAddress(IPAddress.Parse("255.255.255.0"));
            Assert.Equal(IPAddress.Parse("10.0.5.1"), first);
            Assert.Equal(IPAddress.Parse("192.168.1.0"), IPAddress.Parse("192.168.0.255").IncrementIpAddress(1U));
        }

        [Fact]
        public void VPIpAddress_TryParse_AcceptsIPv4Only()
        {
            Assert.True(VPIpAddress.TryParse("192.168.0.1", out var address));
            Assert.Equal(IPAddress.Parse("192.168.0.1"), address);
            // An IPv6 text is refused even though it is a valid address, and the out value is set
            // to null.
            Assert.False(VPIpAddress.TryParse("fe80::1", out address));
            Assert.Null(address);
            Assert.False(VPIpAddress.TryParse("no address", out _));
            Assert.False(VPIpAddress.TryParse(null, out _));
        }

        [Fact]
        public void ConcurrentList_AddIfNotExists_KeepsEachErrorOnce_AndTryRemoveTakesItOut()
        {
            var errors = new VPConcurrentList<int>();
            Assert.True(errors.AddIfNotExists(20001041));
            // A duplicate returns false and leaves a single copy.
            Assert.False(errors.AddIfNotExists(20001041));
            Assert.Equal(1, errors.Count);
            Assert.True(errors.TryRemove(20001041));
            Assert.False(errors.Any());
        }

        [Fact]
        public void ProfinetDeviceName_FollowsTheDnsRules()
        {
            // 0 means valid. Dots split the name into labels, and each label is checked on its
            // own.
            Assert.Equal(0, VPProfinetNameValidation.ValidateDnsDeviceName("pelnolia-slio-cpu015-cefpr00"));
            Assert.Equal(0, VPProfinetNameValidation.ValidateDnsDeviceName("line-1.station-2"));
            Assert.Equal(VPProfinetNameValidation.NameEmpty, VPProfinetNameValidation.ValidateDnsDeviceName(""));
            Assert.Equal(VPProfinetNameValidation.InvalidCharacter, VPProfinetNameValidation.ValidateDnsDeviceName("Device_1"));
            Assert.Equal(VPProfinetNameValidation.HyphenAtLabelBorder, VPProfinetNameValidation.ValidateDnsDeviceName("-device"));
            // The empty label between the two dots counts as a length fault. So does a
            // 64-character label, one more than the 63 allowed.
            Assert.Equal(VPProfinetNameValidation.LabelLength, VPProfinetNameValidation.ValidateDnsDeviceName("a..b"));
            Assert.Equal(VPProfinetNameValidation.LabelLength, VPProfinetNameValidation.ValidateDnsDeviceName(new string('a', 64)));
            // A name in dotted-decimal form is refused even though each label is otherwise valid.
            Assert.Equal(VPProfinetNameValidation.IpAddressForm, VPProfinetNameValidation.ValidateDnsDeviceName("192.168.0.1"));
            // A first label of the "port-001" form is reserved.
            Assert.Equal(VPProfinetNameValidation.ReservedPortName, VPProfinetNameValidation.ValidateDnsDeviceName("port-001.plc"));
        }
    }
}
