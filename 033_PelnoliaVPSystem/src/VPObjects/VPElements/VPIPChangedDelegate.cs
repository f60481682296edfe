/*
 * Event handler signature that takes a sender and Ethernet IP-changed arguments.
 */
using Pelnolia.VPSystem.VPManagement;

namespace Pelnolia.VPSystem.VPObjects.VPElements
{
    public delegate void VPIPChangedDelegate(object sender, IVPEthernetIPChangedArgs args);
}
