/*
 * Extends the code unit interface with variable enumeration and a Compare against another code
 * unit interface that returns a bool.
 */
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.S7Variable;
using Pelnolia.VPSystem.VPObjects.VPFolders;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.Interfaces
{
    public interface IVPCodeUnitDBInterface : IVPCodeUnitInterface,
        IVPS7VariableEnumeratorOwner
    {
        bool Compare(IVPCodeUnitInterface codeUnitInterface);
    }
}
