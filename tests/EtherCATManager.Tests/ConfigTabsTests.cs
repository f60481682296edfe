namespace EtherCATManager.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    using EcCore;
    using EcEniEngine;
    using EcViewModel.ItemVM;

    using Xunit;

    /// <summary>
    /// A folder with one ESI of a slave that has DC operation modes and EoE, loaded into the ESI cache.
    /// </summary>
    public sealed class ConfigTabsEsiFolder : IDisposable
    {
        /// <summary>
        /// Vendor 0xE43, product 0x777 and revision 1 are the numbers the test passes to
        /// CreateSlave. FreeRun is listed first, and the test expects it to be selected before any
        /// change.
        /// </summary>
        const string Esi = @"<?xml version=""1.0""?>
<EtherCATInfo>
  <Vendor><Id>#x00000E43</Id><Name>Test Vendor</Name></Vendor>
  <Descriptions>
    <Groups><Group><Type>Drive</Type><Name>Drives</Name></Group></Groups>
    <Devices>
      <Device Physics=""YY"">
        <Type ProductCode=""#x00000777"" RevisionNo=""#x00000001"">DCEOE</Type>
        <Name>Drive with DC and EoE</Name>
        <GroupType>Drive</GroupType>
        <Fmmu>Outputs</Fmmu><Fmmu>Inputs</Fmmu><Fmmu>MBoxState</Fmmu>
        <Sm ControlByte=""#x26"" DefaultSize=""128"" Enable=""1"" StartAddress=""#x1000"">MBoxOut</Sm>
        <Sm ControlByte=""#x22"" DefaultSize=""128"" Enable=""1"" StartAddress=""#x1080"">MBoxIn</Sm>
        <Sm ControlByte=""#x64"" Enable=""1"" StartAddress=""#x1100"">Outputs</Sm>
        <Sm ControlByte=""#x20"" Enable=""1"" StartAddress=""#x1180"">Inputs</Sm>
        <Mailbox><EoE IP=""1"" MAC=""1""/></Mailbox>
        <Dc>
          <OpMode><Name>FreeRun</Name><Desc>Free run</Desc><AssignActivate>#x0000</AssignActivate></OpMode>
          <OpMode><Name>DcSync</Name><Desc>DC synchronous</Desc><AssignActivate>#x0300</AssignActivate>
            <CycleTimeSync0 Factor=""1"">0</CycleTimeSync0><ShiftTimeSync0>0</ShiftTimeSync0></OpMode>
        </Dc>
      </Device>
    </Devices>
  </Descriptions>
</EtherCATInfo>";

        /// <summary>
        /// A fresh Guid per fixture keeps runs from sharing or deleting each other's folder.
        /// </summary>
        public string Dir { get; } = Path.Combine(Path.GetTempPath(), "ConfigTabsTests" + Guid.NewGuid().ToString("N"));

        public ConfigTabsEsiFolder()
        {
            var esiDir = Path.Combine(Dir, "EtherCAT");
            Directory.CreateDirectory(esiDir);
            File.WriteAllText(Path.Combine(esiDir, "DcEoe.xml"), Esi);
            // The cache file is put in the same temp folder, so Dispose removes it together with
            // the ESI.
            var io = new EcDefaultFileIo
            {
                EsiPath = esiDir + Path.DirectorySeparatorChar,
                SchemaPath = Path.Combine(Dir, "Schema") + Path.DirectorySeparatorChar,
                EsiCacheFilename = Path.Combine(Dir, "ESICache.xml")
            };
            // The cache built here is process-wide, which is why the assembly turns off parallel
            // test runs.
            new EcEniFile(null, io).EsiManager.BuildCache();
        }

        public void Dispose()
        {
            // An IOException, for example from a file still held open, leaves the temp folder
            // behind instead of failing the run.
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }

    public class ConfigTabsTests : IClassFixture<ConfigTabsEsiFolder>
    {
        [Fact]
        public void DcAndEoeTabs_SlaveDcModeAndAssignedIpReachTheEni()
        {
            var app = new EcAppInstance();
            var device = EcDevice.CreateDevice(app.Configuration);
            var slave = EcSlave.CreateSlave(device, 0xE43, 0x777, 1);
#pragma warning disable 618
            // CS0618 is the obsolete-member warning; it is silenced for this one call only.
            Assert.True(device.AddSlave(slave));
#pragma warning restore 618

            var dc = new CfgDcViewModel(null, slave);
            Assert.Equal("FreeRun", dc.SelectedOpMode.Name);
            dc.SelectedOpMode = dc.OpModes.Single(o => o.Name == "DcSync");
            var eoe = new EoeViewModel(null, slave) { IpAddressAssigned = true, IpAddress = "192.168.10.7" };

            XElement eniSlave;
            using (var stream = new MemoryStream())
            {
                Assert.True(device.GenerateEni(stream));
                // GetString keeps a leading byte order mark as U+FEFF, so it is trimmed before the
                // text is parsed.
                eniSlave = XDocument.Parse(System.Text.Encoding.UTF8.GetString(stream.ToArray()).TrimStart('\uFEFF')).Root.Element("Config").Element("Slave");
            }

            // The selected op mode must survive ENI generation.
            Assert.Equal("DcSync", dc.SelectedOpMode.Name);
            var dcElement = eniSlave.Element("DC");
            Assert.NotNull(dcElement);
            // CycleTime0 is the cycle time in microseconds times 1000; for example, 1000 µs must
            // appear as "1000000".
            Assert.Equal((device.SettingsData.Settings.CycleTimeUs * 1000).ToString(), dcElement.Element("CycleTime0").Value);

            var setIp = eniSlave.Descendants("EoE").Single().Descendants("InitCmd").Single();
            Assert.Contains("0A A8 C0".Replace(" ", ""), setIp.Element("Data").Value.ToUpperInvariant());
            Assert.Equal("192.168.10.7", eoe.IpAddress);
        }
    }
}
