/*
 * Declares get-only access to a Movicon HMI component and a Movicon HMI project, with no setters.
 */
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi;
using Pelnolia.VPSystem.VPObjects.VPElements.Hmi;

namespace Pelnolia.VPSystem.VPObjects.VPModuls.Hmi
{
    public interface IVPHmiMoviconDevice
    {
        IVPHmiMoviconComponent HmiMoviconComponent { get; }
        IVPHmiMoviconProject HmiMoviconProject { get; }
    }
}
