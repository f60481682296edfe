/*
 * Contract for adding a connection node to, or removing it from, a store.
 */
using Pelnolia.VPSystem.VPObjects.VPConnections;

namespace Pelnolia.S7System.S7Connections.Model.StoreStrategy
{
    public interface IVPConnectionStoreStrategy
    {
        void Store(IVPConnectionNode connectionNode);

        void Remove(IVPConnectionNode connectionNode);
    }
}
