namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2002
{
    /// <summary>
    /// PDEV management data block of a SDB 2002 (id 0x19); read and shown as the base block keeps it.
    /// </summary>
    internal class VPSdb2002DevManagementDataBlock : VPSdb2002BaseBlock
    {
    }
}
