/*
 * Base for name validators; Interpret returns true if valid, else fills errorId.
 */
namespace Pelnolia.S7System.Types
{
    public abstract class VPS7ObjectNameExpression
    {
        protected VPS7ObjectNameExpression()
        {
        }
	public abstract bool Interpret( string name, out int errorId);
    }
}
