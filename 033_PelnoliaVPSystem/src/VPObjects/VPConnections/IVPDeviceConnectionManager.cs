/*
 * Extends the connection manager for one device with add and remove pairs for undefined and
 * one-sided remote connections, a clear, and save and load through a configuration object. It
 * observes booleans, matching the IObservable<bool> that connection nodes publish.
 */
using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects.VPData;

namespace Pelnolia.VPSystem.VPObjects.VPConnections
{
    public interface IVPDeviceConnectionManager: IVPConnectionManager, System.IObserver<bool>
    {
        IReadOnlyList<IVPConnectionNode> S7Connections { get; }
        IReadOnlyList<IVPConnectionNode> OnboardS7Connections { get; }

        void AddUndefinedConnection(IVPConnectionNode connectionNode);
        void RemoveUndefinedConnection(IVPConnectionNode connectionNode);

        void AddOneSidedRemoteConnection(IVPConnectionNode connectionNode);
        void RemoveOneSidedRemoteConnection(IVPConnectionNode connectionNode);

        void ClearConnections();

        void Save(VPItemDataConfiguration configuration);
        void Load(VPItemDataConfiguration configuration);
    }
}
