/*
 * Adds motion control to a device's CPU. It adds a cam configuration item under the CPU's S7
 * project and a motion setup element to the CPU, each built from a fixed template GUID. CanExecute
 * is true while any CPU component of the device lacks a motion control setup, and
 * IsConfigurationMatchesCommandResult is its negation. Execute reports success without changes
 * when both items already exist, matching on five item-data values. Revert with withDeleteElements
 * removes the cam configuration from the project and then the setup element from the CPU. The
 * public FeatureId lets VPActivateMotionControlAxesCommand.Parse recognise features that depend on
 * this one.
 */
using System;
using System.Linq;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Configuration.Data.FeatureSet.Extensions;
using Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model.Importer;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPModuls;

namespace Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model.Commands
{
    public class VPActivateMotionControlFeatureCommand : IVPFeatureSetActivationCommand
    {
        public Guid TargetItemId => Guid.Empty;
        private string _name = string.Empty;
        public bool CanExecute(IVPDevice device)
        {
            // This checks every CPU component, while Execute and Revert act only on the CPU
            // returned by GetCpu.
            return device.CpuComponents.Any(cpu => cpu.IElemS7Project.MotionControlSetup == null);
        }

        /// <summary>
        /// Compared against feature dependency ids in VPActivateMotionControlAxesCommand.Parse.
        /// </summary>
        public static string FeatureId => "0d82779d-0076-a804-1cbb-80ebcff3f394";
        /// <summary>
        /// Template GUIDs that are resolved to item data through GetItemDataObjectFromTemplate in
        /// Execute.
        /// </summary>
        private static readonly Guid _motionSetupElementGuid = new Guid("C2B4030C-A3AC-48A7-8284-B6B7119DC0C9");
        private static readonly Guid _motionCamConfigElementGuid = new Guid("7E0E9778-3879-4971-B7E6-70C3508C93E6");

        public bool Execute(IVPDevice device, bool withDeleteElements)
        {
            var motionSetupElement = this.GetItemDataObjectFromTemplate(_motionSetupElementGuid);
            var motionCamConfigELement = this.GetItemDataObjectFromTemplate(_motionCamConfigElementGuid);
            // Both templates must resolve; otherwise nothing is added and the result is false.
            if (motionSetupElement != null && motionCamConfigELement != null)
            {
                var cpu = this.GetCpu(device);
                if (cpu != null)
                {
                    
                    // The setup element is searched among the CPU's elements, while the cam
                    // configuration is searched among the project's sub-items below. Both searches
                    // compare class, base type, type, category and sort.
                    var element1 = cpu.Elements.Any(element =>
                        element.ItemData.ItemClass.Value == motionSetupElement.ItemClass.Value &&
                        element.ItemData.ItemBaseType.Value == motionSetupElement.ItemBaseType.Value &&
                        element.ItemData.ItemType.Value == motionSetupElement.ItemType.Value &&
                        element.ItemData.ItemCategory.Value == motionSetupElement.ItemCategory.Value &&
                        element.ItemData.ItemSort.Value == motionSetupElement.ItemSort.Value);

                    var element2 = cpu.IElemS7Project.SubItems.Any(element =>
                        element.ItemData.ItemClass.Value ==
                            motionCamConfigELement.ItemClass.Value &&
                        element.ItemData.ItemBaseType.Value ==
                            motionCamConfigELement.ItemBaseType.Value &&
                        element.ItemData.ItemType.Value ==
                            motionCamConfigELement.ItemType.Value &&
                        element.ItemData.ItemCategory.Value ==
                            motionCamConfigELement.ItemCategory.Value &&
                        element.ItemData.ItemSort.Value ==
                            motionCamConfigELement.ItemSort.Value);

                    // Success is reported early only when both items already exist. If just one of
                    // them exists, the code below still runs and adds both.
                    if (element1 && element2)
                    {
                        return true;
                    }
                    
                }

                // The && chain runs in order: the project must be an IVPItem, the cam
                // configuration must initialise and be added to the project, and only then is the
                // setup element added to the CPU. A failure in a later step returns false and
                // leaves the earlier additions in place.
                if (cpu != null  && 
                    cpu.IElemS7Project is Pelnolia.VPSystem.VPObjects.IVPItem &&
                    motionCamConfigELement.Init() &&
                    (cpu.IElemS7Project as Pelnolia.VPSystem.VPObjects.IVPItem).AddItem(motionCamConfigELement) != null &&
                    cpu.AddElement(motionSetupElement) != null
                    )
                {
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
            var cpu = this.GetCpu(device);
            // Revert needs the project to be an IVPS7Project; otherwise it returns false even when
            // withDeleteElements is not set.
            if (cpu != null && cpu.IElemS7Project is IVPS7Project)
            {
                if (withDeleteElements)
                {
                    var project = (IVPS7Project) cpu.IElemS7Project;
                    var motionSetupElement = cpu.IElemS7Project.MotionControlSetup;
                    // The cam configuration is removed first, then the setup element. Because &&
                    // stops at the first failure, the setup element stays if the cam removal
                    // fails.
                    if (motionSetupElement != null && motionSetupElement.CamConfiguration != null &&
                        project.RemoveItem(project.CamConfiguration) && cpu.RemoveElement(motionSetupElement))
                    {
                        return true;
                    }
                }
                else
                {
                    // Without withDeleteElements, the motion control items stay and the call
                    // reports success.
                    return true;
                }
            }
            return false;
        }

        public bool IsConfigurationMatchesCommandResult(IVPDevice device)
        {
            return !this.CanExecute(device);
        }

        public static VPActivateMotionControlFeatureCommand Parse(
            PlcFeatureConfigurationFeature feature,
            FeatureSetsFeatureSetActivationCommandsActivateMotionControlSystem description)
        {
            if (description == null)
            {
                return null;
            }
            return new VPActivateMotionControlFeatureCommand { _name = description.Name };
        }
    }
}
