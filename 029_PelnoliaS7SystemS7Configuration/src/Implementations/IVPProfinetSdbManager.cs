/*
 * Builds a virtual PROFINET configuration for an SDB manager from either a fieldbus master or a
 * virtual PN device element.
 */
using Pelnolia.VPSystem.VPObjects.VPElements;

namespace Pelnolia.S7System.S7Configuration.Implementations
{
    public interface IVPProfinetSdbManager
    {
        void CreateVirtualPnConfiguration(VPSdbManager ownerSdbManager, IVPIElemFieldbusMaster masterElement);
        void CreateVirtualPnConfiguration(VPSdbManager ownerSdbManager, IVPVirtualPnDeviceElement pnSlioCpuDevice);
    }
}
