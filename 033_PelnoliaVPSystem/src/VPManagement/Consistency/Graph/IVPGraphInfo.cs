/*
 * Exposes only the Source object a graph item came from, typed as object.
 */
namespace Pelnolia.VPSystem.VPManagement.Consistency.Graph
{
	public interface IVPGraphInfo
	{
        #region Properties

        object Source { get; }

        #endregion Properties

    }
}
