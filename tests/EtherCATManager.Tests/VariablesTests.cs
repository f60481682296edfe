namespace EtherCATManager.Tests
{
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    using EcCore;
    using EcEniEngine;

    using Xunit;

    public class VariablesTests : IClassFixture<EcEniEngineEsiFolder>
    {
        /// <summary>
        /// One slave appended to a new device, so its variables are at known places in the ENI.
        /// </summary>
        static EcSlave OneSlave(EcAppInstance app)
        {
            var device = EcDevice.CreateDevice(app.Configuration);
            var slave = device.CreateSlave(EcEniEngineEsiFolder.VendorId, EcEniEngineEsiFolder.ProductCode, EcEniEngineEsiFolder.RevisionNo);
            Assert.True(device.AppendSlave(slave));
            return slave;
        }

        static XElement Inputs(EcDevice device)
        {
            using (var stream = new MemoryStream())
            {
                // The generated ENI may begin with a byte-order mark. It is trimmed off the
                // decoded text before the text is parsed as XML.
                Assert.True(device.GenerateEni(stream));
                var eni = XDocument.Parse(System.Text.Encoding.UTF8.GetString(stream.ToArray()).TrimStart('\uFEFF'));
                return eni.Root.Element("Config").Element("ProcessImage").Element("Inputs");
            }
        }

        [Fact]
        public void AliasAddedOnTheVariablesTab_AndTraceVariables_AreVariablesOfTheEni()
        {
            using (var app = new EcAppInstance())
            {
                var slave = OneSlave(app);
                var variable = slave.VariablesData.Variables.Single(v => v.Name == "In0");
                // The first generated object-dictionary data type that is one bit wide.
                var boolType = EcEniSlaveCoe.CoeGenOdDataTypes(slave.EniSlave).First(t => t.BitSize == 1);

                // The alias dialog's values: bit 3 of the input word.
                Assert.True(slave.VariablesData.AddAlias(variable.Pdo, variable.PdoEntry, 3, "Ready", boolType));
                // The trace tab's variables sit behind the cyclic inputs.
                Assert.True(slave.Device.TraceData.AddVariable(new EcDeviceCfgTraceData.Variable { Name = "Cycle", BitSize = 16, DataType = "UINT" }));

                var inputs = Inputs(slave.Device);
                // Entry names carry a path prefix, so the lookup matches on the ending.
                var entry = inputs.Elements("Variable").Single(v => v.Element("Name").Value.EndsWith(".In0"));
                var alias = inputs.Elements("Variable").Single(v => v.Element("Name").Value.EndsWith("Ready"));
                Assert.Equal(boolType.Name, alias.Element("DataType").Value);
                Assert.Equal("1", alias.Element("BitSize").Value);
                // The alias sits at the entry's bit offset plus 3.
                Assert.Equal((uint)entry.Element("BitOffs") + 3, (uint)alias.Element("BitOffs"));
                var trace = inputs.Elements("Variable").Single(v => v.Element("Name").Value == "Cycle");
                // The trace variable must start at least 16 bits after In0 starts, past the input
                // word.
                Assert.True((uint)trace.Element("BitOffs") >= (uint)entry.Element("BitOffs") + 16);
                // It must also end within the input image, whose size is given in bytes.
                Assert.True((uint)trace.Element("BitOffs") + 16 <= 8 * (uint)inputs.Element("ByteSize"));
            }
        }

        [Fact]
        public void RenameOnTheVariablesTab_NamesTheEntry_OrWithCompleteNamesReplacesTheWholeName()
        {
            using (var app = new EcAppInstance())
            {
                var slave = OneSlave(app);
                var variables = slave.VariablesData;
                // With false, only the entry's name changes, and the path in front of it is kept.
                variables.WriteName(variables.Variables.Single(v => v.Name == "In0"), "Level", false);
                // With true, the given text becomes the whole variable name.
                variables.WriteName(variables.Variables.Single(v => v.Name == "Out0"), "Line.Valve", true);

                // Parent is the process image, so both inputs and outputs are searched.
                var names = Inputs(slave.Device).Parent.Descendants("Variable").Select(v => v.Element("Name").Value).ToList();
                Assert.Contains(names, n => n.EndsWith(".In.Level"));
                Assert.Contains("Line.Valve", names);
                Assert.DoesNotContain(names, n => n.EndsWith(".In0") || n.EndsWith(".Out0"));
                // The complete name leaves the entry's own name as it was.
                Assert.Equal("Out0", variables.Variables.Single(v => v.PdoEntryIndex == 0x7000 && v.PdoEntrySubIndex == 1).Name);
            }
        }
    }
}
