using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.Consistency
{
    /// <summary>
    ///     VPUsageGraphical
    /// </summary>
    public class VPUsageGraphical : VPUsage, IVPUsageGraphical
    {
        /// <summary>
        ///     Gets or sets the code position.
        /// </summary>
        public string CodePosition { get; set; }

        /// <summary>
        ///     Gets or sets the detailed code position.
        /// </summary>
        public EVPGraphicalCodePosition CodePositionDetail { get; set; }
    }
}
