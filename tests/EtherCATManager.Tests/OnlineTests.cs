/*
 * Runs the online workflow of EcDevice against the native master library. ConnectAndScan is the
 * shared entry point, also used by the other online test classes: it copies the native library
 * next to the loaded EcMasterDotNet assembly, creates a device on the first EMI in local master
 * mode, and asserts that Connect and Scan succeed. Each test disconnects in finally so a failed
 * assertion does not leave the device connected. One test takes all master instance slots through
 * reflection to make Connect fail, then restores the slots and the working directory.
 */
namespace EtherCATManager.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;

    using EcCore;
    using EcMasterDotNet;

    using Xunit;

    /// <summary>
    /// The online job through EcDevice on the master stand-in (stubs/EcMasterDotNetNative), whose
    /// bus holds two slaves of the test ESI's identity.
    /// </summary>
    public class OnlineTests : IClassFixture<EcEniEngineEsiFolder>
    {
        static void PlaceNativeLibrary()
        {
            // The runner shadow-copies assemblies; the native library must lie beside the copy of
            // EcMasterDotNet.dll, as it lies beside the built one.
            const string library = "libEcMasterDotNetNative.so";
            // Folder of the assembly as loaded, which is the shadow copy when the runner makes
            // one.
            var shadow = Path.Combine(Path.GetDirectoryName(typeof(CEcMasterDotNet).Assembly.Location), library);
            var built = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, library);
            // Copies only when the copy is missing and the built library exists; otherwise nothing
            // is done.
            if (!File.Exists(shadow) && File.Exists(built))
                File.Copy(built, shadow);
        }

        /// <summary>
        /// Returns a connected, scanned device; the caller must call Disconnect on it. A failing
        /// Connect or Scan stops the calling test with LastErrorText as the message.
        /// </summary>
        internal static EcDevice ConnectAndScan(EcAppInstance app)
        {
            PlaceNativeLibrary();
            // FirstOrDefault yields null when no EMI is loaded, and that null is passed on to
            // CreateDevice.
            var device = EcDevice.CreateDevice(app.Configuration, app.EmiManager.Emis.FirstOrDefault());
            app.Configuration.AddDevice(device);
            device.SettingsData.Settings.Mode = EcDeviceCfgSettings.MasterMode.ELocal;
            Assert.True(device.Connect(), device.LastErrorText);
            Assert.True(device.Scan(true, false), device.LastErrorText);
            return device;
        }

        [Fact]
        public void Connect_ScanMatchesTheConfiguration_GoesToOp_AndReadsTheEeprom()
        {
            using (var app = new EcAppInstance(null, null))
            {
                var device = ConnectAndScan(app);
                try
                {
                    // The bus holds two slaves, and each scanned slave is expected to carry the
                    // test ESI's product code.
                    Assert.Equal(2, device.Slaves.Count);
                    Assert.All(device.Slaves, s => Assert.Equal(EcEniEngineEsiFolder.ProductCode, s.EniSlave.ProductCode));
                    Assert.False(device.MasterUnit.IsBusMisMatch);
                    Assert.True(device.MasterUnit.ReadSlaveCount(out int busSlaves, out int cfgSlaves));
                    // Slaves found on the bus and slaves in the configuration must agree in
                    // number, matching the false mismatch flag above.
                    Assert.Equal(busSlaves, cfgSlaves);

                    // OP is requested first because the per-slave states are checked against OP
                    // next.
                    Assert.True(device.VerifyMasterState(EcEtherCatState.EOp), device.LastErrorText);
                    Assert.All(device.Slaves, s => Assert.Equal(EcEtherCatState.EOp, device.MasterUnit.GetSlaveStateByAddress((ushort)s.Address)));

                    // EEPROM word 0x0A holds the product code.
                    Assert.True(device.MasterUnit.ReadSlaveEeprom(device.Slaves[1].Address, 0x0A, 4, out byte[] data));
                    // The four bytes read little-endian give the product code.
                    Assert.Equal(EcEniEngineEsiFolder.ProductCode, BitConverter.ToUInt32(data, 0));
                }
                finally
                {
                    device.Disconnect();
                }
            }
        }

        [Fact]
        public void SlaveState_BootstrapFromOpIsRefusedBySlave_AndTheSlaveKeepsItsState()
        {
            using (var app = new EcAppInstance(null, null))
            {
                var device = ConnectAndScan(app);
                try
                {
                    // The slave is brought to OP so the refused request starts from OP.
                    Assert.True(device.VerifyMasterState(EcEtherCatState.EOp), device.LastErrorText);
                    var slave = device.Slaves[0];

                    // EtherCAT only allows BOOT from INIT, so the slave refuses the jump from OP.
                    Assert.False(slave.SetSlaveStateByAddress(EcEtherCatState.EBootstrap));
                    Assert.Equal((uint)ECError.EC_SLAVE_ERROR, device.MasterUnit.LastErrorCode);
                    Assert.Equal(EcEtherCatState.EOp, device.MasterUnit.GetSlaveStateByAddress((ushort)slave.Address));
                    // The slave reports "invalid requested state change" in its AL status code register.
                    Assert.True(device.MasterUnit.ReadSlaveRegister((ushort)slave.Address, 0x0134, 2, out byte[] code));
                    // The two register bytes read little-endian give 0x0011, that is 17.
                    Assert.Equal(0x0011, BitConverter.ToUInt16(code, 0));
                }
                finally
                {
                    device.Disconnect();
                }
            }
        }

        [Fact]
        public void Connect_NoFreeMasterInstance_FailsAndKeepsTheWorkingDirectory()
        {
            // A private static array with one flag per master instance; it is edited in place, so
            // a copy is kept to restore it.
            var slots = (bool[])typeof(EcMasterUnit).GetField("UsedMasterInstances", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var taken = (bool[])slots.Clone();
            var cwd = Directory.GetCurrentDirectory();
            PlaceNativeLibrary();
            using (var app = new EcAppInstance(null, null))
            {
                var device = EcDevice.CreateDevice(app.Configuration, app.EmiManager.Emis.FirstOrDefault());
                app.Configuration.AddDevice(device);
                device.SettingsData.Settings.Mode = EcDeviceCfgSettings.MasterMode.ELocal;
                try
                {
                    // Marking every slot as used leaves Connect no free master instance.
                    for (var i = 0; i < slots.Length; i++)
                        slots[i] = true;
                    Directory.SetCurrentDirectory(Path.GetTempPath());
                    // Reading the directory back gives the form GetCurrentDirectory reports, so
                    // the later comparison is not thrown off by the trailing separator of
                    // GetTempPath.
                    var work = Directory.GetCurrentDirectory();

                    Assert.False(device.Connect());
                    // A failed Connect must leave the working directory where it was.
                    Assert.Equal(work, Directory.GetCurrentDirectory());
                }
                finally
                {
                    // Copies the saved flags back into the same array the static field holds.
                    taken.CopyTo(slots, 0);
                    Directory.SetCurrentDirectory(cwd);
                }
            }
        }

        [Fact]
        public void LineCrossedAnalyzer_ListsBothBusSlaves_NoneCrossed()
        {
            using (var app = new EcAppInstance(null, null))
            {
                var device = ConnectAndScan(app);
                try
                {
                    var items = EcLineCrossedAnalyzer.Create(device);
                    // Auto-increment addresses count down from 0: the second slave is -1, shown as
                    // the unsigned 16-bit 65535.
                    Assert.Equal(new[] { "0", "65535" }, items.Select(i => i.AutoIncAddress));
                    Assert.All(items, i => Assert.False(i.LineCrossed));
                    // Both bus slaves share one identity, so each reported type equals the first
                    // configured slave's type.
                    Assert.All(items, i => Assert.Equal(device.Slaves[0].EniSlave.Type, i.BusSlaveType));
                }
                finally
                {
                    device.Disconnect();
                }
            }
        }
    }
}
