namespace EtherCATManager.Tests
{
    using System.Collections.Generic;
    using System.Reflection;

    using EcResources.Language;
    using EcResources.Logger;
    using Pelnolia.Fieldbus.VPEtherCAT.Data;
    using Pelnolia.Fieldbus.VPEtherCAT.Model.AddressManager;

    using Xunit;

    /// <summary>
    /// The address tab, through the address manager calls under its view model. The view models and
    /// the EtherCAT model hold WPF types, and the free-range searches read the configured slaves
    /// through that model, so under Mono the test starts below them.
    /// </summary>
    public class AddressTests
    {
        private static VPEcSlaveVm InputSlave(string name, int start, int size)
        {
            return new VPEcSlaveVm { Name = name, InputImageSize = size, S7StartAdressInput = start, S7EndAdressInput = start + size - 1 };
        }

        /// <summary>The check of the whole image that CalcAddress runs after the tab applies an address.</summary>
        private static void CheckS7AddressConfiguration(VPEcmEthercatAdressManager manager)
        {
            typeof(VPEcmEthercatAdressManager).GetMethod("CheckS7AddressConfiguration", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manager, null);
        }

        /// <summary>A manager with one 256-byte input and output range.</summary>
        private static VPEcmEthercatAdressManager Manager()
        {
            var ranges = new List<VPAddressRange> { new VPAddressRange(0, 256) };
            return new VPEcmEthercatAdressManager(null)
            {
                S7BussystemInputAddressRanges = ranges,
                S7BussystemOutputAddressRanges = ranges,
                InputProcessImageSize = 256,
                OutputProcessImageSize = 256
            };
        }

        [Fact]
        public void SlavesAtFreeAddressesPass_AnOverlappingOneIsRefused()
        {
            var manager = Manager();
            manager.Slaves.Add(InputSlave("Slave 1", 0, 8));
            manager.Slaves.Add(InputSlave("Slave 2", 8, 8));
            var log = new MemoryLogger();
            LogManager.GlobalLogger.RegisterLogger(log);
            try
            {
                CheckS7AddressConfiguration(manager);
                Assert.True(manager.IsAdressConfigurationValid);

                manager.Slaves.Add(InputSlave("Slave 3", 12, 4));
                CheckS7AddressConfiguration(manager);
                Assert.False(manager.IsAdressConfigurationValid);
                Assert.Contains(log.GetEntries(), e => e.Msg.StartsWith(EcLanguageManager.Instance[29022].Text + ": "));
            }
            finally
            {
                LogManager.GlobalLogger.UnregisterLogger(log);
            }
        }

        [Fact]
        public void SeparateDiagnosticAddressInsideAnotherSlavesInputBlockIsRefused()
        {
            var manager = Manager();
            manager.Slaves.Add(InputSlave("Inputs", 0, 8));
            manager.Slaves.Add(new VPEcSlaveVm { Name = "No data", S7DiagnosticAdressType = 1, S7DiagnosticAdress = 4 });
            var log = new MemoryLogger();
            LogManager.GlobalLogger.RegisterLogger(log);
            try
            {
                CheckS7AddressConfiguration(manager);
                Assert.False(manager.IsAdressConfigurationValid);
                Assert.Contains(log.GetEntries(), e => e.Msg.StartsWith(EcLanguageManager.Instance[29024].Text + ": "));
            }
            finally
            {
                LogManager.GlobalLogger.UnregisterLogger(log);
            }
        }
    }
}
