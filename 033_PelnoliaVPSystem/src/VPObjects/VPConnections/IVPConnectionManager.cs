/*
 * Declares a store of connection nodes with add and remove operations and three read-only list
 * views: Connections, AllConnections and VisualisableConnections.
 */
using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;

namespace Pelnolia.VPSystem.VPObjects.VPConnections
{
    public interface IVPConnectionManager
    {
        IReadOnlyList<IVPConnectionNode> Connections { get; }
        IReadOnlyList<IVPConnectionNode> AllConnections { get; }
        IReadOnlyList<IVPConnectionNode> VisualisableConnections { get; }

        void AddConnection(IVPConnectionNode connectionNode);
        void RemoveConnection(IVPConnectionNode connectionNode);
    }
}
