using System.Collections.Generic;
using System.Linq;

namespace EcEniEngine
{
    /// <summary>
    /// Root of the physical topology: the master (root slave). The first slave is connected to
    /// its port B; detached Hot Connect groups hang behind the port slots.
    /// </summary>
    public class EcToplevelSlaveNode : EcSlaveNode
    {
        public EcToplevelSlaveNode(EcEniSlave rootSlave) : base(rootSlave, null)
        {
        }

        /// <summary>
        /// Nodes in ENI order: pre-order (frame order), or alphabetic order of the ports when the
        /// device's process image layout asks for it.
        /// </summary>
        public IEnumerable<EcTreeNode<EcEniSlave>> EniOrderEnumerator
        {
            get
            {
                var device = Value == null ? null : Value.Device;
                var alphabetic = device != null && device.ConfigDevice != null &&
                                 device.ConfigDevice.Settings.IsProcessImageLayoutFeatureSet(EcConfigDeviceSettings.EProcessImageLayout.EAlphabeticEniOrder);
                return alphabetic ? PreOrderTraversalEnumeratorAlphabetic : PreOrderTraversalEnumerator;
            }
        }

        /// <summary>
        /// Restores the port slots of the master: the slave connected to the master sits at port
        /// B, other top level nodes (detached Hot Connect groups) behind the slots.
        /// </summary>
        public void MakePortLayout()
        {
            var nodes = Children.Where(c => c != null).ToList();
            var first = Children.Count > (int)EcEniPortIdx.EPortBIdx ? Children[(int)EcEniPortIdx.EPortBIdx] : null;
            if (first == null)
                first = nodes.FirstOrDefault(n => n.Value.SlaveConfig.Settings.GroupSettings.HotConnectGroupSettings == null);
            Children.Clear();
            EnsurePortSlots();
            if (first != null)
            {
                Children[(int)EcEniPortIdx.EPortBIdx] = first;
                first.Parent = this;
            }
            foreach (var node in nodes.Where(n => n != first))
            {
                Children.Add(node);
                node.Parent = this;
            }
        }
    }
}
