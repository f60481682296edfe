/*
 * Extends a compiler owner with its S7 compile manager, a lookup of a manager by compiler
 * controller, and a handler for compiler messages passed as IVPException.
 */
using Pelnolia.VPSystem.VPManagement.CompilerManagement;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.Interfaces
{
    public interface IVPCompileManagerOwner  : IVPCompilerOwner
    {
        IVPCompilerManagerS7System CompileManager { get; }
        IVPCompilerManagerS7System GetManagerByCompileController(IVPCompiler compilerController);
        void OnNotifyMessage(object sender, IVPException error);
    }
}
