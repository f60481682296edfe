using Pelnolia.S7System.S7Configuration;

namespace Pelnolia.Fieldbus.VPProfinet.Interface.SystemDataBlocks
{
    /// <summary>
    /// Profinet system data block of type 2005.
    /// </summary>
    public interface IVPS7SystemDataBlock2005 : IVPS7SystemDataBlock
    {
    }
}
