using System.Collections.Generic;
using EcResources.Language;
using Pelnolia.Fieldbus.VPEtherCAT.Data;
using Pelnolia.Fieldbus.VPEtherCAT.Model.AddressManager;
using Xunit;

namespace EtherCATManager.Tests
{
    // The EtherCAT model and configurations hold WPF fields and cannot load under Mono; these tests
    // cover the S7 address rules that run without them: the bus range checks of the stand-alone
    // address manager.
    public class PelnoliaFieldbusVPEtherCATModelTests
    {
        private static VPEcmEthercatAdressManager CreateManager(int imageSize)
        {
            // Bus ranges 0..99 and 100..199 follow each other; 300..399 lies after a gap.
            var ranges = new List<VPAddressRange> { new VPAddressRange(0, 100), new VPAddressRange(100, 100), new VPAddressRange(300, 100) };
            return new VPEcmEthercatAdressManager(null)
            {
                S7BussystemInputAddressRanges = ranges,
                S7BussystemOutputAddressRanges = ranges,
                InputProcessImageSize = imageSize,
                OutputProcessImageSize = imageSize
            };
        }

        [Fact]
        public void ProcessImageSizeMustLieInsideAnInputBusRange()
        {
            var manager = CreateManager(64);
            string error = null;
            Assert.True(manager.CheckProcessImageSize(399, ref error));
            Assert.Null(error);

            Assert.False(manager.CheckProcessImageSize(250, ref error));
            Assert.EndsWith(":0 -> 99,100 -> 199,300 -> 399,", error);
            Assert.False(manager.CheckProcessImageSize(400, ref error));
            Assert.False(manager.CheckProcessImageSize(-1, ref error));
            Assert.DoesNotContain("->", error);
        }

        [Fact]
        public void SlaveBlocksMayRunIntoAnAdjacentBusRangeButNotAcrossAGapOrTheImageEnd()
        {
            var lang = EcLanguageManager.Instance;
            var manager = CreateManager(105);
            var slave = new VPEcSlaveVm { Name = "Slave 1" };
            string error = null;

            Assert.False(manager.CheckIsInputAddressValid(null, 0, 3, ref error));
            Assert.Null(error);

            // 90..110 spans the two adjacent ranges, so only the image end (104) stops it.
            Assert.False(manager.CheckIsInputAddressValid(slave, 90, 110, ref error));
            Assert.Equal(string.Format(lang.GetText(29147), "Slave 1", 105), error);
            Assert.False(manager.CheckIsOutputAddressValid(slave, 90, 110, ref error));
            Assert.Equal(string.Format(lang.GetText(29148), "Slave 1", 105), error);

            // 150..310 would have to cross the gap 200..299; 400..403 lies beyond every range.
            Assert.False(manager.CheckIsInputAddressValid(slave, 150, 310, ref error));
            Assert.Equal(lang.GetText(29019), error);
            error = null;
            Assert.False(manager.CheckIsInputAddressValid(slave, 400, 403, ref error));
            Assert.Equal(lang.GetText(29019), error);
            Assert.False(manager.CheckIsOutputAddressValid(slave, 150, 310, ref error));
            Assert.Equal(lang.GetText(29020), error);
        }
    }
}
