/*
 * A connection node that adds a settable TCP port number.
 */
namespace Pelnolia.VPSystem.VPObjects.VPConnections
{
    public interface IVPTcpConnectionNode: IVPConnectionNode
    {
        ushort Port { get; set; }
    }
}
