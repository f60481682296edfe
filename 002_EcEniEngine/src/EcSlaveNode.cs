using System.Collections.Generic;
using System.Linq;

namespace EcEniEngine
{
    /// <summary>
    /// A node of the physical topology: a slave and, per output port (D, B, C), the slave
    /// connected to it.
    /// </summary>
    public class EcSlaveNode : EcTreeNode<EcEniSlave>
    {
        public const int PortCount = 3;

        public EcSlaveNode(EcEniSlave slave, EcTreeNode<EcEniSlave> parent) : base(slave, PortCount, parent)
        {
        }

        /// <summary>
        /// Node index of the first output port (in ESI order B, C, D) with the physics; with
        /// unusedOnly the port must be free. -1 if there is none.
        /// </summary>
        public int GetFirstCompatiblePortIdx(EcEniPortPhysics physics, bool unusedOnly)
        {
            foreach (var port in new[] { EcEniPort.EPortB, EcEniPort.EPortC, EcEniPort.EPortD })
            {
                var idx = (int)EcEniPortHelper.ToIdx(port);
                if (Value.Port.GetPhysics(port) != physics || physics == EcEniPortPhysics.EUnused)
                    continue;
                if (!unusedOnly || (idx < Children.Count && Children[idx] == null))
                    return idx;
            }
            return -1;
        }

        /// <summary>
        /// Node index where the slave can be appended: the given port if it is free and fits, else
        /// the first free compatible port. -1 if it does not fit.
        /// </summary>
        int FindAppendIdx(EcEniSlave newSlave, EcEniPort port)
        {
            if (newSlave == null || newSlave.Port == null)
                return -1;
            EnsurePortSlots();
            if (port == EcEniPort.EPortUndef)
                return GetFirstCompatiblePortIdx(newSlave.Port.InPhysics, true);
            var idx = (int)EcEniPortHelper.ToIdx(port);
            var physics = Value.Port.GetPhysics(port);
            return Children[idx] == null && physics != EcEniPortPhysics.EUnused && physics == newSlave.Port.InPhysics ? idx : -1;
        }

        internal void EnsurePortSlots()
        {
            while (Children.Count < PortCount)
                Children.Add(null);
        }

        public bool CanAppend(EcEniSlave newSlave, EcEniPort port)
        {
            return FindAppendIdx(newSlave, port) >= 0;
        }

        /// <summary>
        /// A slave can be appended to some free output port.
        /// </summary>
        public bool CanAppend()
        {
            EnsurePortSlots();
            for (var i = 0; i < PortCount; i++)
            {
                if (Children[i] == null && Value.Port.GetPhysics(EcEniPortInfo.ToOutName(i)) != EcEniPortPhysics.EUnused)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Connects the slave (with the slaves behind it) to a free output port.
        /// </summary>
        public bool Append(EcEniSlave newSlave, EcEniPort port)
        {
            var idx = FindAppendIdx(newSlave, port);
            if (idx < 0)
                return false;
            newSlave.PhysicalTreeNode.RemoveNode();
            AppendChildNode(newSlave.PhysicalTreeNode, idx);
            return true;
        }

        /// <summary>
        /// Connects the slaves as a line: the first to the port, each further one to the one before.
        /// </summary>
        public bool Append(List<EcEniSlave> newSlaves, EcEniPort port)
        {
            if (newSlaves == null || newSlaves.Count == 0 || !CanAppend(newSlaves[0], port))
                return false;
            if (!Append(newSlaves[0], port))
                return false;
            for (var i = 1; i < newSlaves.Count; i++)
            {
                if (!newSlaves[i - 1].PhysicalTreeNode.Append(newSlaves[i], EcEniPort.EPortUndef))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Puts the slaves as a line between this slave and the slave at the port; that slave is
        /// connected to the last new slave.
        /// </summary>
        public bool InsertAfter(List<EcEniSlave> newSlaves, EcEniPort port)
        {
            if (newSlaves == null || newSlaves.Count == 0)
                return false;
            EnsurePortSlots();
            if (port == EcEniPort.EPortUndef)
                port = Value.Port.MatchFirstOutputPort(newSlaves[0].Port.InPhysics);
            if (port == EcEniPort.EPortUndef)
                return false;
            var idx = (int)EcEniPortHelper.ToIdx(port);
            var old = Children[idx];
            if (Value.Port.GetPhysics(port) != newSlaves[0].Port.InPhysics)
                return false;
            if (old != null)
            {
                var last = newSlaves[newSlaves.Count - 1].PhysicalTreeNode;
                last.EnsurePortSlots();
                var lastIdx = last.GetFirstCompatiblePortIdx(old.Value.Port.InPhysics, true);
                if (lastIdx < 0)
                    return false;
                Children[idx] = null;
                old.Parent = null;
                if (!Append(newSlaves, port))
                {
                    AppendChildNode(old, idx);
                    return false;
                }
                last.AppendChildNode(old, lastIdx);
                return true;
            }
            return Append(newSlaves, port);
        }

        /// <summary>
        /// The output port of this slave the child is connected to.
        /// </summary>
        public EcEniPort Lookup(EcEniSlave child)
        {
            for (var i = 0; i < Children.Count && i < PortCount; i++)
            {
                if (Children[i] != null && ReferenceEquals(Children[i].Value, child))
                    return EcEniPortInfo.ToOutName(i);
            }
            return EcEniPort.EPortUndef;
        }

        /// <summary>
        /// All slave nodes of the subtree in pre-order.
        /// </summary>
        internal IEnumerable<EcSlaveNode> SubtreeNodes()
        {
            return PreOrderTraversalEnumerator.OfType<EcSlaveNode>();
        }
    }
}
