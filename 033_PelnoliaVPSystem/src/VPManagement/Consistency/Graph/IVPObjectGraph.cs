namespace Pelnolia.VPSystem.VPManagement.Consistency.Graph
{
	/// <summary>
	/// The value is an object, so which equality applies is up to the class behind this interface.
	/// </summary>
	public interface IVPObjectGraph
	{
		//method that finds a value in the
		//graph and returns the node if it is found
		IVPGraphNode FindByValue(object value);
	}
}
