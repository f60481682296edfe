using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPObjects.VPComponents
{
    /// <summary>
    /// Base of the option modules plugged into a drive device. Each fieldbus gives the identity of
    /// the drive and builds its motion control mapping.
    /// </summary>
    public abstract class VPComponentDriveOptionModule : VPBusComponent, IVPComponentDriveOptionModule, IVPPhysicalMotionControlAxis
    {
        protected VPComponentDriveOptionModule(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
        }

        public abstract uint ProductCode { get; }

        public abstract uint VendorId { get; }

        public abstract IVPElemS7MotionControlMapping MotionControlMapping { get; }

        public virtual EVPMcAxisPhysicalType PhysicalMotionControlAxisType { get; set; }

        public virtual IVPMcDeviceDefinition DeviceDefinition { get; set; }

        /// <summary>
        /// The drive device the module is plugged into.
        /// </summary>
        public IVPDevice AxisDevice => ItemOwner as IVPDevice;

        public bool IsSubModule { get; set; } = true;

        public uint SubModuleSlot { get; set; }

        /// <summary>
        /// The fieldbus slave elements of the module.
        /// </summary>
        public IEnumerable<IElemFieldbusSlave> SlaveElements => Elements.OfType<IElemFieldbusSlave>();

        /// <summary>
        /// A mapping is complete when it exists and every entry has an S7 address.
        /// </summary>
        public virtual bool CheckMotionControlMapping()
        {
            var mapping = MotionControlMapping;
            return mapping != null &&
                   mapping.InputMapping.All(entry => !string.IsNullOrEmpty(entry.MappingS7Address)) &&
                   mapping.OutputMapping.All(entry => !string.IsNullOrEmpty(entry.MappingS7Address));
        }

        /// <summary>
        /// Without a fieldbus of its own there is no default mapping to apply, so this only tells
        /// whether the current mapping is complete.
        /// </summary>
        public virtual bool MapMotionControlDefaultMapping()
        {
            return CheckMotionControlMapping();
        }
    }
}
