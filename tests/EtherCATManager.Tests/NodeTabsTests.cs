namespace EtherCATManager.Tests
{
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    using EcCore;

    using Xunit;

    /// <summary>
    /// The node tabs (CfgPdoViewModel, PdoEditDialogViewModel) through the model calls they make;
    /// their WPF view models do not load under Mono.
    /// </summary>
    public class NodeTabsTests : IClassFixture<EcEniEngineEsiFolder>
    {
        [Fact]
        public void PdoTab_PdoAddedAssignedAndGivenAnEntry_ReachesTheEni()
        {
            var app = new EcAppInstance();
            var device = app.Configuration.CreateDevice(null);
            Assert.True(app.Configuration.AddDevice(device));
            var slave = device.CreateSlave(EcEniEngineEsiFolder.VendorId, EcEniEngineEsiFolder.ProductCode, EcEniEngineEsiFolder.RevisionNo);
            Assert.True(device.AppendSlave(slave));
            var pdos = slave.PdosData;

            // Add: the dialog's object, no sync manager chosen; then the tab's check box assigns it.
            Assert.True(pdos.Add(new EcSlaveCfgPdo.Pdo { Index = 0x1A01, Name = "Extra" }, new System.Collections.Generic.List<uint>(), null));
            var pdo = pdos.InputPdos.Single(p => p.Index == 0x1A01);
            Assert.True(pdos.ChangeAssignment(pdo, true));

            // Edit (of the object the refreshed tab shows): the dialog adds the entry to its copy of
            // the entries, which the tab writes back.
            pdo = pdos.InputPdos.Single(p => p.Index == 0x1A01);
            var entries = pdo.PdoEntries.Select(e => e.Clone()).ToList();
            entries.Add(new EcSlaveCfgPdo.PdoEntry { Name = "Counter", Index = 0x6010, Subindex = 1, BitLen = 16, Datatype = "UINT" });
            Assert.True(pdos.Write(pdo, pdo.Excluded, entries));

            XElement config;
            using (var stream = new MemoryStream())
            {
                Assert.True(device.GenerateEni(stream));
                config = XDocument.Parse(System.Text.Encoding.UTF8.GetString(stream.ToArray()).TrimStart('\uFEFF')).Root.Element("Config");
            }
            var processData = config.Element("Slave").Element("ProcessData");
            Assert.Equal(new[] { "6656", "6657" }, processData.Element("Sm1").Elements("Pdo").Select(e => e.Value));
            var txPdo = processData.Elements("TxPdo").Single(p => p.Element("Index").Value == "#x1A01");
            Assert.Equal("Counter", txPdo.Element("Entry").Element("Name").Value);
            var variable = config.Element("ProcessImage").Element("Inputs").Elements("Variable").Single(v => v.Element("Name").Value.EndsWith(".Extra.Counter"));
            Assert.Equal("16", variable.Element("BitOffs").Value);
        }
    }
}
