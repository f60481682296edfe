/*
 * Direction for walking a consistency graph: Top, Down or UnDirected, numbered 0 to 2.
 */
namespace Pelnolia.VPSystem.VPManagement.Consistency.Graph
{
	public enum EVPGraphDirection : int
	{
		Top, 
		Down, 
		UnDirected 
	}
}
