using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.VPSystem.VPObjects.VPComponents
{
    /// <summary>
    /// Bus component for interface modules (catalogue base type componentIM) that link racks.
    /// </summary>
    public class VPComponentIm : VPBusComponent
    {
        private sealed class VPComponentImCreator : VPComponentFactoryCreator
        {
            public override VPComponent Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data == null) return null;
                // Only class and base type are checked here. Every componentIM item is built by
                // this creator, whatever its category.
                if (data.ItemClass.Value == "component" && data.ItemBaseType.Value == "componentIM")
                {
                    return new VPComponentIm(owner, data, ownerProject);
                }
                return null;
            }
        }

        public static bool RegisterCreator()
        {
            return VPComponentFactory.Instance.RegisterCreator(new VPComponentImCreator());
        }

        protected VPComponentIm(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
        }

        /// <summary>
        /// Reports VBusImComponent so bus code can tell interface modules from CPs.
        /// </summary>
        public override EVPBusComponentType BusComponentType => EVPBusComponentType.VBusImComponent;
    }
}
