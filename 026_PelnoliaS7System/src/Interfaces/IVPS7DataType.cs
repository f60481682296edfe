using Pelnolia.S7System.S7Datatype.Base;
using static Pelnolia.S7System.S7Datatype.VPS7DataType;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// IVPS7DataType
    /// </summary>
    public interface IVPS7DataType : IVPObject, IVPGlobalEventCacheOwner
    {
        /// <summary>
        /// Gets the size in byte [N0].
        /// </summary>
        /// <value>
        /// The size in byte.
        /// </value>
        double TotalSizeInByte { get; }

        /// <summary>
        /// Gets the number of bytes this structure could contain.
        /// </summary>
        uint Capacity { get; }

        /// <summary>
        /// Gets a value indicating whether [handle as pointer].
        /// </summary>
        /// <value>
        /// <c>true</c> if [handle as pointer]; otherwise, <c>false</c>.
        /// </value>
        bool HandleAsPointer { get; }

        /// <summary>
        /// Gets the size in byte [N0].
        /// </summary>
        /// <value>
        /// The size in byte.
        /// </value>
        int Size { get; }

        /// <summary>
        /// Gets the total element count of this array.
        /// </summary>
        /// <value>
        /// The total size.
        /// </value>
        int Count { get; }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        S7DataTypeBaseDefinition.EVPS7DataTypes Type { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is a structure element.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is structure; otherwise, <c>false</c>.
        /// </value>
        bool IsStructure { get; }

        /// <summary>
        /// Gets the indirect type.
        /// </summary>
        /// <value>
        /// The of type.
        /// </value>
        IVPS7DataType OfType { get; }

        /// <summary>
        /// Gets the data type specification.
        /// </summary>
        /// <value>
        /// The data type specification.
        /// </value>
        S7DataTypeBaseDefinition DataTypeSpecification { get; }

        /// <summary>
        ///  Gets the count for each dimension
        /// </summary>
        ushort RankCount { get; }

        /// <summary>
        /// Lower bounds specification
        /// </summary>
        S7ArrayBounds LBounds { get; }

        /// <summary>
        /// Upper bounds specification
        /// </summary>
        S7ArrayBounds UBounds { get; }

        /// <summary>
        /// Gets Tag Name for S7+ Datatypes
        /// </summary>
        string TagName { get; }

        /// <summary>
        /// Gets Tag Name for S7+ Datatypes
        /// </summary>
        ushort InstanceNumber { get; }

        /// <summary>
        /// Gets the code unit (DB,FB,FC).
        /// </summary>
        /// <value>
        /// The code unity.
        /// </value>
        IVPCodeUnit CodeUnit { get; }
    }
}
