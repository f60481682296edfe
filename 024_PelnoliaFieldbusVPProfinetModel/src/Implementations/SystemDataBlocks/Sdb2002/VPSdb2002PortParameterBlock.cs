namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2002
{
    /// <summary>
    /// Port parameter block of a SDB 2002 (id 0x14 or 0x15, one per port); read and shown as the base block keeps it.
    /// </summary>
    internal class VPSdb2002PortParameterBlock : VPSdb2002BaseBlock
    {
    }
}
