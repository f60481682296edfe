using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.VPSystem.VPObjects.VPComponents
{
    /// <summary>
    /// Bus coupler of a 200V device. Its limits are read once from the catalogue definitions;
    /// a missing definition gives the limit of the standard coupler.
    /// </summary>
    public class VPComponent200VCoupler : VPBusComponent
    {
        private sealed class VPComponent200VCouplerCreator : VPComponentFactoryCreator
        {
            public override VPComponent Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data == null) return null;
                // Only an item with class component, category component200V and base type
                // componentCoupler is built here; any other combination gives null.
                if (data.ItemClass.Value == "component" && data.ItemCategory.Value == "component200V" &&
                    data.ItemBaseType.Value == "componentCoupler")
                {
                    return new VPComponent200VCoupler(owner, data, ownerProject);
                }
                return null;
            }
        }

        public static bool RegisterCreator()
        {
            return VPComponentFactory.Instance.RegisterCreator(new VPComponent200VCouplerCreator());
        }

        protected VPComponent200VCoupler(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
            // The three limits are read once, so a later change to the catalogue definitions does
            // not reach an existing coupler.
            ParameterByteRange = ReadLimit("parameterByteRange", 512);
            IoByteRange = ReadLimit("ioByteRange", 512);
            MaxNumberAnalogModules = ReadLimit("maxNumberAnalogModules", 16);
        }

        public int ParameterByteRange { get; }

        public int IoByteRange { get; }

        public int MaxNumberAnalogModules { get; }

        private int ReadLimit(string definitionName, int standardValue)
        {
            var value = ItemData.Definitions.GetValue<int>(definitionName, "value");
            // Zero and negative values count as unset. A stored 0 or -4 gives the standard 512 (16
            // for analog modules), while a stored 256 is kept.
            return value > 0 ? value : standardValue;
        }
    }
}
