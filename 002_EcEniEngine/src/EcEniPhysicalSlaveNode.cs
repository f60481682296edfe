using System;
using System.Collections.Generic;
using System.Linq;

namespace EcEniEngine
{
    /// <summary>
    /// Topology node of a slave with the operations of the topology editor: insert, cut, copy,
    /// relink and Hot Connect groups.
    /// </summary>
    public class EcEniPhysicalSlaveNode : EcSlaveNode
    {
        /// <summary>
        /// An output port of a slave in frame processing order.
        /// </summary>
        public class PortTuple
        {
            public EcTreeNode<EcEniSlave> Node { get; set; }
            public EcEniPort Port { get; set; }
        }

        public EcEniPhysicalSlaveNode(EcEniSlave slave, EcTreeNode<EcEniSlave> parent) : base(slave, parent)
        {
        }

        /// <summary>
        /// Connects the slaves: at the port of the previous slave named in their settings, else the
        /// first at the master and each further one to the nearest slave before it that has a
        /// free compatible port; slaves that do not fit become detached nodes.
        /// </summary>
        public static void BuildTree(List<EcEniSlave> slaves, EcToplevelSlaveNode root)
        {
            root.EnsurePortSlots();
            for (var i = 0; i < slaves.Count; i++)
            {
                var slave = slaves[i];
                var node = slave.PhysicalSlaveNode;
                node.EnsurePortSlots();
                var settings = slave.SlaveConfig.Settings;
                if (settings.HasPreviousPort)
                {
                    var parent = slaves.Take(i).FirstOrDefault(s => s.Address == settings.PreviousPort.PhysAddr);
                    var port = EcEniSlave.SlavePort.ToEcEniPort(EcEniSlave.SlavePort.ParseShortName(EcPortNumberHelper.GetName(settings.PreviousPort.Port)));
                    if (parent != null && parent.PhysicalTreeNode.Append(slave, port))
                        continue;
                }
                if (root.Children[(int)EcEniPortIdx.EPortBIdx] == null && root.Append(slave, EcEniPort.EPortB))
                    continue;
                var placed = false;
                for (var j = i - 1; j >= 0 && !placed; j--)
                    placed = slaves[j].PhysicalTreeNode.Append(slave, EcEniPort.EPortUndef);
                if (!placed)
                {
                    node.RemoveNode();
                    root.Children.Add(node);
                    node.Parent = root;
                }
            }
        }

