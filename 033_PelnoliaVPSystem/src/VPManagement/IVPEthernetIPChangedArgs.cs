using Pelnolia.VPSystem.VPObjects;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Interface for IP changed argument
    /// </summary>
    public interface IVPEthernetIPChangedArgs
    {
        /// <summary>
        /// Address held before the change. It is read-only.
        /// </summary>
        string OldIp { get; }
        /// <summary>
        /// New address. It is settable, so a receiver may change the value that is applied.
        /// </summary>
        string NewIp { get; set; }
    }
}
