/*
 * Generic tree whose nodes hold a disposable payload, a parent link and a fixed-size list of child
 * slots, where null marks an empty slot. The splice methods move whole chains between slots:
 * InsertSubTree hangs a chain firstNode..lastNode into a slot and moves the child it displaced
 * under lastNode, and RemoveSubTree cuts such a chain back out. Preorder enumerators walk the tree
 * with an explicit stack and skip empty slots. Callers can prune a child's subtree or stop the
 * walk. CopyTree rebuilds a tree without recursion by following Parent links back up.
 */
using System.Collections.Generic;
using System.Linq;

#nullable enable
namespace EcEniEngine
{
    public class EcTreeNode<T> where T : System.IDisposable
    {
        private List<EcTreeNode<T>> _children;

        /// <summary>
        /// The slot count is fixed here and filled with nulls; a negative count gives no slots.
        /// </summary>
        public EcTreeNode(T payload, int childCnt, EcTreeNode<T>? parent)
        {
            if (childCnt < 0)
                childCnt = 0;

            _children = new List<EcTreeNode<T>>(childCnt);
            for (int i = 0; i < childCnt; i++)
                _children.Add(null!);

            Parent = parent;
            Value = payload;
        }

        /// <summary>
        /// Disposes descendants depth-first and empties their slots, then drops the parent link and
        /// disposes the payload, replacing it with default.
        /// </summary>
        public void Dispose()
        {
            for (int n = 0; n < _children.Count; n++)
            {
                if (_children[n] != null)
                {
                    _children[n].Dispose();
                    _children[n] = null!;
                }
            }

            Parent = null;
            if (Value != null)
            {
                T oldV = Value;

                oldV.Dispose();
                oldV = default(T);
                Value = oldV;
            }
        }


        public EcTreeNode<T>? Parent { get; set; }

        public List<EcTreeNode<T>> Children
        {
            get => _children;
            set => _children = value;
        }

        public T Value { get; set; }


        public EcTreeNode<T> Root()
        {
            EcTreeNode<T> node = this;
            while (node.Parent != null)
            {
                node = node.Parent;
            }
            return node;
        }


        public int GetMyParentLinkIdx()
        {
            if (Parent == null)
                return -1;
            // Gives -1 when there is no parent or the node is not in any of the parent's slots.
            return Parent.Children.IndexOf(this);
        }

        /// <summary>
        /// Example: this node's slot idx1 holds C and the chain is A..B. Afterwards slot idx1 holds
        /// A and B's slot idx2 holds C, overwriting what was there. Out-of-range indexes or null
        /// ends leave the tree unchanged.
        /// </summary>
        public void InsertSubTree(EcTreeNode<T>? firstNode, EcTreeNode<T>? lastNode, int idx1, int idx2)
        {
            if (firstNode == null)
                return;
            if (lastNode == null)
                return;
            if (idx1 >= Children.Count || idx1 < 0)
                return;
            if (idx2 >= lastNode.Children.Count || idx2 < 0)
                return;

            var oldChild = Children[idx1];
            Children[idx1] = firstNode;
            firstNode.Parent = this;
            lastNode.Children[idx2] = oldChild;
            if (oldChild != null)
                oldChild.Parent = lastNode;
        }

        /// <summary>
        /// Cuts the chain from this node down to lastNode: lastNode's child at idx2 takes this
        /// node's slot in the parent, and this node loses its parent. It does nothing when this
        /// node has no parent.
        /// </summary>
        public void RemoveSubTree(EcTreeNode<T>? lastNode, int idx2)
        {
            if (lastNode == null)
                return;
            if (idx2 >= lastNode.Children.Count || idx2 < 0)
                return;

            var myIdx = GetMyParentLinkIdx();
            if (myIdx == -1)
                return;

            var nextNode = lastNode.Children[idx2];
            lastNode.Children[idx2] = null!;
            if (nextNode != null)
                nextNode.Parent = Parent;

            if (Parent != null)
            {
                Parent.Children[myIdx] = nextNode!;
                Parent = null;
            }
        }

