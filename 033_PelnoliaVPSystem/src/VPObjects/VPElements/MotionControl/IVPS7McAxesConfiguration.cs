/*
 * Describes the set of motion-control axes under one setup: an allowed-axes count, the current
 * axes and their physical axes. It also offers a check for an existing name, a default-name
 * generator, appending a new axis by name, and a lookup of an axis's sibling.
 */
using System.Collections.Generic;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPElements.MotionControl
{
    public interface IVPS7McAxesConfiguration : IVPElement,
        IVPCommandExecuter,
        IVPTreeItemExtension,
        IVPExchangeable
    {
        IVPMotionControlSetup MotionControlSetup { get; set; }
        /// <summary>
        /// Because the count is a byte, it can never exceed 255.
        /// </summary>
        byte NumberOfAxesAllowed { get; set; }
        IEnumerable<IVPMcAxis> McAxes { get; }
        IEnumerable<IVPPhysicalMotionControlAxis> GetAllPhysicalAxis();
        bool ExistAxisName(string axisName);
        string GetNewAxisDefaultName();
        IVPMcAxis AppendNewAxis(string axisName);
        IVPMcAxis GetSiblingAxis(IVPMcAxis axis);
    }
}
