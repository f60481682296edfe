/*
 * Declares a disposable compiler with three text buffers, one for symbols, one for the system
 * interface and one for the user interface, plus a list of interface errors.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Pelnolia.S7System.CompilerManagement.Errors;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;

namespace Pelnolia.S7System.Interfaces
{
    public interface IVPCompilerScl : IVPCompiler, IDisposable
    {
        StringBuilder SymbolBuffer { get; }

        StringBuilder SystemInterfaceBuffer { get; }
        
        StringBuilder UserInterfaceBuffer { get; }
        List<VPCompilerErrorItem> InterfaceErrors { get; }
    }
}