        /// <summary>
        /// Places the chain between this node's parent and this node, which ends up in lastNode's
        /// slot idx2.
        /// </summary>
        public void InsertSubTreeAfterParent(EcTreeNode<T>? firstNode, EcTreeNode<T>? lastNode, int idx2)
        {
            if (Parent == null)
                return;

            var myIdx = GetMyParentLinkIdx();

            Parent.InsertSubTree(firstNode, lastNode, myIdx, idx2);
        }

        public void InsertNodeAfterParent(EcTreeNode<T> newNode, int idx2)
        {
            if (Parent == null)
                return;

            var myIdx = GetMyParentLinkIdx();

            Parent.InsertSubTree(newNode, newNode, myIdx, idx2);
        }


        /// <summary>
        /// Single-node case of InsertSubTree: newNode takes slot idx1 and the old child moves to
        /// newNode's slot idx2.
        /// </summary>
        public void InsertChildNode(EcTreeNode<T>? newNode, int idx1, int idx2)
        {
            InsertSubTree(newNode, newNode, idx1, idx2);
        }

        /// <summary>
        /// Overwrites the slot without reattaching the old child. Every path returns false.
        /// </summary>
        public bool AppendChildNode(EcTreeNode<T>? newNode, int idx1)
        {
            if (newNode == null)
                return false;

            if (idx1 >= Children.Count || idx1 < 0)
                return false;

            Children[idx1] = newNode;
            newNode.Parent = this;
            return false;
        }

        /// <summary>
        /// Cuts out the chain from this node down to nextNode's parent, so nextNode takes this
        /// node's slot. nextNode must have a parent.
        /// </summary>
        public void LinkParentNode(EcTreeNode<T>? nextNode)
        {
            if (nextNode == null)
                return;
            if (nextNode == this)
                return;

            var idx2 = nextNode.GetMyParentLinkIdx();
            if (idx2 == -1)
                return;

            RemoveSubTree(nextNode.Parent, idx2);
        }

        /// <summary>
        /// Empties this node's slot in the parent; the parent keeps the same number of slots.
        /// </summary>
        public void RemoveNode()
        {
            if (Parent == null)
                return;

            int idx1 = GetMyParentLinkIdx();
            if (idx1 == -1)
                return;

            Parent.Children[idx1] = null!;
            Parent = null;
        }

        public IEnumerable<EcTreeNode<T>> PreOrderTraversalEnumerator
        {
            get { return GetPreOrderTraversalEnumerator(null); }
        }
        public IEnumerable<EcTreeNode<T>> PreOrderTraversalEnumeratorAlphabetic
        {
            get { return GetPreOrderTraversalEnumeratorAlphabetic(null); }
        }

        /// <summary>
        /// Lazy: nothing runs until enumeration. Children are pushed in reverse, so lower slot
        /// indexes are visited first. A child that meets nodeQuitCondition is skipped with its
        /// subtree. If it also meets nodeBreakCondition, all pending nodes are dropped, and only
        /// its lower-index siblings are still pushed.
        /// </summary>
        public IEnumerable<EcTreeNode<T>> GetPreOrderTraversalEnumerator(System.Predicate<EcTreeNode<T>>? nodeQuitCondition, System.Predicate<EcTreeNode<T>>? nodeBreakCondition = null)
        {
            Stack<EcTreeNode<T>> stack = new Stack<EcTreeNode<T>>();
            stack.Push(this);

            int endlessLoop = 0;

            while (stack.Count > 0)
            {
                var node = stack.Pop();
                // The 5000th pop fails the check, so at most 4999 nodes are yielded.
                if (EcResources.Logger.InternalError.Assert(++endlessLoop < 5000, @"EcTreeNode: GetPreOrderTraversalEnumerator() avoid possible endless loop"))
                    break;

                yield return node;

                if (node.Children.Count == 0)
                    continue;

                for (int i = node.Children.Count - 1; i >= 0; --i)
                {
                    if (node.Children[i] == null)
                        continue;

                    if (nodeQuitCondition != null && nodeQuitCondition(node.Children[i]))
                    {
                        if (nodeBreakCondition != null && nodeBreakCondition(node.Children[i]))
                            stack.Clear();
                        continue;
                    }

                    stack.Push(node.Children[i]);
                }
            }
        }

