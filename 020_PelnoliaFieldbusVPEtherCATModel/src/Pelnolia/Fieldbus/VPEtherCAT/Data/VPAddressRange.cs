namespace Pelnolia.Fieldbus.VPEtherCAT.Data
{
    /// <summary>
    /// Class for address mapping.
    /// </summary>
    public class VPAddressRange
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VPAddressRange" /> class.
        /// </summary>
        /// <param name="startAddress">The start address.</param>
        /// <param name="length">The length.</param>
        public VPAddressRange(long startAddress, long length)
        {
            StartAddress = startAddress;
            // EndAddress is inclusive, e.g. start 100, length 4 gives 100..103. A length of zero
            // gives an end one below the start.
            EndAddress = startAddress + (length - 1);
            Length = length;
        }

        /// <summary>
        /// Gets or sets the start address.
        /// </summary>
        /// <value>
        /// The start address.
        /// </value>
        public long StartAddress { get; private set; }

        /// <summary>
        /// Gets or sets the end address.
        /// </summary>
        /// <value>
        /// The end address.
        /// </value>
        public long EndAddress { get; private set; }

        /// <summary>
        /// Gets or sets the length.
        /// </summary>
        /// <value>
        /// The length.
        /// </value>
        public long Length { get; private set; }
    }
}
