using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.External
{
    /// <summary>
    /// Head component of a GSDML device: it carries the PROFINET slave element (the station) and
    /// the access point's submodules.
    /// </summary>
    internal class VPProfinetGsdmlComponent : VPComponentIo, IVPProfinetSlaveComponent
    {
        private sealed class VPProfinetGsdmlComponentCreator : VPComponentFactoryCreator
        {
            public override VPComponent Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                // Requires a VPProfinetGsdmlDevice owner and at least one profinetSlaveElement
                // sub-object. The component's own base type and item type are not checked.
                if (data != null && owner is VPProfinetGsdmlDevice && data.ItemClass.Value == "component" &&
                    data.SubObjects.Any(s => s.ItemType.Value == "profinetSlaveElement"))
                    return new VPProfinetGsdmlComponent(owner, data, ownerProject);

                return null;
            }
        }

        public static bool RegisterCreator()
        {
            return VPComponentFactory.Instance.RegisterCreator(new VPProfinetGsdmlComponentCreator());
        }

        protected VPProfinetGsdmlComponent(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
        }

        /// <summary>
        /// Evaluated lazily, so each enumeration reads Elements again.
        /// </summary>
        public IEnumerable<IElemFieldbusSlave> SlaveElements => Elements.OfType<IElemFieldbusSlave>();
    }
}
