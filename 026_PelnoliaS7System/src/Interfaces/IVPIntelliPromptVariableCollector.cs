/*
 * Extends a disposable IntelliPrompt item collector with two asynchronous collection passes, one
 * for global symbols and one for structures and symbols, each taking a cache update argument.
 */
using System;
using Pelnolia.S7System.Contracts.IntelliPrompt;
using Pelnolia.S7System.EventArguments;
using System.Threading.Tasks;

namespace Pelnolia.S7System.Interfaces
{
    public interface IVPIntelliPromptVariableCollector : IVPIntelliPromptItemCollector, IDisposable
    {
        Task<Boolean> CollectGlobalSymbols(VPVariableCacheUpdateArgument arg);

        Task<Boolean> CollectStructuresAndSymbols(VPVariableCacheUpdateArgument arg);
    }
}
