/*
 * Switches the Profibus DP mode of a CP on a CPU component to the mode named in the feature
 * description, and back to EVPCpMode.None on revert. Every operation goes through
 * GetSwitchProfibusModeElement. It picks the CPU component by owner slot number, then the switch
 * element of item type "switchProfibusDpMode" at the configured sub-slot in that component's
 * hardware configuration. Unlike CanExecute, IsConfigurationMatchesCommandResult compares the
 * actual mode directly, so a mode the element cannot switch to still counts as unmatched.
 */
using System;
using System.Linq;
using Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model.Importer;
using Pelnolia.VPSystem.VPObjects.VPElements.HwConfig;
using Pelnolia.VPSystem.VPObjects.VPModuls;

namespace Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model.Commands
{
    public class VPActivateProfibusCommand : IVPFeatureSetActivationCommand
    {
        private EVPCpMode _mode;
        /// <summary>
        /// Slot of the CPU component that owns the switch element. Parse sets it from
        /// ownerComponentSlotNumber.
        /// </summary>
        private int _ownerComponentSlotNumber;
        public Guid TargetItemId { get; } = Guid.Empty;
        private string _name = string.Empty;
        /// <summary>
        /// Sub-slot of the switch element; 2 unless a cpSubSlotNumber parameter overrides it.
        /// </summary>
        private int _subSlotNumber = 2;

        public bool CanExecute(IVPDevice device)
        {
            // Only this method and IsConfigurationMatchesCommandResult guard against a device
            // without a CPU component. Execute, CanRevert and Revert call the lookup directly.
            if (!device.HasCpuComponent)
            {
                return false;
            }
            var switchProfibusModeElement = GetSwitchProfibusModeElement(device);
            // Already in the target mode, so there is nothing to execute.
            if (_mode == switchProfibusModeElement.ActualMode)
            {
                return false;
            }

            return switchProfibusModeElement.CanSwitchModeTo(_mode);
        }

        public bool Execute(IVPDevice device, bool withDeleteElements)
        {
            return GetSwitchProfibusModeElement(device).Switch(_mode);
        }

        public bool CanRevert(IVPDevice device)
        {
            return GetSwitchProfibusModeElement(device).CanSwitchModeTo(EVPCpMode.None);
        }

        public bool Revert(IVPDevice device, bool withDeleteElements)
        {
            return GetSwitchProfibusModeElement(device).Switch(EVPCpMode.None);
        }

        public bool IsConfigurationMatchesCommandResult(IVPDevice device)
        {
            if (!device.HasCpuComponent)
            {
                return false;
            }
            var switchProfibusModeElement = GetSwitchProfibusModeElement(device);

            return switchProfibusModeElement.ActualMode == _mode;
        }

        private IVPSwitchCpModeElement GetSwitchProfibusModeElement(IVPDevice device)
        {
            // Each First throws InvalidOperationException when no CPU component has the owner
            // slot, or when no matching switch element sits at the sub-slot.
            return device.CpuComponents.First(c=>c.SlotNumber == _ownerComponentSlotNumber).S7HardwareConfigurationProject.ConfigurationElements.OfType<IVPSwitchCpModeElement>()
                         .Where(e => e.ItemData.ItemType.Value == "switchProfibusDpMode")
                         .First(e => e.SubSlotNumber == _subSlotNumber);
        }

        public static VPActivateProfibusCommand Parse(
            PlcFeatureConfigurationFeature feature,
            FeatureSetsFeatureSetActivationCommandsActivateProfibus description)
        {
            if (description == null)
            {
                return null;
            }
            var command = new VPActivateProfibusCommand
            {
                _name = description.Name, _mode = (EVPCpMode) Enum.Parse(typeof (EVPCpMode), description.Mode)
            };
            // When no ownerComponentSlotNumber parameter is given, the owner slot stays 0. A
            // missing parameter list leaves the default slot and sub-slot.
            foreach (var parameter in feature.Parameters ?? new ParametersTypeParameter[0])
            {
                // int.Parse throws on non-numeric values. A repeated parameter overrides earlier
                // ones, and unknown names are ignored.
                if (parameter.Name == "ownerComponentSlotNumber")
                {
                    command._ownerComponentSlotNumber = int.Parse(parameter.Value);
                }
                else if (parameter.Name == "cpSubSlotNumber")
                {
                    command._subSlotNumber = int.Parse(parameter.Value);
                }
            }

            return command;
        }
    }
}
