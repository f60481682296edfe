using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Pelnolia.BuildEnvironment.Contracts;
using Pelnolia.S7System.CompilerManagement.Arguments;
using Pelnolia.S7System.S7Compiler.Controller;
using Pelnolia.S7System.S7Configuration.Implementations;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;
using Xunit;

namespace EtherCATManager.Tests
{
    public class S7CompilerAndConfigurationFaultTests
    {
        // The block status service as the build environment hands it in: line 3 is reported twice.
        private class StatusService : IVPBlockStatusService
        {
            public void SetPduSize(int pduSize) { }
            public VPCreateBlockStatusSettingsResponse CreateBlockStatusSettings(VPCreateBlockStatusSettingsRequest request) => null;
            public VPGetAddressOfAbsoluteLineResponse GetAddressOfAbsoluteLine(VPGetAddressOfAbsoluteLineRequest request) => null;

            public VPParseBlockStatusResponse ParseBlockStatus(VPParseBlockStatusRequest request) =>
                new VPParseBlockStatusResponse { BlockStatusInfos = new[] { new VPBlockStatusInfo { Line = 3 }, new VPBlockStatusInfo { Line = 6 }, new VPBlockStatusInfo { Line = 3 } } };
        }

        [Fact]
        public void MonitoringParseFillsGapsAndKeepsARepeatedLine()
        {
            var arg = new VPCompilerBlockStatusParserArguments(null, new byte[4], 4, new StatusService());

            // Runs on a task so that a parse stuck in a loop fails after five seconds instead of
            // hanging the run.
            var parse = Task.Run(() => new VPS7CompileControllerMonitoring().Call(arg));

            Assert.True(parse.Wait(TimeSpan.FromSeconds(5)), "parsing did not end");
            Assert.True(parse.Result);
            // Lines come back sorted. The gap between 3 and 6 is filled with 4 and 5, and the
            // repeated 3 is kept.
            Assert.Equal(new[] { 3, 3, 4, 5, 6 }, arg.StatusLines.Select(line => (int)line.Line));
        }

        [Fact]
        public void ModuleAddressRecordsAreReadBackAsWritten()
        {
            // CreateStream(true) writes the record in its form with the child slot.
            var record = new VPS7ModuleAdressInfo { LogicalAdress = 2046, ChildSlotNumber = 2, TypeCode = 0xA7C4 }.CreateStream(true);

            // The 12-byte record with child slot, and the same record cut to its 10 bytes.
            var withChildSlot = new VPS7ModuleAdressInfo(record, 0, true);
            // The 10-byte form has no child-slot bytes. The address and the type code must still
            // read from it.
            var withoutChildSlot = new VPS7ModuleAdressInfo(record.Take(10).ToArray(), 0, true);

            Assert.Equal(2046, withChildSlot.LogicalAdress);
            Assert.Equal(2, withChildSlot.ChildSlotNumber);
            Assert.Equal(2046, withoutChildSlot.LogicalAdress);
            Assert.Equal(0xA7C4, withoutChildSlot.TypeCode);
        }

        [Fact]
        public void ValidValuesInDescendingOrderAcceptTheirLargestValue()
        {
            // The valid values are listed 5 then 3. The maximum must be the largest value, not the
            // first or the last one listed.
            var definition = XElement.Parse(
                "<parameter><definition dataType=\"BYTE\" isEditable=\"true\"><validValues><validValue value=\"5\"/><validValue value=\"3\"/></validValues></definition>" +
                "<configuration defaultValue=\"3\"/></parameter>");
            var value = new VPS7ParameterValue(definition);

            value.ValueAsString = "5";

            // If MaxValue came out as 3, the value 5 would fail validation.
            Assert.Equal(5, value.MaxValue);
            Assert.True(value.IsValid);
        }
    }
}
