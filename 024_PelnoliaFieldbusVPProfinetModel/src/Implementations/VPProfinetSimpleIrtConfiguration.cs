
/*
 * Plain data holder that pairs a sync master controller and its port with a sync slave device and
 * its port.
 */
namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations
{
    internal class VPProfinetSimpleIrtConfiguration : IVPProfinetSimpleIrtConfiguration
    {
        public IVPPnController SyncMaster { get; set; }
        public uint SyncMasterPort { get; set; }

        public IVPPnDevice SyncSlave { get; set; }

        public uint SyncSlavePort { get; set; }
    }
}
