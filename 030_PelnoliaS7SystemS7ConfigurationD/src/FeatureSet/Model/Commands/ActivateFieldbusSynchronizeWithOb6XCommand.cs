/*
 * Adds a master element built from a data template to a device's master CPU, so that one of its
 * master elements supports synchronizing the fieldbus with Ob6X, and removes that element again on
 * revert. Parse builds the command from an imported feature description and the feature's
 * parameters: the template GUID, plus an optional interface designation and sub-slot number.
 * CanExecute reports work still to do while no master element of the master CPU supports the
 * synchronization, and IsConfigurationMatchesCommandResult is its negation. Execute writes the
 * interface values into the template item before adding it, and raises the project-changed
 * notification only when the add succeeds.
 */
using System;
using System.Linq;
using Pelnolia.S7System.Extension;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Configuration.Data.FeatureSet.Extensions;
using Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model.Importer;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPModuls;

namespace Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model.Commands
{
    public class ActivateFieldbusSynchronizeWithOb6XCommand : IVPFeatureSetActivationCommand
    {
        public Guid TargetItemId { get; private set; }
        private string _name = string.Empty;
        private Guid _dataTemplateGuid = Guid.Empty;

        /// <summary>
        /// Written into the template's "interfaceSubSlotNumber" definition. It is 0 when the
        /// parameter is missing or empty.
        /// </summary>
        private int _interfaceSubSlotNumber;

        /// <summary>
        /// When empty, Execute writes neither interface definition into the template item.
        /// </summary>
        private string _interfaceDesignation = string.Empty;

        public bool CanExecute(IVPDevice device)
        {
            var masterCpu = this.GetMasterCpu(device);
            if (masterCpu != null)
            {
                // Once any master element supports the synchronization, the command is no longer
                // offered for execution.
                return
                    !masterCpu.MasterElements.Any(me => me.FieldbusConfiguration.SupportedSynchronizeWithOb6X);
            }

            // With no master CPU the command still reports executable, but Execute then returns
            // false, because the add goes through a null-conditional call.
            return true;
        }

        public bool Execute(IVPDevice device, bool withDeleteElements)
        {
            // If the template lookup yields null, nothing is changed and Execute returns false.
            var dataItem = this.GetItemDataObjectFromTemplate(_dataTemplateGuid);
            if (dataItem != null)
            {
                var masterCpu = this.GetMasterCpu(device);

                // An element counts as already present when all five item-data values (class, base
                // type, type, category, sort) equal the template's. Execute then reports success
                // without adding a second copy and without raising project-changed.
                if (masterCpu != null && masterCpu.Elements.Any(element
                        => element.ItemData.ItemClass.Value == dataItem.ItemClass.Value &&
                           element.ItemData.ItemBaseType.Value == dataItem.ItemBaseType.Value &&
                           element.ItemData.ItemType.Value == dataItem.ItemType.Value &&
                           element.ItemData.ItemCategory.Value == dataItem.ItemCategory.Value &&
                           element.ItemData.ItemSort.Value == dataItem.ItemSort.Value))
                {
                    return true;
                }

                // Both definitions are set only when a designation is given, so a sub-slot number
                // without a designation is never written.
                if (!string.IsNullOrEmpty(_interfaceDesignation))
                {
                    dataItem.Definitions.SetValue("interfaceDesignation", "value", _interfaceDesignation);
                    dataItem.Definitions.SetValue("interfaceSubSlotNumber", "value", _interfaceSubSlotNumber);
                }

                // A missing master CPU and a null result from AddMasterElement both lead to false
                // and skip the notification.
                if (masterCpu?.AddMasterElement(dataItem) != null)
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
            var masterCpu = this.GetMasterCpu(device);
            if (masterCpu != null)
            {
                // Without withDeleteElements, revert leaves the master element in place and still
                // reports success.
                if (withDeleteElements)
                {
                    
                    // The first master element that supports the synchronization is the one
                    // removed; the result of that removal decides what Revert returns.
                    var master = masterCpu.MasterElements.FirstOrDefault(me => me.FieldbusConfiguration.SupportedSynchronizeWithOb6X);
                    if (masterCpu.RemoveMasterElement(master))
                    {
                        this.OnProjectChanged(device);
                        return true;
                    }
                    
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsConfigurationMatchesCommandResult(IVPDevice device)
        {
            return !this.CanExecute(device);
        }

        public static ActivateFieldbusSynchronizeWithOb6XCommand Parse(PlcFeatureConfigurationFeature feature, FeatureSetsFeatureSetActivationCommandsActivateFieldbusSynchronizeWithOb6X description)
        {
            if (description == null)
            {
                return null;
            }

            // A null parameter list and a missing parameter both end as an empty string, which
            // maps to sub-slot 0 below.
            var subSlotNumberStr = feature.Parameters?.FirstOrDefault(f => f.Name == "interfaceSubSlotNumber")?.Value;

            if (subSlotNumberStr == null)
            {
                subSlotNumberStr = string.Empty;
            }
                

            // Guid.Parse and int.Parse throw on malformed input. For example, a sub-slot text "3"
            // gives 3, and an empty text gives 0.
            return new ActivateFieldbusSynchronizeWithOb6XCommand
            {
                _name = description.Name,
                _dataTemplateGuid = Guid.Parse(description.DataTemplateGuid),
                _interfaceDesignation = feature.Parameters?.FirstOrDefault(f => f.Name == "interfaceDesignation")?.Value ?? string.Empty,
                _interfaceSubSlotNumber = string.IsNullOrEmpty(subSlotNumberStr) ? 0 : int.Parse(subSlotNumberStr)
            };
        }



    }
}
