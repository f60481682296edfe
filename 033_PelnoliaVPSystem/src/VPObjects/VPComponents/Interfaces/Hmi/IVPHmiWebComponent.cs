/*
 * Declares the web HMI component, with a typed web project, an owner device typed to this
 * component, and a settable FTP root path string.
 */
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi.Base;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPElements.Hmi;
using Pelnolia.VPSystem.VPObjects.VPModuls.Hmi;
using Pelnolia.VPSystem.VPObjects.VPModuls.Hmi.Base;

namespace Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi
{
    public interface IVPHmiWebComponent : IVPHmiComponent
    {
        IVPHmiWebProject HmiWebProject { get; }
        IVPHmiDevice<IVPHmiWebComponent> OwnerDevice { get; }

        string FtpRootPath { get; set; }
    }
}
