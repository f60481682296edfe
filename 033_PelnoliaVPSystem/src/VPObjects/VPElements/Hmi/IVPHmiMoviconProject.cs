/*
 * Extends the HMI project contract with a typed owner device and owner component, a method that
 * opens the project, and a redeclared read-write IsCompileRequired flag.
 */
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi;
using Pelnolia.VPSystem.VPObjects.VPElements.Hmi.Base;
using Pelnolia.VPSystem.VPObjects.VPModuls.Hmi.Base;

namespace Pelnolia.VPSystem.VPObjects.VPElements.Hmi
{
    public interface IVPHmiMoviconProject : IVPHmiProject
    {
        IVPHmiDevice<IVPHmiMoviconComponent> OwnerMoviconDevice { get; }
        IVPHmiMoviconComponent OwnerMoviconComponent { get; }
        bool IsCompileRequired { get; set; }
        void OpenMoviconProject();
    }
}
