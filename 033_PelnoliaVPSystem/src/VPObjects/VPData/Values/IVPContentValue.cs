namespace Pelnolia.VPSystem.VPObjects.VPData.Values
{
    /// <summary>
    /// Interface wich defines what a PelnoliaContentValue have to be able to do.
    /// <para> </para>
    /// Implements <see cref="IVPContentValueBase"/>
    /// </summary>
    public interface IVPContentValue : IVPContentValueBase
    {
        /// <summary>
        /// gets or sets Pelnolia Value
        /// </summary>
        object Value { get; set; }

        /// <summary>
        /// gets Pelnolia Content Value as TValue
        /// <para> - converts value from string to any value if not </para>
        /// <para> - convert value from value with one type to value of another type if needed </para>
        /// <para> - return null: if value type is Undefined or Object </para>
        /// </summary>
        /// <typeparam name="TValue"> Converting Target Type </typeparam>
        /// <returns> </returns>
        /// <see cref="Pelnolia.VPSystem.VPManagement.VPDataConvertFunction.VPValueConverter"/>
        TValue GetValueAsType<TValue>();

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns> </returns>
        IVPContentValue Clone();
    }
}
