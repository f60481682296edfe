/*
 * Wraps a source object of reference type T and exposes it untyped through IVPGraphInfo.
 */
namespace Pelnolia.VPSystem.VPManagement.Consistency.Graph
{
	public class VPGraphInfo<T> : IVPGraphInfo where T : class
	{
		public T Source { get; }

		public VPGraphInfo(T source)
		{
			Source = source;
		}

		#region Implementation of IVPGraphInfo
		object IVPGraphInfo.Source => Source;
		#endregion
	}
}
