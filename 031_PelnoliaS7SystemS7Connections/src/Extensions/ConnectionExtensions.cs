/*
 * Extension helpers that reach a device's connection manager and decide whether a device can host
 * connections. Both connection-list getters return null, not an empty list, when the device has no
 * connection manager.
 */
using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPConnections;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls;

namespace Pelnolia.S7System.S7Connections.Extensions
{
    internal static class IVPConnectionNodeExtensions
    {
        public static IVPDeviceConnectionManager GetConnectionManager(this IVPConnectionNode connectionNode)
        {
            if (connectionNode.Device == null)
                return null;
            return connectionNode.Device.ConnectionManager;
        }
    }

    public static class IVPDeviceExtensions
    {
        public static bool IsConnectionCapable(this IVPDevice device)
        {
            // First check: any fieldbus master element whose configuration is an
            // IVPConnectionConfiguration. OfType skips null configurations, and a device with no
            // masters gives false.
            var someIsoOnTcpConnection = device.FieldbusMasters.SelectMany(master => master.MasterElements)
                .Select(masterElem => masterElem.FieldbusConfiguration).OfType<IVPConnectionConfiguration>().Any();
            if (someIsoOnTcpConnection)
                return true;

            // Only reached when the first check finds nothing; it counts Ethernet CP elements
            // unless they are flagged ForPgOpOnly.
            var someS7Connection = (from element in device.Components.SelectMany(cmp => cmp.Elements)
                                                     .OfType<IVPElementCpEthernet>()
                                    where !element.ForPgOpOnly
                                    select element).Any();
            return someS7Connection;
        }

        public static IReadOnlyList<IVPConnectionNode> GetConnections(this IVPDevice device)
        {
            // The null-conditional yields null rather than an empty list, so callers must check
            // for it.
            return device.ConnectionManager?.Connections;
        }

        public static IReadOnlyList<IVPConnectionNode> GetAllConnections(this IVPDevice device)
        {
            return device.ConnectionManager?.AllConnections;
        }
    }
}
