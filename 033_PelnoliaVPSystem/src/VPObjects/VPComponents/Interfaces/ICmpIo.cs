/*
 * Declares an I/O bus component with parameter and variables elements, a change hook, and a flag
 * for externally defined variables.
 */
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces
{
    public interface ICmpIo : IVPBusComponent
    {
        IElemParameter ElemParameter { get; }

        IElemVariables ElemVariables { get; }

        void OnChangeComponent();

        bool HasExternalVariablesDefinition { get; }
    }
}
