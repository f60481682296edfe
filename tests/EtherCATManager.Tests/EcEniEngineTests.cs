namespace EtherCATManager.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    using EcEniEngine;

    using Xunit;

    /// <summary>
    /// A folder with one small ESI file, loaded once into the (process-wide) ESI cache.
    /// </summary>
    public sealed class EcEniEngineEsiFolder : IDisposable
    {
        public const uint VendorId = 0xE42;
        public const uint ProductCode = 0x1234;
        public const uint RevisionNo = 0x10000;

        /// <summary>
        /// Identity in the Vendor Id and Type attributes must match VendorId, ProductCode and
        /// RevisionNo above, or the lookups in the tests find nothing. SM 0 carries the 2 output
        /// bytes and SM 1 the 2 input bytes.
        /// </summary>
        const string Esi = @"<?xml version=""1.0""?>
<EtherCATInfo>
  <Vendor><Id>#x00000E42</Id><Name>Test Vendor</Name></Vendor>
  <Descriptions>
    <Groups><Group><Type>IO</Type><Name>IO Terminals</Name></Group></Groups>
    <Devices>
      <Device Physics=""YY"">
        <Type ProductCode=""#x00001234"" RevisionNo=""#x00010000"">DIO16</Type>
        <Name>DIO16 digital IO</Name>
        <GroupType>IO</GroupType>
        <Fmmu>Outputs</Fmmu><Fmmu>Inputs</Fmmu>
        <Sm ControlByte=""#x64"" Enable=""1"" StartAddress=""#x0f00"">Outputs</Sm>
        <Sm ControlByte=""#x20"" Enable=""1"" StartAddress=""#x1000"">Inputs</Sm>
        <RxPdo Fixed=""1"" Sm=""0""><Index>#x1600</Index><Name>Out</Name>
          <Entry><Index>#x7000</Index><SubIndex>1</SubIndex><BitLen>8</BitLen><Name>Out0</Name><DataType>USINT</DataType></Entry>
          <Entry><Index>#x7000</Index><SubIndex>2</SubIndex><BitLen>8</BitLen><Name>Out1</Name><DataType>USINT</DataType></Entry>
        </RxPdo>
        <TxPdo Fixed=""1"" Sm=""1""><Index>#x1A00</Index><Name>In</Name>
          <Entry><Index>#x6000</Index><SubIndex>1</SubIndex><BitLen>16</BitLen><Name>In0</Name><DataType>UINT</DataType></Entry>
        </TxPdo>
      </Device>
    </Devices>
  </Descriptions>
</EtherCATInfo>";

        /// <summary>
        /// A fresh folder per fixture, so parallel or repeated runs never share or overwrite each
        /// other's ESI files and cache.
        /// </summary>
        public string Dir { get; } = Path.Combine(Path.GetTempPath(), "EcEniEngineTests" + Guid.NewGuid().ToString("N"));

        public string EsiFile => Path.Combine(Dir, "EtherCAT", "Dio16.xml");

        public EcEniEngineEsiFolder()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(EsiFile));
            File.WriteAllText(EsiFile, Esi);
            // No Schema folder: only the schemas built into the engine are used.
            var io = new EcDefaultFileIo
            {
                EsiPath = Path.GetDirectoryName(EsiFile) + Path.DirectorySeparatorChar,
                SchemaPath = Path.Combine(Dir, "Schema") + Path.DirectorySeparatorChar,
                EsiCacheFilename = Path.Combine(Dir, "ESICache.xml")
            };
            // The cache is process-wide, so later tests can create an EcEniFile without this file
            // IO and still resolve the DIO16 device.
            new EcEniFile(null, io).EsiManager.BuildCache();
        }

        public void Dispose()
        {
            // A cleanup that fails must not fail the test run; the folder lies in the temp
            // directory anyway.
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }

    public class EcEniEngineTests : IClassFixture<EcEniEngineEsiFolder>
    {
        readonly EcEniEngineEsiFolder _esi;

        public EcEniEngineTests(EcEniEngineEsiFolder esi)
        {
            _esi = esi;
        }

        /// <summary>
        /// Returns the ENI that GenerateEni writes into memory, parsed for assertions.
        /// </summary>
        static XDocument Generate(EcEniDevice device)
        {
            using (var stream = new MemoryStream())
            {
                Assert.True(device.GenerateEni(stream));
                // Encoding.UTF8.GetString keeps a byte order mark as U+FEFF, and XDocument.Parse
                // rejects text before the root.
                return XDocument.Parse(System.Text.Encoding.UTF8.GetString(stream.ToArray()).TrimStart('\uFEFF'));
            }
        }

        /// <summary>
        /// Two DIO16 slaves: first at the master, second wired behind first.
        /// </summary>
        static EcEniDevice TwoChainedSlaves()
        {
            var device = new EcEniFile().Device;
            var first = device.CreateSlave(EcEniEngineEsiFolder.VendorId, EcEniEngineEsiFolder.ProductCode, EcEniEngineEsiFolder.RevisionNo);
            var second = device.CreateSlave(EcEniEngineEsiFolder.VendorId, EcEniEngineEsiFolder.ProductCode, EcEniEngineEsiFolder.RevisionNo);
            Assert.True(device.AddSlave(first));
            Assert.True(device.AddSlave(first, null, second));
            return device;
        }

        [Fact]
        public void BuildCache_ListsTheDevicesOfTheEsiFolder()
        {
            var manager = new EcEniFile().EsiManager;

            Assert.Equal("DIO16", manager.GetSlaveType(EcEniEngineEsiFolder.VendorId, EcEniEngineEsiFolder.ProductCode, EcEniEngineEsiFolder.RevisionNo));
            // Only an exact revision matches; the same vendor and product with revision 2 is
            // unknown.
            Assert.Null(manager.GetSlaveType(EcEniEngineEsiFolder.VendorId, EcEniEngineEsiFolder.ProductCode, 2));
            Assert.Single(manager.GetDevicesByVendorId(EcEniEngineEsiFolder.VendorId));
        }

        [Fact]
        public void IsEsiFile_AcceptsOnlyAnEtherCATInfoDocument()
        {
            Assert.True(EcEsiManager.IsEsiFile(_esi.EsiFile));

            var module = Path.Combine(_esi.Dir, "Modules.xml");
            File.WriteAllText(module, "<EtherCATModule><Modules/></EtherCATModule>");
            Assert.False(EcEsiManager.IsEsiFile(module));

            var broken = Path.Combine(_esi.Dir, "Broken.xml");
            File.WriteAllText(broken, "<EtherCATInfo>\n<Vendor>\n</EtherCATInfo>");
            string message;
            int line, pos;
            Assert.False(EcEsiManager.IsEsiFile(broken, out message, out line, out pos));
            Assert.NotEqual("", message);
            Assert.Equal(3, line);
        }

        [Fact]
        public void CreateSlave_UnknownDevice_NullWhenTryOnly_ElseCountedInvalid()
        {
            var device = new EcEniFile().Device;

            // With tryOnly set, an unknown identity yields null and leaves the invalid counter
            // alone.
            Assert.Null(device.CreateSlave(EcEniEngineEsiFolder.VendorId, 0x9999, 1, true));
            Assert.Equal(0u, device.InvalidSlavesCounter);

            // Without tryOnly a placeholder slave is still returned, and it is counted as invalid.
            Assert.NotNull(device.CreateSlave(EcEniEngineEsiFolder.VendorId, 0x9999, 1));
            Assert.Equal(1u, device.InvalidSlavesCounter);
        }

        [Fact]
        public void GenerateEni_ChainedSlaves_AddressesInitCommandsAndProcessImage()
        {
            var config = Generate(TwoChainedSlaves()).Root.Element("Config");

            var slaves = config.Elements("Slave").ToList();
            Assert.Equal(2, slaves.Count);
            Assert.Equal(new[] { "1", "2" }, slaves.Select(s => s.Element("Info").Element("PhysAddr").Value));
            // Auto-increment addresses count down from 0 along the wire.
            Assert.Equal(new[] { "0", "65535" }, slaves.Select(s => s.Element("Info").Element("AutoIncAddr").Value));
            Assert.Null(slaves[0].Element("PreviousPort"));
            Assert.Equal("B", slaves[1].Element("PreviousPort").Element("Port").Value);
            Assert.Equal("1", slaves[1].Element("PreviousPort").Element("PhysAddr").Value);

            // SM 0 register: start 0x0F00, length 2, control byte 0x64, enabled.
            var setSm0 = slaves[0].Element("InitCmds").Elements("InitCmd")
                .Single(c => c.Element("Comment").Value == "set sm 0 (Outputs)");
            Assert.Equal("PS", setSm0.Element("Transition").Value);
            // 2048 is 0x0800, the register address of SM 0.
            Assert.Equal("2048", setSm0.Element("Ado").Value);
            // Little-endian fields: 000F = 0x0F00, 0200 = 2, then control 0x64, status 0, activate
            // 1.
            Assert.Equal("000F020064000100", setSm0.Element("Data").Value);

            var image = config.Element("ProcessImage");
            // 2 slaves with 2 output bytes each give 4.
            Assert.Equal("4", image.Element("Outputs").Element("ByteSize").Value);
            var in0 = image.Element("Inputs").Elements("Variable").Single(v => v.Element("Name").Value == "Slave_002.In.In0");
            // Slave 1's single UINT input takes bits 0 to 15, so slave 2's In0 starts at bit 16.
            Assert.Equal("16", in0.Element("BitOffs").Value);

            // One process data command for both slaves: each one adds 1 (read) + 2 (write) to the working counter.
            var processData = config.Element("Cyclic").Descendants("Cmd")
                .Single(c => c.Element("Comment") != null && c.Element("Comment").Value.StartsWith("process data"));
            Assert.Equal("4", processData.Element("DataLength").Value);
            // 2 slaves × (1 + 2) = 6.
            Assert.Equal("6", processData.Element("Cnt").Value);
        }

        [Fact]
        public void ImportEni_RebuildsTheSameConfiguration()
        {
            var eni = Path.Combine(_esi.Dir, "Eni.xml");
            var device = TwoChainedSlaves();
            Assert.True(device.GenerateEni(eni));

            var imported = new EcEniFile().Device;
            Assert.True(imported.ImportEni(eni));

            Assert.Equal(2, imported.Slaves.Count);
            // Both devices are written again and compared as text, so any setting lost by the
            // import shows up as a difference.
            Assert.Equal(Generate(device).ToString(), Generate(imported).ToString());
        }
    }
}
