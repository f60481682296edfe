using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPTypes.BaseTypes
{
    /// <summary>
    /// A baud rate as an item of a selection list.
    /// </summary>
    public class VPBaudrate
    {
        public VPBaudrate(EVPBaudrates baudrate)
        {
            Baudrate = baudrate;
        }

        public EVPBaudrates Baudrate { get; }

        /// <summary>
        /// Gets the rate in bits per second.
        /// </summary>
        public override string ToString()
        {
            return ((uint)Baudrate).ToString();
        }
    }
}
