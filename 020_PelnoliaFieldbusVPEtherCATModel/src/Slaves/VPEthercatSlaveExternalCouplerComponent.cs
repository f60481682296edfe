using Pelnolia.Fieldbus.VPEtherCAT.Model.EsiManagement;
using Pelnolia.Fieldbus.VPEtherCAT.Slaves;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.Slaves
{
    /// <summary>
    /// First component of an ESI device: the slave's own coupler ("componentEsi"), which holds
    /// the EtherCAT slave element. Identity and motion data come from the slave element as for a
    /// drive option module; the ESI device hands in the ESI description and the slave.
    /// </summary>
    public class VPEthercatSlaveExternalCouplerComponent : VPEthercatSlaveDriveOptionModule, IVPEthercatSlaveExternalSlaveComponent
    {
        internal VPEthercatSlaveExternalCouplerComponent(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
        }

        public VPEsiSlave EsiSlave { get; set; }

        public new static bool RegisterCreator()
        {
            return VPComponentFactory.Instance.RegisterCreator(new VPEthercatSlaveExternalCouplerComponentCreator());
        }

        private class VPEthercatSlaveExternalCouplerComponentCreator : VPComponentFactoryCreator
        {
            public override VPComponent Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data != null && data.ItemClass.Value == "component" && data.ItemType.Value == VPItemTypeAttribute.TypeAttribute.ComponentESI)
                {
                    return new VPEthercatSlaveExternalCouplerComponent(owner, data, ownerProject);
                }
                return null;
            }
        }
    }
}
