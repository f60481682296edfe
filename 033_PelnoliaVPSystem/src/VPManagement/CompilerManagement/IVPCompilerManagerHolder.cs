/*
 * Describes a registry of compiler managers keyed by Guid. Registering a manager returns its key,
 * the indexer and IsRegistered look managers up by key, and unregistering reports success as a
 * bool.
 */
namespace Pelnolia.VPSystem.VPManagement.CompilerManagement
{
    using System;

    public interface IVPCompilerManagerHolder
    {
        IVPCompilerManager this[Guid id] { get; }
        Guid Id { get; set; }

        bool IsRegistered(Guid id);
        Guid RegisterCompilerManager(IVPCompilerManager manager);
        bool UnRegisterCompilerManager(Guid id);
    }
}
