/*
 * Read-only views of a network interface: its IP, router and subnet mask addresses, its own node
 * and its attached nodes. Nodes expose a name and look up attributes by name as untyped objects.
 */
using System.Collections.Generic;

namespace Pelnolia.ToolJunction.EngineeringSystemWrapper.Tia.WrappedTypes.Network
{
  public interface IVPEsNetworkInterface
  {
    string IpAddress { get; }
    IVPEsNode NetworkNode { get; }
    IEnumerable<IVPEsNode> Nodes { get; }
    string RouterAddress { get; }
    string SubnetMaskIpAddress { get; }
  }

  public interface IVPEsNode
  {
    string Name { get; }

    object GetAttribute(string attributeName);
  }
}
