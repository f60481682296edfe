using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPManagement.OnlineManagement
{
    /// <summary>
    /// Raised when the status of a communication changes.
    /// </summary>
    public delegate void DVPComStatusChanged(object sender, EVPComStatus status);
}