        public IEnumerable<EcTreeNode<T>> GetPreOrderTraversalEnumeratorAlphabetic(System.Predicate<EcTreeNode<T>>? nodeQuitCondition, System.Predicate<EcTreeNode<T>>? nodeBreakCondition = null)
        {
            Stack<EcTreeNode<T>> stack = new Stack<EcTreeNode<T>>();
            stack.Push(this);

            int endlessLoop = 0;

            while (stack.Count > 0)
            {
                var node = stack.Pop();
                if (EcResources.Logger.InternalError.Assert(++endlessLoop < 5000, @"EcTreeNode: GetPreOrderTraversalEnumeratorAlphabetic() avoid possible endless loop"))
                    break;

                yield return node;

                var childs = node.Children;

                // For a slave payload with this vendor id and port string and all three slots
                // filled, children are visited in slot order 1, 2, 0.
                if (node.Value is EcEniSlave slave)
                {
                    if (slave.VendorId == 0x62A8 && slave.PortPhysics.Equals(@"YYYY") && childs.Count == 3)
                    {
                        if (childs.Count((n) => n != null) == 3)
                            childs = new List<EcTreeNode<T>> { node.Children[1], node.Children[2], node.Children[0] };
                    }
                }

                if (childs.Count == 0)
                    continue;

                for (int i = childs.Count - 1; i >= 0; --i)
                {
                    if (childs[i] == null)
                        continue;

                    if (nodeQuitCondition != null && nodeQuitCondition(childs[i]))
                    {
                        if (nodeBreakCondition != null && nodeBreakCondition(childs[i]))
                            stack.Clear();
                        continue;
                    }

                    stack.Push(childs[i]);
                }
            }
        }

        /// <summary>
        /// Depth-first copy without recursion. Each copy from copyFunc must have at least as many
        /// slots as its source, all empty, because an empty target slot is how the loop tells that
        /// a child is not yet copied. The copy of the start node should have no parent, since the
        /// walk ends when it climbs past that copy.
        /// </summary>
        public EcTreeNode<T>? CopyTree(System.Func<EcTreeNode<T>, EcTreeNode<T>?> copyFunc, System.Predicate<EcTreeNode<T>>? nodeCancelCondition = null)
        {
            if (EcResources.Logger.InternalError.Assert(copyFunc != null, @"CopyTree: copyFunc is null"))
                return null;

            EcTreeNode<T>? p0 = this;

            EcTreeNode<T>? p1 = copyFunc(p0);
            EcTreeNode<T>? firstNode = p1;

            while (p1 != null)
            {
                // Checked on every visit of a source node, including returns from children, and
                // gives back the partial copy.
                if (nodeCancelCondition != null && nodeCancelCondition(p0))
                    return firstNode;

                bool found = false;
                for (int i = 0; i < p0.Children.Count; i++)
                {
                    if (p0.Children[i] != null && p1.Children[i] == null)
                    {
                        p1.Children[i] = copyFunc(p0.Children[i]);
                        p1.Children[i].Parent = p1;

                        p0 = p0.Children[i];
                        p1 = p1.Children[i];
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    // No uncopied child is left here, so both cursors climb back up one level
                    // together.
                    p0 = p0.Parent;
                    p1 = p1.Parent;
                }
            }

            return firstNode;
        }



    }
}
#nullable restore
