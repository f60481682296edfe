/*
 * Declares the base contract for HMI project elements: an IVPElement with a read-write
 * compile-required flag, a read-only owning HMI device and a void method for removing command
 * bindings. The project interfaces in this document extend it.
 */
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi.Base;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements.MotionControl;
using Pelnolia.VPSystem.VPObjects.VPModuls.Hmi.Base;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.VPSystem.VPObjects.VPElements.Hmi.Base
{
    public interface IVPHmiProject : IVPElement
    {
        bool IsCompileRequired { get; set; }
        IVPHmiDevice OwnerDevice { get; }
        void RemoveCommandBindings();
    }
}
