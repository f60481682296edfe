/*
 * Declares a read-only diagnostic address and a settable IP address string.
 */
namespace Pelnolia.VPSystem.VPObjects.VPConnections
{
    public interface IVPConnectionConfiguration
    {
        int DiagnosticAddress { get;  }
        string IpAddress { get; set; }
    }
}
