using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPElements;

namespace Pelnolia.Fieldbus.VPProfinet.Model
{
    /// <summary>
    /// Bus component of a Profinet station (SLIO coupler, drive option module) that carries the
    /// station's slave elements and its parameter and variable elements.
    /// </summary>
    public interface IVPProfinetSlaveComponent : ICmpFieldbusSlave
    {
        IElemParameter ElemParameter { get; }

        IElemVariables ElemVariables { get; }

        bool HasExternalVariablesDefinition { get; }
    }
}
