/*
 * Declares an HMI component that exposes its own typed project and an owner device whose generic
 * parameter is this component type.
 */
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi.Base;
using Pelnolia.VPSystem.VPObjects.VPElements.Hmi;
using Pelnolia.VPSystem.VPObjects.VPModuls.Hmi.Base;
using Pelnolia.VPSystem.VPObjects.VPModuls.Hmi;

namespace Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi
{
    public interface IVPHmiMoviconComponent : IVPHmiComponent
    {
        IVPHmiMoviconProject HmiMoviconProject { get; }
        IVPHmiDevice<IVPHmiMoviconComponent> OwnerDevice { get; }
    }
}
