/*
 * Abstract graph node that keeps typed data in GraphInfo and exposes it untyped as
 * IVPGraphNode.Data; subclasses supply neighbors, storage and initialization.
 */
using System.Collections.Generic;

namespace Pelnolia.VPSystem.VPManagement.Consistency.Graph
{
	public abstract class VPGraphNodeBase<T> : IVPGraphNode where T : class
	{
		#region Implementation of IVPGraphNode
		object IVPGraphNode.Data
		{
			get { return GraphInfo; }
			set
			{
				// Only a value whose runtime type is exactly T is stored; values of a subtype or
				// any other type are ignored without error.
				if (typeof(T) == value.GetType())
				{
					GraphInfo = (T)value;
				}
			}
		}
		#endregion

		protected abstract IEnumerable<VPGraphNodeBase<T>> Neighbors { get; }

		public abstract T GraphInfo { get; set; }

		protected abstract void Initialize(T data);
	}
}
