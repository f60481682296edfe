/*
 * A graph node whose only member is an untyped, settable Data payload.
 */
namespace Pelnolia.VPSystem.VPManagement.Consistency.Graph
{
	public interface IVPGraphNode
	{
        #region Properties

        object Data { get; set; }
        #endregion Properties
    }
}
