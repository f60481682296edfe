/*
 * Removes the virtual master element that has Ethernet from a device's master CPU, and on revert
 * adds one back from a data template. CanExecute is true only when the master CPU has a master
 * element that is both virtual and has Ethernet, and IsConfigurationMatchesCommandResult is its
 * negation. Execute clears all of the device's connections before the removal. Parse only records
 * the template GUID.
 */
using System;
using System.Linq;
using Pelnolia.S7System.S7Configuration.Data.FeatureSet.Extensions;
using Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model.Importer;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPModuls;

namespace Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model.Commands
{
    public class DeactivateVirtualFieldbusWithEthernetCommand : IVPFeatureSetActivationCommand
    {
        public Guid TargetItemId { get; private set; }
        private string _name = string.Empty;
        private Guid _dataTemplateGuid = Guid.Empty;

        public bool CanExecute(IVPDevice device)
        {
            var masterCpu = this.GetMasterCpu(device);
            if (masterCpu != null)
            {
                // Without a master CPU there is nothing to remove, so the command is not
                // executable.
                return masterCpu.MasterElements.Any(me => me.IsVirtual && me.HasEthernet);
            }

            return false;
        }

        public bool Execute(IVPDevice device, bool withDeleteElements)
        {
            var masterCpu = this.GetMasterCpu(device);
            if (masterCpu != null)
            {
                // Connections are cleared before the removal is attempted, and they stay cleared
                // even if the removal then fails.
                device.ConnectionManager.ClearConnections();
                var master = masterCpu.MasterElements.FirstOrDefault(me => me.IsVirtual && me.HasEthernet);
                // Both the result and the project-changed notification depend on the removal
                // succeeding.
                if (masterCpu.RemoveMasterElement(master))
                {
                    this.OnProjectChanged(device);
                    return true;
                }
            }
            return false;
        }

        public bool CanRevert(IVPDevice device)
        {
            return true;
        }

        public bool Revert(IVPDevice device, bool withDeleteElements)
        {
            // Revert does not check for an existing element and ignores withDeleteElements. Each
            // successful call adds a new element from the template.
            var dataItem = this.GetItemDataObjectFromTemplate(_dataTemplateGuid);
            if (dataItem != null)
            {
                var masterCpu = this.GetMasterCpu(device);

                if (masterCpu?.AddMasterElement(dataItem) != null)
                {
                    this.OnProjectChanged(device);
                    return true;
                }
            }
            return false;
        }

        public bool IsConfigurationMatchesCommandResult(IVPDevice device)
        {
            return !this.CanExecute(device);
        }

        public static IVPFeatureSetActivationCommand Parse(
            PlcFeatureConfigurationFeature feature,
            FeatureSetsFeatureSetActivationCommandsDeactivateVirtualFieldbusWithEthernet
                description)
        {
            if (description == null)
            {
                return null;
            }
            // Guid.Parse throws if the description's template GUID is malformed.
            return new DeactivateVirtualFieldbusWithEthernetCommand
            {
                _name = description.Name,
                _dataTemplateGuid = Guid.Parse(description.DataTemplateGuid)
            };
        }
    }
}
