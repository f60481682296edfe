namespace EtherCATManager.Tests
{
    using System.Collections.Generic;
    using System.Xml.Linq;

    using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile;
    using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;

    using Xunit;

    public class GsdmlParserFaultTests
    {
        /// <summary>
        /// An empty ISO15745Profile root is enough for the objects under test; the file name
        /// follows the GSDML naming pattern.
        /// </summary>
        static VPGsdmlFile GsdmlFile() => new VPGsdmlFile(new XDocument(new XElement("ISO15745Profile")), "GSDML-V2.3-Test-20200101.xml");

        /// <summary>
        /// UsedInSubSlots is always empty; only allowed and fixed subslots vary between the calls.
        /// </summary>
        static VPSubModuleItemRef SubmoduleRef(VPGsdmlFile file, string allowed, string fixedIn) => new VPSubModuleItemRef(file)
        {
            SubModuleItemTarget = "SM1",
            AllowedInSubSlots = new VPGsdmlValueList(allowed),
            UsedInSubSlots = new VPGsdmlValueList(string.Empty),
            FixedInSubSlots = new VPGsdmlValueList(fixedIn)
        };

        [Fact]
        public void ParameterRef_WithoutBitOffset_StartsAtBitZeroAndTakesTheUnsigned8Range()
        {
            var item = new VPParameterDataItemRef(GsdmlFile()) { RootObject = XElement.Parse("<Ref DataType=\"Unsigned8\" ByteOffset=\"2\" BitLength=\"3\" />") };

            Assert.True(item.Parse());
            Assert.Equal(0, item.BitPosition);
            // No BitOffset means bit 0, so 3 bits end at bit 0 + 3 - 1 = 2.
            Assert.Equal(2, item.EndBit);
            Assert.Equal(0d, item.MinValue);
            // The range follows the Unsigned8 data type, not the 3-bit length.
            Assert.Equal(255d, item.MaxValue);
        }

        [Fact]
        public void SubmoduleFixedInASubslot_IsFixedAndUsedEvenAfterAnotherReferenceOnlyAllowedIt()
        {
            var file = GsdmlFile();
            var submodule = new VPSubModuleItem(file, null) { ModuleId = "SM1" };
            file.SubModules = new List<VPSubModuleItem> { submodule };

            // Both references point at the same submodule; this first one only allows subslots 1
            // to 4.
            VPGsdmlParserHelper.CreateDefaultSubModuleEntries(new List<VPSubModuleItemRef> { SubmoduleRef(file, "1..4", string.Empty) });
            var entries = VPGsdmlParserHelper.CreateDefaultSubModuleEntries(new List<VPSubModuleItemRef> { SubmoduleRef(file, string.Empty, "1") });

            Assert.Equal(1, Assert.Single(entries).Item1);
            // The fixed reference sets the flags even though the earlier call saw the submodule
            // only as allowed.
            Assert.True(submodule.FixedInSubslot);
            Assert.True(submodule.UsedInSubslot);
        }

        [Fact]
        public void SubslotValue_IsNullForSubslotsUpToTen()
        {
            var accessPoint = new VPDeviceAccessPointItem(GsdmlFile());

            Assert.Null(accessPoint.ReturnSubslotValue(2, 5));
            // Subslot 5 yields null, while 35 yields a value, 5.
            Assert.Equal(5d, accessPoint.ReturnSubslotValue(2, 35));
        }
    }
}
