/*
 * A web HMI project. As a visualisation owner it reaches the visualisation, configuration,
 * resources, enums and translations through that contract. It adds a web-typed owner device and a
 * method that returns the guids of used HMI variables as strings.
 */
using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi;
using Pelnolia.VPSystem.VPObjects.VPModuls.Hmi.Base;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi.Base;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements.Hmi.Base;
using Pelnolia.VPSystem.VPObjects.VPElements.Hmi.Export;
using Pelnolia.VPSystem.VPObjects.VPElements.MotionControl;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPObjects.VPElements.Hmi
{
    /// <summary>
    /// Interface for Class represents a VPHmiWebProject
    /// </summary>
    public interface IVPHmiWebProject : IVPHmiVisualisationOwner
    {
        IVPHmiDevice<IVPHmiWebComponent> OwnerWebDevice { get; }
        IEnumerable<string> GetAllUsedHmiVariableGuids();
    }
}
