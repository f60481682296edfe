/*
 * Disposable consistency engine that exposes its typed hardware project context;
 * VPS7HardwareProjectConsistencyEngine implements it.
 */
using Pelnolia.VPSystem.VPManagement.Consistency;
using System;
using Pelnolia.S7System.S7Configuration.ConsistencyCheck;

namespace Pelnolia.S7System.S7Configuration.Interfaces
{
    public interface IVPS7HardwareProjectConsistencyEngine : IVPConsistencyEngine, IDisposable
    {
        IVPS7HardwareProjectConsistencyEngineContext Context { get; }
    }

}
