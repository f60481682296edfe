/*
 * Declares get-only access to a web HMI component and a web HMI project.
 */
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi;
using Pelnolia.VPSystem.VPObjects.VPElements.Hmi;

namespace Pelnolia.VPSystem.VPObjects.VPModuls.Hmi
{
    public interface IVPHmiWebDevice
    {
        IVPHmiWebComponent HmiWebComponent { get; }
        IVPHmiWebProject HmiWebProject { get; }
    }
}
