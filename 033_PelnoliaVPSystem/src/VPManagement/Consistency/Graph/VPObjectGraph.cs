/*
 * Abstract graph holding nodes that wrap values of T in a concurrent collection, with a direction
 * fixed at construction. Subclasses decide how nodes are added and found.
 */
namespace Pelnolia.VPSystem.VPManagement.Consistency.Graph
{
    using System.Collections.Generic;
    using System.Linq;
    using Pelnolia.VPSystem;
    using Pelnolia.VPSystem.VPTypes.BaseTypes;

    public abstract class VPObjectGraph<T> : IEnumerable<VPGraphNodeBase<T>>, IVPObjectGraph where T : class
    {
        protected readonly VPConcurrentCollection<VPGraphNodeBase<T>> InternalList;

        public EVPGraphDirection GraphDirection { get; private set; }

        protected VPObjectGraph(EVPGraphDirection direction)
        {
            GraphDirection = direction;
            InternalList = new VPConcurrentCollection<VPGraphNodeBase<T>>();
        }

        public abstract bool AddNode(VPGraphNodeBase<T> node);

        public abstract VPGraphNodeBase<T> FindByValue(T value);

        /// <summary>
        /// Casts with as, so a value that is not a T searches for null.
        /// </summary>
        IVPGraphNode IVPObjectGraph.FindByValue(object value)
        {
            return FindByValue(value as T);
        }

        public abstract VPGraphNodeBase<T> FindByValue<TV> (TV value);

        /// <summary>
        /// Enumerates a list snapshot, so changes to the collection during iteration do not affect
        /// the loop.
        /// </summary>
        public IEnumerator<VPGraphNodeBase<T>> GetEnumerator()
        {
            return this.InternalList.ToList().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
