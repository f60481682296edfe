using System.Xml.Linq;

namespace Pelnolia.S7System.S7Configuration.Implementations
{
    /// <summary>
    /// Parameter that a definition marks with isDummy: it holds its bytes in the group like any
    /// other parameter, but the user neither sees nor changes it.
    /// </summary>
    public class VPS7ParameterDummy : VPS7Parameter
    {
        public VPS7ParameterDummy(IVPS7ParameterOwner owner, XContainer definition)
            : base(owner, definition)
        {
            IsVisible = false;
            IsChangable = false;
        }
    }
}
