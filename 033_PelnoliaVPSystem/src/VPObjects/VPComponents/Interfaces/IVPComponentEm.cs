/*
 * Declares a bus component that reports whether it has addresses.
 */
using Pelnolia.VPSystem.VPObjects.Bus;

namespace Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces
{
    public interface IVPComponentEm : IVPBusComponent
    {
        bool HasAddresses { get; }
    }
}
