/*
 * Adds project-wide remote node resolution, and returns three-level nested sequences of connected
 * device indices for a set of devices.
 */
using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects.VPModuls;

namespace Pelnolia.VPSystem.VPObjects.VPConnections
{
    public interface IVPProjectConnectionManager: IVPConnectionManager
    {
        void ResolveRemoteNodes();

        IEnumerable<IEnumerable<IEnumerable<int>>> GetConnectedDeviceIndices(IEnumerable<IVPDevice> devices);
    }
}
