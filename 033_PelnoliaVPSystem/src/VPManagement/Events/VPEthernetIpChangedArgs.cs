using System;

namespace Pelnolia.VPSystem.VPManagement.Events
{
    /// <summary>
    /// EventArgs transmitted on an IP change event.
    /// </summary>
    public class VPEthernetIpChangedArgs : IVPEthernetIPChangedArgs
    {
        /// <summary>
        /// Initializes a new VPEthernetIpChangedArgs
        /// </summary>
        /// <param name="oldIp">Current (= old) ip address</param>
        /// <param name="newIp">New ip address</param>
        public VPEthernetIpChangedArgs(string oldIp, string newIp)
        {
            // Only NewIp has a public setter, so handlers can change the new address while the old
            // one stays fixed.
            OldIp = oldIp;
            NewIp = newIp;
        }

        /// <summary>
        /// Gets the old ip address
        /// </summary>
        public string OldIp { get; private set; }

        /// <summary>
        /// Gets the new ip address
        /// </summary>
        public string NewIp { get; set; }
    }
}
