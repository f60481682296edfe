using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.VPSystem.VPObjects.Bus
{
    /// <summary>
    /// The component of a device that makes it a slave on the VBUS.
    /// </summary>
    public class VPVBusSlaveComponent : VPBusComponent, ICmpFieldbusSlave
    {
        /// <summary>
        /// OfType is lazy, so the sub-items are filtered again on each enumeration; only items
        /// implementing IElemFieldbusSlave are returned.
        /// </summary>
        public IEnumerable<IElemFieldbusSlave> SlaveElements => SubItems.OfType<IElemFieldbusSlave>();

        /// <summary>
        /// Protected, so instances are made through the registered creator.
        /// </summary>
        protected VPVBusSlaveComponent(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject) : base(owner, data, ownerProject)
        {
        }

        public static bool RegisterCreator()
        {
            // Returns the factory's answer to the registration.
            return VPComponentFactory.Instance.RegisterCreator(new VPVBusSlaveComponentCreator());
        }

        private sealed class VPVBusSlaveComponentCreator : VPComponentFactoryCreator
        {
            public override VPComponent Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data == null)
                    return null;
                // All three values must match exactly, case included. Any other data gives null,
                // meaning this creator does not build it.
                if (data.ItemClass.Value == "component" && data.ItemCategory.Value == "slaveComponent" && data.ItemGroup.Value == "VBUS")
                    return new VPVBusSlaveComponent(owner, data, ownerProject);
                return null;
            }
        }
    }
}
