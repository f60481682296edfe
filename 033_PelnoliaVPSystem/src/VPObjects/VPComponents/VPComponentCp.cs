using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.VPSystem.VPObjects.VPComponents
{
    /// <summary>
    /// Bus component for communication processors (catalogue base type componentCP). SLIO CPs are
    /// built as VPComponentIo instead, so this creator leaves category componentSLIO alone.
    /// </summary>
    public class VPComponentCp : VPBusComponent
    {
        private sealed class VPComponentCpCreator : VPComponentFactoryCreator
        {
            public override VPComponent Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data == null) return null;
                // Items with base type componentCP but category componentSLIO are refused here,
                // whatever their class. Every other category of componentCP is accepted.
                if (data.ItemClass.Value == "component" && data.ItemBaseType.Value == "componentCP" &&
                    data.ItemCategory.Value != "componentSLIO")
                {
                    return new VPComponentCp(owner, data, ownerProject);
                }
                return null;
            }
        }

        public static bool RegisterCreator()
        {
            return VPComponentFactory.Instance.RegisterCreator(new VPComponentCpCreator());
        }

        protected VPComponentCp(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
        }

        /// <summary>
        /// Reports VBusCpComponent. The 200V coupler has no such override and keeps the base type's
        /// value.
        /// </summary>
        public override EVPBusComponentType BusComponentType => EVPBusComponentType.VBusCpComponent;
    }
}
