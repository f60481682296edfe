/*
 * Abstract manager keyed by source objects: subclasses find, create, relate and remove graph
 * nodes, keeping them in a shared concurrent collection of IVPGraphNode.
 */
namespace Pelnolia.VPSystem.VPManagement.Consistency.Graph
{
    using System.Linq;

    using Pelnolia.VPSystem;
    using Pelnolia.VPSystem.VPTypes.BaseTypes;

    public abstract class VPObjectGraphManager<T, TNode> where T : class
    {
        protected readonly VPConcurrentCollection<IVPGraphNode> InternalList;

        protected VPObjectGraphManager()
        {
            this.InternalList = new VPConcurrentCollection<IVPGraphNode>();
        }

        public abstract bool ExistsGraphNodeBySource(T source);

        public abstract TNode GetGraphNodeBySource(T source);

        public abstract bool AppendGraphRelation(T from, T to);

        public abstract TNode AppendGraphNode(T source);

        public abstract bool RemoveGraphNode(T source);
    }
}
