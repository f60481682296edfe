/*
 * Names the simple IRT sync master controller and sync slave device, each with one port.
 */
namespace Pelnolia.Fieldbus.VPProfinet.Model
{
    public interface IVPProfinetSimpleIrtConfiguration
    {
        IVPPnController SyncMaster { get; set; } 

        uint SyncMasterPort { get; set; }

        IVPPnDevice SyncSlave { get; set; }

        uint SyncSlavePort { get; set; }
    }
}
