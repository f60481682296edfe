using System.Linq;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.PnViaPgOp
{
    /// <summary>
    /// CP component that carries a PROFINET via PG/OP master element (group PROFINETPGOP). Inside
    /// an HMI device it reports the HMI component type.
    /// </summary>
    public class VPComponentCpPnPgOp : VPVBusFieldbusMasterComponent
    {
        private sealed class VPComponentCpPnPgOpCreator : VPComponentFactoryCreator
        {
            public override VPComponent Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                // The group is matched by upper-casing it, so "ProfinetPgOp" also matches.
                // Sub-objects without a group are skipped by the null-conditional.
                if (data != null && data.ItemClass.Value == "component" &&
                    data.SubObjects.Any(s => s.ItemGroup.Value?.ToUpper() == "PROFINETPGOP"))
                    return new VPComponentCpPnPgOp(owner, data, ownerProject);

                return null;
            }
        }

        public static bool RegisterCreator()
        {
            return VPComponentFactory.Instance.RegisterCreator(new VPComponentCpPnPgOpCreator());
        }

        protected VPComponentCpPnPgOp(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
        }

        /// <summary>
        /// Only an owner in the "hmiDevice" category turns it into HmiDevice. A missing owner or
        /// missing owner data falls back to the base type.
        /// </summary>
        public override EVPBusComponentType BusComponentType =>
            ItemOwner?.ItemData?.ItemCategory.Value == "hmiDevice" ? EVPBusComponentType.HmiDevice : base.BusComponentType;
    }
}
