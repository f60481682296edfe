/*
 * Declares a bus component acting as fieldbus slave that exposes its slave elements as a sequence.
 */
using Pelnolia.VPSystem.VPObjects.Bus;
using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces
{
    public interface ICmpFieldbusSlave : IVPBusComponent
    {
        IEnumerable<IElemFieldbusSlave> SlaveElements { get; }
    }
}
