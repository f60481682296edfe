using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.VPSystem.VPObjects.Bus
{
    /// <summary>
    /// The element in a device which defines its VBUS slave functionality; a VBUS master element
    /// admits it by its GUID.
    /// </summary>
    public class VPVBusSlaveElement : VPElement, IElemFieldbusSlave
    {
        public static bool RegisterCreator()
        {
            return VPElementFactory.Instance.RegisterCreator(new VPVBusSlaveElementCreator());
        }

        private sealed class VPVBusSlaveElementCreator : VPElementFactoryCreator
        {
            public override VPElement Create(IVPItemOwner ownerDevice, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data == null) return null;
                if (data.ItemClass.Value == "element" && data.ItemType.Value == "slaveElement" && data.ItemGroup.Value == "VBUS")
                {
                    return new VPVBusSlaveElement(ownerDevice, data, ownerProject);
                }
                return null;
            }
        }

        protected VPVBusSlaveElement(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
        }

        public IVPFieldbusConfiguration FieldbusConfiguration { get; set; }

        /// <summary>
        /// The slave address stored in the element's configuration.
        /// </summary>
        public int SlaveId => ItemData.Configurations.GetValue<int>("slaveId", "value");
    }
}
