namespace EtherCATManager.Tests
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    using EcCore;
    using EcEniEngine;
    using EcResources.Language;

    using Xunit;

    /// <summary>
    /// The main window's job, through the model calls its view models make (they hold WPF types):
    /// the start loads the ESI cache, slaves are appended to the device and one is removed.
    /// </summary>
    public class MainWindowTests
    {
        /// <summary>
        /// Own vendor id 0xE44 and product 0x4444, so this device never mixes with the DIO16 of the
        /// shared fixture.
        /// </summary>
        const string Esi = @"<?xml version=""1.0""?>
<EtherCATInfo>
  <Vendor><Id>#x00000E44</Id><Name>Main Window Vendor</Name></Vendor>
  <Descriptions>
    <Groups><Group><Type>IO</Type><Name>IO</Name></Group></Groups>
    <Devices>
      <Device Physics=""YY"">
        <Type ProductCode=""#x00004444"" RevisionNo=""#x00000001"">DI8</Type>
        <Name>DI8 digital input</Name>
        <GroupType>IO</GroupType>
        <Fmmu>Inputs</Fmmu>
        <Sm ControlByte=""#x20"" Enable=""1"" StartAddress=""#x1000"">Inputs</Sm>
        <TxPdo Fixed=""1"" Sm=""0""><Index>#x1A00</Index><Name>In</Name>
          <Entry><Index>#x6000</Index><SubIndex>1</SubIndex><BitLen>8</BitLen><Name>In0</Name><DataType>USINT</DataType></Entry>
        </TxPdo>
      </Device>
    </Devices>
  </Descriptions>
</EtherCATInfo>";

        [Fact]
        public void StartLoadsTheEsiCache_TwoSlavesAppendedOneRemoved_DeviceAndBusTreeHoldTheOneLeft()
        {
            var dir = Path.Combine(Path.GetTempPath(), "MainWindowTests" + Guid.NewGuid().ToString("N"));
            var esiDir = Path.Combine(dir, "EtherCAT");
            Directory.CreateDirectory(esiDir);
            File.WriteAllText(Path.Combine(esiDir, "Di8.xml"), Esi);
            var io = new EcDefaultFileIo
            {
                EsiPath = esiDir + Path.DirectorySeparatorChar,
                SchemaPath = Path.Combine(dir, "Schema") + Path.DirectorySeparatorChar,
                EsiCacheFilename = Path.Combine(dir, "ESICache.xml")
            };
            // GlobalIoManager is static and shared by the other tests, so it is restored in
            // finally.
            var globalIo = EcEniFile.GlobalIoManager;
            try
            {
                using (var app = new EcAppInstance(null, io))
                {
                    // As the start does: no cache file yet, so it is built from the ESI folder.
                    Assert.True(app.EsiManager.LoadCache(EcLanguageManager.Instance.ActiveLanguageKey.Key.ToString(CultureInfo.InvariantCulture)));
                    // The file exists only after the cache is built from the ESI folder and saved.
                    Assert.True(File.Exists(io.EsiCacheFilename));

                    var device = app.Configuration.CreateDevice(null);
                    // The device must be added to the configuration before slaves are appended.
                    Assert.True(app.Configuration.AddDevice(device));
                    var first = device.CreateSlave(0xE44, 0x4444, 1);
                    var second = device.CreateSlave(0xE44, 0x4444, 1);
                    Assert.True(device.AppendSlave(first));
                    Assert.True(device.AppendSlave(second));

                    // The call under MainDialogViewModel.RemoveSlave.
                    Assert.True(device.RemoveSlave3(first));

                    // The root slave stays in the list and is filtered out.
                    Assert.Equal(new[] { second }, device.Slaves.Where(s => !s.IsRootSlave));
                    Assert.Equal(new[] { second }, device.Tree.Entries.Select(e => e.Src));
                    // The removed slave is neither a source nor a destination in the bus tree.
                    Assert.DoesNotContain(device.Tree.Entries, e => e.Dst == first);
                }
            }
            finally
            {
                EcEniFile.GlobalIoManager = globalIo;
                try { Directory.Delete(dir, true); } catch (IOException) { }
            }
        }
    }
}
