/*
 * Tests for the S7 compiler and the configuration layer: block status parsing for monitoring,
 * module address records, parameter value limits, saving and loading of parameter groups, and
 * comparison of I/O system data blocks. Internal types are reached by name through reflection, and
 * objects are built without their constructors, so each test sets the fields its code path reads.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml.Linq;
using Pelnolia.BuildEnvironment.Contracts;
using Pelnolia.S7System.CompilerManagement.Arguments;
using Pelnolia.S7System.S7Compiler.Controller;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.Implementations;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockComparers;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Xunit;

namespace EtherCATManager.Tests
{
    public class S7CompilerAndConfigurationFaultTests
    {
        // The block status service as the build environment hands it in: line 3 is reported twice.
        private class StatusService : IVPBlockStatusService
        {
            /// <summary>
            /// Only ParseBlockStatus is used by the monitoring parse; the other members return
            /// nothing.
            /// </summary>
            public void SetPduSize(int pduSize) { }
            public VPCreateBlockStatusSettingsResponse CreateBlockStatusSettings(VPCreateBlockStatusSettingsRequest request) => null;
            public VPGetAddressOfAbsoluteLineResponse GetAddressOfAbsoluteLine(VPGetAddressOfAbsoluteLineRequest request) => null;

            public VPParseBlockStatusResponse ParseBlockStatus(VPParseBlockStatusRequest request) =>
                new VPParseBlockStatusResponse { BlockStatusInfos = new[] { new VPBlockStatusInfo { Line = 3 }, new VPBlockStatusInfo { Line = 6 }, new VPBlockStatusInfo { Line = 3 } } };
        }

        [Fact]
        public void MonitoringParseFillsGapsAndKeepsARepeatedLine()
        {
            // The byte array is given the length passed next to it, 4.
            var arg = new VPCompilerBlockStatusParserArguments(null, new byte[4], 4, new StatusService());

            // The parse runs on a worker task so that a parse that never ends fails after the
            // timeout instead of blocking the test run.
            var parse = Task.Run(() => new VPS7CompileControllerMonitoring().Call(arg));

            Assert.True(parse.Wait(TimeSpan.FromSeconds(5)), "parsing did not end");
            Assert.True(parse.Result);
            Assert.Equal(new[] { 3, 3, 4, 5, 6 }, arg.StatusLines.Select(line => (int)line.Line));
        }

        [Fact]
        public void ModuleAddressRecordsAreReadBackAsWritten()
        {
            // With true, CreateStream writes the 12-byte form that includes the child slot.
            var record = new VPS7ModuleAdressInfo { LogicalAdress = 2046, ChildSlotNumber = 2, TypeCode = 0xA7C4 }.CreateStream(true);

            // The 12-byte record with child slot, and the same record cut to its 10 bytes.
            var withChildSlot = new VPS7ModuleAdressInfo(record, 0, true);
            // Both readers get true, so the reader has to accept a record that lacks the child
            // slot bytes.
            var withoutChildSlot = new VPS7ModuleAdressInfo(record.Take(10).ToArray(), 0, true);

            Assert.Equal(2046, withChildSlot.LogicalAdress);
            Assert.Equal(2, withChildSlot.ChildSlotNumber);
            Assert.Equal(2046, withoutChildSlot.LogicalAdress);
            // The cut record still yields the address and the type code, so both lie within its
            // first 10 bytes.
            Assert.Equal(0xA7C4, withoutChildSlot.TypeCode);
        }

        [Fact]
        public void ValidValuesInDescendingOrderAcceptTheirLargestValue()
        {
            // The valid values are listed in descending order, so the last value listed is the
            // smallest.
            var definition = XElement.Parse(
                "<parameter><definition dataType=\"BYTE\" isEditable=\"true\"><validValues><validValue value=\"5\"/><validValue value=\"3\"/></validValues></definition>" +
                "<configuration defaultValue=\"3\"/></parameter>");
            var value = new VPS7ParameterValue(definition);

            value.ValueAsString = "5";

            // MaxValue has to be the largest valid value, 5, and not the last one listed.
            Assert.Equal(5, value.MaxValue);
            Assert.True(value.IsValid);
        }

        [Fact]
        public void StoredParameterGroupsAreLoadedBackIntoTheirOwnGroups()
        {
            // The element's constructor needs WPF: its stored data is set on a bare element.
            var element = (VPElementParameter)FormatterServices.GetUninitializedObject(typeof(VPElementParameter));
            // Sets the compiler-generated backing field of the ItemData auto-property, because the
            // constructor that would set it did not run.
            typeof(VPItem).GetField("<ItemData>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(element, new VPItemDataObjectDevice());
            var configuration = new VPS7ParameterConfiguration(element) { ParameterGroups = new Collection<IVPS7ParameterGroup>() };
            // Both groups hold a parameter with identifier 1, so only the group identifier can
            // tell their stored values apart.
            foreach (var id in new byte[] { 1, 2 })
            {
                var parameter = new VPS7Parameter(null) { Identifier = 1, Value = new VPS7ParameterValue(XElement.Parse(
                    "<parameter><definition dataType=\"BYTE\" isEditable=\"true\"/><configuration defaultValue=\"0\"/></parameter>")) };
                // The group type is found by name and built with the configuration as its owner
                // and no XML.
                var group = (IVPS7ParameterGroup)typeof(VPS7Parameter).Assembly.GetType(typeof(VPS7Parameter).FullName + "Group")
                    .GetConstructor(new[] { typeof(IVPS7BlockParameterGroupOwner), typeof(XContainer) }).Invoke(new object[] { configuration, null });
                group.GroupIdentifier = id;
                group.Parameters = new[] { parameter };
                configuration.ParameterGroups.Add(group);
            }
            configuration[1][1].Value.ValueAsString = "5";
            configuration[2][1].Value.ValueAsString = "7";
            configuration.Save();
            // Resetting both values to 0 after Save means the asserts below can pass only if Load
            // restores them.
            configuration[1][1].Value.ValueAsString = "0";
            configuration[2][1].Value.ValueAsString = "0";

            Assert.True(configuration.Load());

            Assert.Equal("5", configuration[1][1].Value.ValueAsString);
            Assert.Equal("7", configuration[2][1].Value.ValueAsString);
        }

        // The blocks' constructors need WPF, and blocks 100-103, their sections and sub-blocks are
        // internal: a bare block of rack 0 as read from a stream, with equal streams, no modules
        // and the given section binaries. The blocks share one header: two headers differ in their
        // time stamps, whose message needs WPF.
        private static readonly VPS7SystemBlockHeader IoBlockHeader = new VPS7SystemBlockHeader { BlockType = EVPBlockTypes.SDB, BlockNumber = 100 };

        private static VPS7SystemDataBlock IoBlock(params byte[][] binaries)
        {
            var assembly = typeof(VPS7SystemDataBlock).Assembly;
            var ns = typeof(VPS7SystemDataBlock).Namespace + ".";
            // The internal 010X block type is found by name and created without a constructor.
            var sdb = (VPS7SystemDataBlock)FormatterServices.GetUninitializedObject(assembly.GetType(ns + "VPS7SystemDataBlock010X"));
            sdb.TypeIdentifier = 100;
            sdb.SystemBlockHeader = IoBlockHeader;
            sdb.ParameterBlock = (IVPSDBParameterBlock)Activator.CreateInstance(assembly.GetType(ns + "VPSDBParameterBlock"), sdb);
            // All blocks get the same parameter stream (1) and trail stream (2), so only the
            // sections can differ between them.
            sdb.ParameterBlock.ParameterStream = new byte[] { 1 };
            sdb.ComponentBlock = (IVPSDBComponentBlock)Activator.CreateInstance(assembly.GetType(ns + "VPSDBComponentBlock"), sdb);
            sdb.TrailBlock = new VPSDBTrailBlock(sdb) { TrailStream = new byte[] { 2 } };
            // Sets the backing field of the Components auto-property to an empty collection, so
            // the compare finds no modules.
            sdb.GetType().GetField("<Components>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(sdb, new Collection<ICmpIo>());
            var sectionType = assembly.GetType(ns + "VPS7100Section");
            // The section type is internal, so its typed collection is built with MakeGenericType
            // and filled through IList.
            var sections = (System.Collections.IList)Activator.CreateInstance(typeof(Collection<>).MakeGenericType(sectionType));
            foreach (var binary in binaries)
            {
                var section = Activator.CreateInstance(sectionType);
                sectionType.GetProperty("Binary").SetValue(section, binary);
                sections.Add(section);
            }
            sdb.GetType().GetProperty("S7100Sections").SetValue(sdb, sections);
            return sdb;
        }

        [Fact]
        public void IoBlockCompareKeepsTheDifferenceOfAnEarlierSection()
        {
            var source = IoBlock(new byte[] { 4 }, new byte[] { 3 });

            // The first section differs (4 against 5) and the second is equal (3). The later equal
            // section must not clear the difference already found.
            Assert.False(VPComparerFactory.CompareSystemDataBlock(source, IoBlock(new byte[] { 5 }, new byte[] { 3 })));
            Assert.True(source.SdbCompareInformation.IsParameterBinaryDifferent);
        }

        [Fact]
        public void IoBlockCompareReportsASectionMissingFromTheCompareBlock()
        {
            var source = IoBlock(new byte[] { 4 }, new byte[] { 3 });

            // The compare block has only one section, so the source's second section has no
            // partner.
            Assert.False(VPComparerFactory.CompareSystemDataBlock(source, IoBlock(new byte[] { 4 })));
            Assert.True(source.SdbCompareInformation.IsParameterBinaryDifferent);
        }
    }
}
