/*
 * Minimal concrete node that keeps its data in an auto-property, reports no neighbors (null) and
 * stores the data passed to Initialize.
 */
using System.Collections.Generic;

namespace Pelnolia.VPSystem.VPManagement.Consistency.Graph
{
    public class VPGraphNodeBaseImpl<T> : VPGraphNodeBase<T> where T : class
    {
        protected override IEnumerable<VPGraphNodeBase<T>> Neighbors => null;

        public override T GraphInfo { get; set; }

        protected override void Initialize(T data)
        {
            GraphInfo = data;
        }
    }
}
