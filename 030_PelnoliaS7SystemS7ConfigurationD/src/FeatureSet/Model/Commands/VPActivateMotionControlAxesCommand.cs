/*
 * Sets the number of allowed motion control axes on a CPU's motion control setup to the count from
 * the feature description, and resets it to 0 on revert. Every read and write goes through
 * ActOnAxesConfiguration, which locates the CPU, its first IVPMotionControlSetup sub-item and that
 * setup's axes configuration, and returns false when any of these is missing. Parse also records
 * whether the feature depends on the motion control feature, identified by
 * VPActivateMotionControlFeatureCommand.FeatureId. That flag decides CanExecute while no setup
 * exists yet.
 */
using System;
using System.Linq;
using Pelnolia.S7System.S7Configuration.Data.FeatureSet.Extensions;
using Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model.Importer;
using Pelnolia.VPSystem.VPObjects.VPElements.MotionControl;
using Pelnolia.VPSystem.VPObjects.VPModuls;

namespace Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model.Commands
{
    public class VPActivateMotionControlAxesCommand : IVPFeatureSetActivationCommand
    {
        public Guid TargetItemId => Guid.Empty;
        private string _name = string.Empty;
        private int _counfOfAxes;
        private bool _dependsOnMotionControlFeature;
        public bool CanExecute(IVPDevice device)
        {
            // With no setup present, the command counts as executable only when its feature
            // depends on the motion control feature.
            if (!IsMotionControlSetupAvailable(device))
                return _dependsOnMotionControlFeature;

            // Executable while the stored count differs. For example, with a configured 4 and a
            // current 0 this yields true; with a current 4 it yields false, and
            // IsConfigurationMatchesCommandResult then reports true.
            return ActOnAxesConfiguration(device, axesConfiguration => axesConfiguration.NumberOfAxesAllowed != _counfOfAxes);
        }

        public bool Execute(IVPDevice device, bool withDeleteElements)
        {
            // The count is stored as a byte, so the int read from the description is narrowed
            // here.
            return ActOnAxesConfiguration(device, axesConfiguration => { axesConfiguration.NumberOfAxesAllowed = (byte)_counfOfAxes; return true; });
        }

        public bool CanRevert(IVPDevice device)
        {
            return true;
        }

        public bool Revert(IVPDevice device, bool withDeleteElements)
        {
            // Revert resets the count to 0 whether or not withDeleteElements is set.
            return ActOnAxesConfiguration(device, axesConfiguration => { axesConfiguration.NumberOfAxesAllowed = 0; return true; });
        }

        public bool IsConfigurationMatchesCommandResult(IVPDevice device)
        {
            return !CanExecute(device);
        }

        /// <summary>
        /// The delegate's result becomes the method's result, so the same helper serves both
        /// comparison and assignment.
        /// </summary>
        private bool ActOnAxesConfiguration(IVPDevice device, Func<IVPS7McAxesConfiguration, bool> func)
        {
            var cpu = this.GetCpu(device);
            if (cpu != null)
            {
                var setup = cpu.SubItems.OfType<IVPMotionControlSetup>().FirstOrDefault();
                if (setup?.AxesConfiguration != null)
                {
                    return func(setup.AxesConfiguration);
                }
            }
            return false;
        }

        private bool IsMotionControlSetupAvailable(IVPDevice device)
        {
            var cpu = this.GetCpu(device);
            return cpu != null && cpu.SubItems.OfType<IVPMotionControlSetup>().Any();
        }

        public static VPActivateMotionControlAxesCommand Parse(
            PlcFeatureConfigurationFeature feature,
            FeatureSetsFeatureSetActivationCommandsActivateMotionControlAxes
                description)
        {
            if (description == null)
            {
                return null;
            }
            return new VPActivateMotionControlAxesCommand
            {
                _counfOfAxes = int.Parse(description.CountAxis), _name = description.Name,
                _dependsOnMotionControlFeature = feature.Dependencies.Any(d => d.FeatureId == VPActivateMotionControlFeatureCommand.FeatureId)
            };
        }
    }
}
