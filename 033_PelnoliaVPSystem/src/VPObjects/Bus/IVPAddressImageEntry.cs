namespace Pelnolia.VPSystem.VPObjects.Bus
{
    using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
    using Pelnolia.VPSystem.VPObjects.VPElements;

    /// <summary>
    /// Interface VPAddressImageEntry
    /// </summary>
    public interface IVPAddressImageEntry
    {
        #region "Properties"

        /// <summary>
        /// Gets the component this address belongs to.
        /// </summary>
        IVPComponent Component { get; }

        /// <summary>
        /// Gets the elements (e.g.device slot) this address belongs to (0 in case of DMs or CMs)
        /// </summary>
        IVPElement Element { get; }

        /// <summary>
        /// Gets the fieldbus configuration which is associated to this imagine entry.
        /// </summary>
        IVPFieldbusConfiguration Fieldbus { get; }

        /// <summary>
        /// Gets or sets the absoulte address of this element including input, output and diag addresses.
        /// </summary>
        uint StartAdress { get; set; }

        /// <summary>
        /// Gets or sets the end address of this element including input, output and diag addresses.
        /// </summary>
        uint EndAdress { get; set; }

        /// <summary>
        /// Gets or sets the address occupied by the element in bytes.
        /// </summary>
        uint ByteSize { get; set; }

        /// <summary>
        /// Gets or sets the address occupied by the element in bits
        /// </summary>
        uint BitSize { get; set; }

        #endregion
    }
}
