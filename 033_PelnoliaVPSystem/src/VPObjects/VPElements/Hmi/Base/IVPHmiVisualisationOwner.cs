/*
 * Extends the HMI project contract with read-only access to the objects a visualisation-based
 * project holds: its owner component, the visualisation, configuration, resources, enum collection
 * and translations. All six are getters only, so this interface gives callers no way to replace
 * them.
 */
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi.Base;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPModuls.Hmi.Base;

namespace Pelnolia.VPSystem.VPObjects.VPElements.Hmi.Base
{
    public interface IVPHmiVisualisationOwner : IVPHmiProject
    {
        IVPHmiVisualisationComponent VisualisationOwnerComponent { get; }
        IVPHmiVisualisation HmiVisualisation { get; }
        IVPHmiConfiguration HmiConfiguration { get; }
        IVPHmiProjectResources HmiProjectResources { get; }
        IVPHmiEnumCollection HmiEnumCollection { get; }
        IVPHmiTranslations HmiTranslations { get; }
    }
}
