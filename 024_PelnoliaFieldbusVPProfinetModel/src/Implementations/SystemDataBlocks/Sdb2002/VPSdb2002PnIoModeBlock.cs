namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2002
{
    /// <summary>
    /// PNIO mode block of a SDB 2002 (id 0xF1); read and shown as the base block keeps it.
    /// </summary>
    internal class VPSdb2002PnIoModeBlock : VPSdb2002BaseBlock
    {
    }
}
