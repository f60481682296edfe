using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPOnlineManagement.Controller
{
    /// <summary>
    /// What an online controller reports when its status changes.
    /// </summary>
    public interface IVPOnlineControllerChangedArg
    {
        EVPComStatus ResponseStatus { get; }
    }
}
