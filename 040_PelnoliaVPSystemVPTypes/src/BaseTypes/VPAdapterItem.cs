using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPTypes.BaseTypes
{
    /// <summary>
    /// A network adapter as an item of a selection list.
    /// </summary>
    public class VPAdapterItem : IVPAdapterItem
    {
        public IVPNetworkAdapter Adapter { get; set; }

        public override string ToString()
        {
            return Adapter?.Description ?? string.Empty;
        }
    }
}
