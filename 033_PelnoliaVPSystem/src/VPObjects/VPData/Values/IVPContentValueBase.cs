using static Pelnolia.VPSystem.VPManagement.VPDataConvertFunction;

namespace Pelnolia.VPSystem.VPObjects.VPData.Values
{
    /// <summary>
    /// Base interface for <see cref="IVPContentValue"/>
    /// </summary>
    public interface IVPContentValueBase
    {
        /// <summary>
        /// gets the ValueType
        /// </summary>
        EVPValueType ValueType { get; }

        /// <summary>
        /// Determines whether content value type is equal to the specified <see cref="System.TypeCode"/>
        /// </summary>
        /// <param name="target"> TypeCode to compare content value type with. </param>
        /// <returns> true: if they are equal. </returns>
        bool EqualsType(System.TypeCode target);

        /// <summary>
        /// Determines whether content value type is equal to the specified object value.
        /// </summary>
        /// <param name="value"> The object to compare to. </param>
        /// <returns> true: if they are equal. </returns>
        bool EqualsPelnoliaType(object value);
    }
}
