namespace EtherCATManager.Tests
{
    using System.Linq;

    using EcCore;

    using Xunit;

    /// <summary>
    /// The slave diagnosis tabs' tables (004's Others resources) over a slave of the master stand-in.
    /// </summary>
    public class DiagnosisTablesTests : IClassFixture<EcEniEngineEsiFolder>
    {
        [Fact]
        public void EscRegistersAndEepromEntries_OfABusSlave_AreNamed_AndItsAlStatusCodeHasItsText()
        {
            using (var app = new EcAppInstance(null, null))
            {
                var device = OnlineTests.ConnectAndScan(app);
                try
                {
                    Assert.True(device.VerifyMasterState(EcEtherCatState.EOp), device.LastErrorText);
                    var slave = device.Slaves[0];
                    // Bootstrap is refused. This refused request sets the AL status code that the
                    // register read below expects to be "Invalid requested state change", so it
                    // must come before that read.
                    Assert.False(slave.SetSlaveStateByAddress(EcEtherCatState.EBootstrap));

                    // The ESC register tab's first window.
                    var registers = EcSlaveDiagEscReg.Create(slave);
                    Assert.True(registers.Read(0, 1024, true));
                    Assert.Equal((ushort)slave.Address, registers.Entries.Single(e => e.Name == "Configured Station Address").Value);
                    var code = registers.Entries.Single(e => e.Name == "AL Status Code");
                    Assert.Equal("Invalid requested state change", EcSlave.ConvertAlStatusCodeToString((ushort)code.Value));

                    var eeprom = EcSlaveDiagEeprom.Create(slave);
                    Assert.True(eeprom.Read());
                    var vendor = eeprom.Entries.Single(e => e.Name == "Vendor ID");
                    Assert.Equal(8u, vendor.Offset);
                    Assert.Equal(EcEniEngineEsiFolder.VendorId, vendor.Value);
                }
                finally
                {
                    // Disconnecting in finally keeps a failed assert from leaving the master
                    // connected.
                    device.Disconnect();
                }
            }
        }
    }
}
