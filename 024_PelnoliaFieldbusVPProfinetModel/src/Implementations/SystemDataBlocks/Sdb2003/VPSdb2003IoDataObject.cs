using Pelnolia.VPSystem;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2003
{
    /// <summary>
    /// SDB 2003 IoDataObjectBlock
    /// </summary>
    internal class VPSdb2003IoDataObject 
    {
        /// <summary>
        /// Gets or sets the slot number.
        /// </summary>
        /// <value>
        /// The slot number.
        /// </value>
        public ushort SlotNumber { get; set; }
        /// <summary>
        /// Gets or sets the sub slot number.
        /// </summary>
        /// <value>
        /// The sub slot number.
        /// </value>
        public ushort SubSlotNumber { get; set; }
        /// <summary>
        /// Gets or sets the frame offset start.
        /// </summary>
        /// <value>
        /// The frame offset start.
        /// </value>
        public ushort FrameOffsetStart { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPSdb2003IoDataObject"/> class.
        /// </summary>
        public VPSdb2003IoDataObject()
        {
            // New objects start at subslot 1 rather than 0.
            SubSlotNumber = 1;
        }
    }
}
