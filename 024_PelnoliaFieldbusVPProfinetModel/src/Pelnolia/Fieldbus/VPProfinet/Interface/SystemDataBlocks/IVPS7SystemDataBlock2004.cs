using Pelnolia.S7System.S7Configuration;

namespace Pelnolia.Fieldbus.VPProfinet.Interface.SystemDataBlocks
{
    /// <summary>
    /// Profinet system data block of type 2004.
    /// </summary>
    public interface IVPS7SystemDataBlock2004 : IVPS7SystemDataBlock
    {
    }
}
