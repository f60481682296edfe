using System;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPTypes.Interfaces
{
    /// <summary>
    /// The interface represents the functionality that must be implemented via value class.
    /// </summary>
    public interface IVPValueBase
    {        
        /// <summary>
        /// Value is untyped; ValueTypeCode and ValueSubTypeCode describe what it holds.
        /// </summary>
        object Value { get; set; }
        string ValueAsString { get; } 
        TypeCode ValueTypeCode { get; }
        /// <summary>
        /// Needed because arrays report TypeCode.Object, e.g. ByteArray versus FileList.
        /// </summary>
        EVPValueBaseSubTypes ValueSubTypeCode { get; set; }

        /// <summary>
        /// Gets the error code of last value action, such as a comparison. 
        /// </summary>
        /// <value>
        /// The error code.
        /// </value>
        int ErrorCode { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance has a data error.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has a data error; otherwise, <c>false</c>.
        /// </value>
        bool HasDataError { get; }

        /// <summary>
        /// Text of the error flagged by HasDataError.
        /// </summary>
        string DataError { get; }

        /// <summary>
        /// Determines whether [equals type] [the specified target].
        /// </summary>
        /// <param name="target">The target.</param>
        /// <returns>
        ///   <c>true</c> if [equals type] [the specified target]; otherwise, <c>false</c>.
        /// </returns>
        bool EqualsType(TypeCode target);
    }
}
