/*
 * Marks a position in a block editor by network and text end offset, which can be compared and
 * ordered.
 */
using Pelnolia.S7System.Interfaces;

namespace Pelnolia.S7System.S7Block.Search
{
    public interface IVPEditorPositionData : System.IEquatable<IVPEditorPositionData>, System.IComparable<IVPEditorPositionData>
    {
        IVPSearchableBlockNetwork Network { get; }

        ushort NetworkNumber { get; }

        int TextEndOffset { get; }
    }
}
