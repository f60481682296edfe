/*
 * Creates EtherCAT SLIO coupler devices through a creator registered with the item factory, and
 * duplicates them with their parameter values. The creator only accepts item data whose class,
 * category and type match one fixed triple, and restricts the device's component filter to its
 * catalog item or to the default SLIO EtherCAT filter. Duplication delegates the structural copy
 * to the base class. It then copies device and per-slot module parameter values from the original
 * slave to the new one by identifier, and attaches the new bus components to the new slave
 * element.
 */
using System;
using System.Linq;
using Pelnolia.Fieldbus.Base.Contracts;
using Pelnolia.Fieldbus.VPEtherCAT.Model.ModuleParameter;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement.CatalogFilters;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Slaves;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.Slaves
{
    public class VPEthercatSlioCouplerDevice : VPSlioCouplerDevice
    {
        /// <summary>
        /// Returns whatever the factory reports for the registration.
        /// </summary>
        public static bool RegisterCreator()
        {
            var creator = new VPEthercatSlioDeviceCreator();
            return VPItemFactory.Instance.RegisterCreator(creator);
        }


        private class VPEthercatSlioDeviceCreator : VPItemFactoryCreator
        {
            public override VPItem Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                // Null data produces no item.
                if (data == null)
                    return null;

                // Only an exact match of all three values builds a device; any other data falls
                // through to the null return below.
                if (data.ItemClass.Value == "device" && data.ItemCategory.Value == "slioDevice" &&
                    data.ItemType.Value == "slioDeviceEC")
                {
                    var catalogItem = data.OwnerItem as IVPCatalogItem;
                    var result = new VPEthercatSlioCouplerDevice(owner, data, ownerProject);
                    // A catalog item with a non-empty Id narrows the filter to that single Id;
                    // without one, the default SLIO EtherCAT filter is used.
                    if (catalogItem != null && catalogItem.Id != Guid.Empty)
                    {
                        result.ComponentFilter = new[] { catalogItem.Id };
                    }
                    else
                    {
                        result.ComponentFilter =
                            new[]
                            {
                                VPCatalogItemFilterIds.FilterSLIOEC
                            };
                    }
                    return result;
                }
                return null;
            }

        }

        protected VPEthercatSlioCouplerDevice(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
        }

        protected override IVPItem DuplicateDevice(IVPIElemFieldbusMaster fieldBusMaster, string newFieldbusDeviceName,
            IVPItemDataObject newItemData)
        {
            // Takes the slave of the first EtherCAT slave component on the original device; the
            // null-conditional yields null if there is none.
            var orgSlave = Components.OfType<IVPEthercatSlaveComponent>().FirstOrDefault()?.Slave;
            // The original parameter model is read before the base duplication runs.
            VPDeviceParameterModel slaveParameterModel = VPParameterModelFactory.GeSlaveParameterModel(orgSlave);

            var result = base.DuplicateDevice(fieldBusMaster, newFieldbusDeviceName, newItemData);
            var newSlave = result.SubItems.OfType<IVPEthercatSlaveComponent>().FirstOrDefault()?.Slave;
            
            VPDeviceParameterModel newSlaveParameterModel = VPParameterModelFactory.GeSlaveParameterModel(newSlave);

            // Values are matched by Identifier and copied as strings. Parameters with no
            // counterpart in the new model are skipped.
            slaveParameterModel.ParameterGroup.Parameters.ForEach(parameter =>
            {
                var parameterN = newSlaveParameterModel.ParameterGroup.Parameters.FirstOrDefault(item => item.Identifier == parameter.Identifier);
                if (parameterN != null)
                    parameterN.ValueAsString = parameter.ValueAsString;
            });

            // Locates the new fieldbus slave sub-item, then its EtherCAT slave element.
            var subComponentSlaveElement =
                result.SubItems.FirstOrDefault(subItem => subItem is ICmpFieldbusSlave);

            var slaveElement =
                subComponentSlaveElement?.SubItems.OfType<VPEthercatSlaveElement>().FirstOrDefault();
            if (slaveElement != null)
            {
                // Every other bus component of the duplicate is appended to the slave element. If
                // no slave element is found, this step is skipped.
                result.SubItems
                    .Where(cmp => cmp is IVPBusComponent && !(cmp is ICmpFieldbusSlave))
                    .ForEach(cmp => { slaveElement.AppendComponent(cmp); });
            }

            // For each slot-module pair of the original slave, the module parameter models of both
            // slaves are fetched for that same pair. If there is no original slave, the whole step
            // is skipped.
            orgSlave?.EniSlave.SlaveConfig.Settings.SlotModulePairs.ForEach(slotPair =>
            {
                VPDeviceParameterModel slaveModulPairParameter = VPParameterModelFactory.GetModuleParameterModel(orgSlave, slotPair);
                VPDeviceParameterModel newSlaveModulPairParameter = VPParameterModelFactory.GetModuleParameterModel(newSlave, slotPair);
                // A pair with no module model on the original is skipped.
                if (slaveModulPairParameter == null)
                    return;
                slaveModulPairParameter.ParameterGroup.Parameters.ForEach(parameter =>
                {
                    var parameterN = newSlaveModulPairParameter.ParameterGroup.Parameters.FirstOrDefault(item => item.Identifier == parameter.Identifier);
                    if (parameterN != null)
                        parameterN.ValueAsString = parameter.ValueAsString;
                });
            });

            // Returns the base duplicate after the parameter values and components have been
            // copied onto it.
            return result;
        }
    }
}
