/*
 * Defines a bus component built from item data whose class, base type and category all match one
 * fixed combination. When constructed, it reads a single current-demand figure from its
 * definitions. A private creator is passed to the shared component factory through
 * RegisterCreator, and its Create returns null for any data it does not match.
 */
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPLabelPrinting;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPComponents
{
    public class VPComponentEm : VPBusComponent, IVPComponentEm
    {
        private class VPVComponentEmCreator : VPComponentFactoryCreator
        {
            public override VPComponent Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data == null) return null;
                // All three strings must match exactly. For example, base type "componentEM" with
                // any category other than "componentMicro" yields null.
                if (data.ItemClass.Value == "component" && data.ItemBaseType.Value == "componentEM" &&
                    data.ItemCategory.Value == "componentMicro")
                {
                    return new VPComponentEm(owner, data, ownerProject);
                }
                return null;
            }
        }
        
        public static bool RegisterCreator()
        {
            return VPComponentFactory.Instance.RegisterCreator(new VPVComponentEmCreator());
        }

        public int CurrentDemand { get; private set; }
        public bool HasAddresses => false;

        protected VPComponentEm(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
            // Runs after the base constructor, so ItemData is already set when Load reads it.
            Load();
        }

        private void Load()
        {
            // A missing or non-numeric value makes TryParse fail and leaves demand at 0, so
            // CurrentDemand defaults to 0 instead of throwing.
            int.TryParse(ItemData.Definitions.GetValue("currentDemand", "value"), out var demand);
            CurrentDemand = demand;
        }

        public override EVPBusComponentType BusComponentType => EVPBusComponentType.VBusEmComponent;
    }
}