        /// <summary>
        /// Output ports of the subtree in the order a frame passes them; each port is followed
        /// by the ports of the slave connected to it.
        /// </summary>
        public IEnumerable<PortTuple> FrameProcessingOrderEnumerator
        {
            get
            {
                var stack = new Stack<Tuple<EcTreeNode<EcEniSlave>, int>>();
                stack.Push(Tuple.Create((EcTreeNode<EcEniSlave>)this, 0));
                var guard = 0;
                while (stack.Count > 0 && ++guard < 20000)
                {
                    var top = stack.Pop();
                    var node = top.Item1;
                    for (var i = top.Item2; i < PortCount; i++)
                    {
                        var port = EcEniPortInfo.ToOutName(i);
                        if (node.Value == null || node.Value.Port == null || node.Value.Port.GetPhysics(port) == EcEniPortPhysics.EUnused)
                            continue;
                        yield return new PortTuple { Node = node, Port = port };
                        var child = i < node.Children.Count ? node.Children[i] : null;
                        if (child != null)
                        {
                            stack.Push(Tuple.Create(node, i + 1));
                            stack.Push(Tuple.Create(child, 0));
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Index of the child on a port with the physics of this slave's input (the slave that
        /// continues the line), -1 if there is none.
        /// </summary>
        int CompatibleOwnChildIdx()
        {
            if (Value == null || Value.Port == null)
                return -1;
            foreach (var port in new[] { EcEniPort.EPortB, EcEniPort.EPortC, EcEniPort.EPortD })
            {
                var idx = (int)EcEniPortHelper.ToIdx(port);
                if (idx < Children.Count && Children[idx] != null && Value.Port.GetPhysics(port) == Value.Port.InPhysics)
                    return idx;
            }
            return -1;
        }

        /// <summary>
        /// Takes the slave out of the line with the slaves that depend on it (e.g. the E-Bus
        /// terminals of a coupler); the slave that continues the line takes its place.
        /// </summary>
        /// <returns>The slave taken out, null if it has no parent.</returns>
        public EcEniSlave CutUntilCompatibleOwnChild()
        {
            var parent = Parent;
            if (parent == null)
                return null;
            var idx = GetMyParentLinkIdx();
            var compatIdx = CompatibleOwnChildIdx();
            var compat = compatIdx < 0 ? null : Children[compatIdx];
            parent.Children[idx] = compat;
            if (compat != null)
            {
                compat.Parent = parent;
                Children[compatIdx] = null;
            }
            Parent = null;
            return Value;
        }

        /// <summary>
        /// The slave and the slaves that go with it when it is removed (not the continuing line).
        /// </summary>
        public IEnumerable<EcSlaveNode> SelectToBeRemoved()
        {
            var compatIdx = Parent == null ? -1 : CompatibleOwnChildIdx();
            var result = new List<EcSlaveNode> { this };
            for (var i = 0; i < Children.Count; i++)
            {
                var child = Children[i] as EcSlaveNode;
                if (child != null && i != compatIdx)
                    result.AddRange(child.SubtreeNodes());
            }
            return result;
        }

        /// <summary>
        /// The slaves behind the E-Bus ports of this slave, in frame order.
        /// </summary>
        public IEnumerable<EcSlaveNode> SelectEbusChildren()
        {
            var result = new List<EcSlaveNode>();
            CollectEbus(this, result);
            return result;
        }

        static void CollectEbus(EcSlaveNode node, List<EcSlaveNode> result)
        {
            for (var i = 0; i < PortCount && i < node.Children.Count; i++)
            {
                var child = node.Children[i] as EcSlaveNode;
                if (child == null || node.Value.Port.GetPhysics(EcEniPortInfo.ToOutName(i)) != EcEniPortPhysics.EEbus)
                    continue;
                result.Add(child);
                CollectEbus(child, result);
            }
        }

        /// <summary>
        /// This slave and the following slaves in bus order up to the next group head.
        /// </summary>
        public IEnumerable<EcSlaveNode> SelectUntilNextGroup()
        {
            var result = new List<EcSlaveNode> { this };
            var slaves = Value.Device.Slaves;
            var start = slaves.IndexOf(Value);
            if (start < 0)
                return result;
            for (var i = start + 1; i < slaves.Count; i++)
            {
                if (slaves[i].SlaveConfig.Settings.GroupSettings.GroupMemberCnt > 0)
                    break;
                result.Add(slaves[i].PhysicalSlaveNode);
            }
            return result;
        }

        public bool CanInsertBefore(EcEniSlave insertTopSlave)
        {
            if (insertTopSlave == null || Parent == null || ReferenceEquals(insertTopSlave, Value))
                return false;
            var parentPort = ((EcSlaveNode)Parent).Lookup(Value);
            if (Parent.Value.Port.GetPhysics(parentPort) != insertTopSlave.Port.InPhysics)
                return false;
            return insertTopSlave.PhysicalTreeNode.GetFirstCompatiblePortIdx(Value.Port.InPhysics, true) >= 0;
        }

        /// <summary>
        /// Puts the slave (with the slaves behind it) between this slave and its parent.
        /// </summary>
        public bool InsertBefore(EcEniSlave insertTopSlave)
        {
            if (!CanInsertBefore(insertTopSlave))
                return false;
            var parent = Parent;
            var idx = GetMyParentLinkIdx();
            var topNode = insertTopSlave.PhysicalTreeNode;
            topNode.RemoveNode();
            var childIdx = topNode.GetFirstCompatiblePortIdx(Value.Port.InPhysics, true);
            parent.Children[idx] = topNode;
            topNode.Parent = parent;
            topNode.Children[childIdx] = this;
            Parent = topNode;
            return true;
        }

        /// <summary>
        /// Connects this slave to the port of another parent.
        /// </summary>
        public void ChangeParentLink(EcEniPort port, EcEniSlave newParent)
        {
            if (newParent == null)
                return;
            RemoveNode();
            var parentNode = newParent.PhysicalTreeNode;
            parentNode.EnsurePortSlots();
            var idx = (int)EcEniPortHelper.ToIdx(port);
            parentNode.Children[idx] = this;
            Parent = parentNode;
        }

        /// <summary>
        /// Copies the slave and the slaves that depend on it and inserts the copy behind dst.
        /// </summary>
        public EcEniSlave Copy(EcSlaveNode dst)
        {
            var copy = CopySelection(null);
            return Insert(copy, dst ?? this);
        }

        /// <summary>
        /// Copies the slave and the slaves that depend on it (without the nodes matching the
        /// condition) and inserts the copy behind the slave.
        /// </summary>
        public EcEniSlave Copy(Predicate<EcTreeNode<EcEniSlave>> skipCondition)
        {
            var copy = CopySelection(skipCondition);
            return Insert(copy, this);
        }

        static EcEniSlave Insert(EcEniSlave copy, EcSlaveNode dst)
        {
            if (copy == null)
                return null;
            if (!dst.InsertAfter(new List<EcEniSlave> { copy }, EcEniPort.EPortUndef))
                return null;
            copy.Device.UpdateDependencies();
            return copy;
        }

        EcEniSlave CopySelection(Predicate<EcTreeNode<EcEniSlave>> skipCondition)
        {
            var compatIdx = CompatibleOwnChildIdx();
            return CopyNode(this, skipCondition, compatIdx);
        }

        static EcEniSlave CopyNode(EcTreeNode<EcEniSlave> node, Predicate<EcTreeNode<EcEniSlave>> skipCondition, int skipIdx)
        {
            var original = node.Value;
            var copy = original.Copy();
            if (copy == null)
                return null;
            copy.SlaveConfig.Settings.PhysAddr = original.Device.NextStationAddress;
            copy.SlaveConfig.Settings.CustomName = original.Name + " (Copy)";
            var copyNode = copy.PhysicalTreeNode;
            copyNode.EnsurePortSlots();
            for (var i = 0; i < PortCount && i < node.Children.Count; i++)
            {
                var child = node.Children[i];
                if (child == null || i == skipIdx || (skipCondition != null && skipCondition(child)))
                    continue;
                var childCopy = CopyNode(child, skipCondition, -1);
                if (childCopy != null)
                    copyNode.AppendChildNode(childCopy.PhysicalTreeNode, i);
            }
            return copy;
        }

        /// <summary>
        /// Head of a Hot Connect group that is not connected to the line.
        /// </summary>
        public bool IsDetachedHcNode()
        {
            return Parent is EcToplevelSlaveNode && Parent.Children.IndexOf(this) >= PortCount;
        }

        /// <summary>
        /// The slave can head a Hot Connect group: it is connected by an Ethernet or Hot Connect
        /// input and, when strict, is not yet member of a group.
        /// </summary>
        public bool IsHcGroupAllowed(bool strict)
        {
            if (Value.IsRootSlave || Parent == null || IsDetachedHcNode())
                return false;
            if (Value.Port.InPhysics != EcEniPortPhysics.EEthernet && Value.Port.InPhysics != EcEniPortPhysics.EHotConnect)
                return false;
            return !strict || !Value.IsMemberOfGroup();
        }

        public bool IsHcRemovalAllowed()
        {
            return Value.SlaveConfig.Settings.GroupSettings.HotConnectGroupSettings != null;
        }

        /// <summary>
        /// Moves the group to the end of the line, or detaches it from the line.
        /// </summary>
        public void MoveHcGroupToEnd(bool detachHcNode)
        {
            var root = (EcToplevelSlaveNode)Value.Device.RootSlave.PhysicalTreeNode;
            if (CutUntilCompatibleOwnChild() == null && !IsDetachedHcNode())
                return;
            RemoveNode();
            if (!detachHcNode)
            {
                var last = root.PreOrderTraversalEnumerator.OfType<EcSlaveNode>().Reverse()
                    .FirstOrDefault(n => !ReferenceEquals(n, this) && n.GetFirstCompatiblePortIdx(Value.Port.InPhysics, true) >= 0);
                if (last != null && last.Append(Value, EcEniPort.EPortUndef))
                    return;
            }
            root.Children.Add(this);
            Parent = root;
        }

        /// <summary>
        /// Removes the Hot Connect settings; not possible for a detached group, whose slaves would
        /// be lost.
        /// </summary>
        public bool RemoveHcGroup(bool tryOnly)
        {
            if (IsDetachedHcNode())
                return false;
            if (!tryOnly)
                Value.SlaveConfig.Settings.GroupSettings.HotConnectGroupSettings = null;
            return true;
        }

        /// <summary>
        /// The slave with its dependent slaves may be copied.
        /// </summary>
        public bool IsCopyEbusAllowed()
        {
            return Parent != null && !Value.IsRootSlave;
        }
    }
}
