/*
 * An onboard I/O element that also owns a global event cache and exposes a read-only interface
 * designation string.
 */
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPElements
{
    public interface IVPOnboardElement : IVPElementIo, IVPGlobalEventCacheOwner
    {
        string InterfaceDesignation { get; }
    }
}
