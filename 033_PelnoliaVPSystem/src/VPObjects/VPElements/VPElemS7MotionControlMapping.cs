using System;
using System.Collections.ObjectModel;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPData;

namespace Pelnolia.VPSystem.VPObjects.VPElements
{
    /// <summary>
    /// Class: VPElemS7MotionControlMapping.
    /// </summary>
    /// <seealso cref="VPSystem.VPObjects.VPElements.IVPElemS7MotionControlMapping" />
    public class VPElemS7MotionControlMapping : IVPElemS7MotionControlMapping
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VPElemS7MotionControlMapping"/> class.
        /// </summary>
        public VPElemS7MotionControlMapping()
        {
            InputMapping = new Collection<IVPElemS7MotionControlMappingEntry>();
            OutputMapping = new Collection<IVPElemS7MotionControlMappingEntry>();
        }

        /// <summary>
        /// Specifies the bus type of the connected motion device.
        /// </summary>
        public EVPMotionBusType BusType { get; set; }

        /// <summary>
        /// Specifies the motion mapping type.
        /// </summary>
        public EVPMotionMappingType MotionMappingType { get; set; }

        /// <summary>
        /// The used profile version of the motion mapping (see DPHC 5/10 spec for details about profile versions).
        /// </summary>
        public uint ProfileVersion { get; set; }

        /// <summary>
        /// Specifies the used cycle time in µ[10]s for the specified motion port.
        /// This value is only used if MOTIONMAPPINGTYPE specifies the usage of motion cycle.
        /// </summary>
        public uint CycleTime { get; set; }

        /// <summary>
        /// Entry of the input area IP address offset table.
        /// </summary>
        public Collection<IVPElemS7MotionControlMappingEntry> InputMapping { get; set; }

        /// <summary>
        /// Entry of the output area IP address offset table.
        /// </summary>
        public Collection<IVPElemS7MotionControlMappingEntry> OutputMapping { get; set; }

        /// <summary>
        /// Minimum selected diag address based on InputMapping
        /// </summary>
        public uint SlaveAddress { get; set; }

        /// <summary>
        /// Lowerst selected in IP-Byte based on Input Offset mapping
        /// </summary>
        public uint LowerSlaveDataAddress { get; set; }
    }
}
