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
                Assert.True(device.GenerateEni(stream));
                var eni = XDocument.Parse(System.Text.Encoding.UTF8.GetString(stream.ToArray()).TrimStart('\uFEFF'));
                return eni.Root.Element("Config").Element("ProcessImage").Element("Inputs");
            }
        }

        [Fact]
        public void AliasAddedOnTheVariablesTab_IsAVariableOfTheEni()
        {
            using (var app = new EcAppInstance())
            {
                var slave = OneSlave(app);
                var variable = slave.VariablesData.Variables.Single(v => v.Name == "In0");
                var boolType = EcEniSlaveCoe.CoeGenOdDataTypes(slave.EniSlave).First(t => t.BitSize == 1);

                // The alias dialog's values: bit 3 of the input word.
                Assert.True(slave.VariablesData.AddAlias(variable.Pdo, variable.PdoEntry, 3, "Ready", boolType));

                var inputs = Inputs(slave.Device);
                var entry = inputs.Elements("Variable").Single(v => v.Element("Name").Value.EndsWith(".In0"));
                var alias = inputs.Elements("Variable").Single(v => v.Element("Name").Value.EndsWith("Ready"));
                Assert.Equal(boolType.Name, alias.Element("DataType").Value);
                Assert.Equal("1", alias.Element("BitSize").Value);
                Assert.Equal((uint)entry.Element("BitOffs") + 3, (uint)alias.Element("BitOffs"));
            }
        }
    }
}
