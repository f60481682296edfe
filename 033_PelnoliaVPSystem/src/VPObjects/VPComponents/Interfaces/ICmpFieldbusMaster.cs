/*
 * Declares a bus component acting as fieldbus master that exposes its master elements as a
 * sequence.
 */
using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces
{
    public interface ICmpFieldbusMaster : IVPBusComponent
    {
        IEnumerable<IVPIElemFieldbusMaster> MasterElements { get; }
    }
}
