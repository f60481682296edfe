namespace EtherCATManager.Tests
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;

    using EcCore;

    using Xunit;

    /// <summary>
    /// Process values and the object dictionary of a stand-in slave (stubs/EcMasterDotNetNative),
    /// whose 16 outputs come back as its 16 inputs.
    /// </summary>
    public class OnlineValuesTests : IClassFixture<EcEniEngineEsiFolder>
    {
        /// <summary>
        /// The input's value once the bus cycle and the master unit's cache have caught up.
        /// </summary>
        static int InputAfterCycles(EcSlaveDiagVariables variables, EcSlaveCfgVariables.Variable input, int expected)
        {
            var watch = Stopwatch.StartNew();
            int value;
            while ((value = Convert.ToInt32(variables.ReadValue(input))) != expected && watch.ElapsedMilliseconds < 5000)
                Thread.Sleep(20);
            return value;
        }

        [Fact]
        public void WriteValue_AndForceValue_ReachTheWiredBackInput_AndReleaseEndsTheForce()
        {
            using (var app = new EcAppInstance(null, null))
            {
                var device = OnlineTests.ConnectAndScan(app);
                try
                {
                    Assert.True(device.VerifyMasterState(EcEtherCatState.EOp), device.LastErrorText);
                    var variables = EcSlaveDiagVariables.Create(device.Slaves[0]);
                    Assert.True(variables.Read());
                    var out0 = variables.Variables.Single(v => v.Name.EndsWith(".Out0"));
                    var in0 = variables.Variables.Single(v => v.Name.EndsWith(".In0"));

                    Assert.True(variables.WriteValue(out0, 90));
                    Assert.Equal(90, InputAfterCycles(variables, in0, 90));

                    Assert.True(variables.ForceValue(out0, 7));
                    Assert.Equal(7, InputAfterCycles(variables, in0, 7));
                    // A write does not outlast the next cycle while the output is forced.
                    Assert.True(variables.WriteValue(out0, 8));
                    Thread.Sleep(500);
                    Assert.Equal(7, Convert.ToInt32(variables.ReadValue(in0)));

                    Assert.True(variables.ReleaseItem(out0), device.LastErrorText);
                    Assert.True(variables.WriteValue(out0, 8));
                    Assert.Equal(8, InputAfterCycles(variables, in0, 8));
                }
                finally
                {
                    device.Disconnect();
                }
            }
        }

        [Fact]
        public void ObjectDictionaryReads_AndAnSdoDownloadToAnOutputObjectReadsBack()
        {
            using (var app = new EcAppInstance(null, null))
            {
                var device = OnlineTests.ConnectAndScan(app);
                try
                {
                    // In PREOP the outputs are not overwritten by the process image.
                    Assert.True(device.VerifyMasterState(EcEtherCatState.EPreop), device.LastErrorText);
                    var coe = EcSlaveDiagCoe.Create(device.Slaves[0]);

                    // The CoE tab's first read: each object with its subindex 0 only.
                    Assert.True(coe.ReadOdEnties(false, true));
                    var outputs = coe.OdEntries.Single(e => e.Index == 0x7000);
                    Assert.Equal(2, Convert.ToInt32(outputs.SubEntries.Single(s => s.SubIndex == 0).Value));

                    Assert.True(coe.Write(0x7000, 1, 1, false, new byte[] { 0x5A }), device.LastErrorText);
                    Assert.True(coe.Read(0x7000, 1, 1, false, out byte[] data), device.LastErrorText);
                    Assert.Equal(new byte[] { 0x5A }, data);
                }
                finally
                {
                    device.Disconnect();
                }
            }
        }
    }
}
